namespace Oblatix.ManicTime.Server.Security.ServerRoles;

public class ServerRoleDatabase
{
}
