namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// Gives each user of a list the answer of one user's builder.
/// </summary>
public class UsersAllowedOperationsBuilder
{
    private readonly UserAllowedOperationsBuilder _userBuilder;

    public UsersAllowedOperationsBuilder(UserAllowedOperationsBuilder userBuilder)
    {
        _userBuilder = userBuilder;
    }

    public IReadOnlySet<ServerUserOperation> Get(ServerUser user) => _userBuilder.Get(user);
}
