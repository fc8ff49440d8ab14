/*
 * Points the host's SettingsFile, UsersFile and SignIn:Operations configuration at a temporary
 * folder unique to each instance and at the given operations, so tests share no state.
 * WebApplicationFactory builds the host only on the first CreateClient or Services access, which
 * lets tests place files first.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;

namespace Server.Tests;

/// <summary>
/// The program's own host, with its data files in a temporary folder of its own.
/// </summary>
public sealed class ServerFactory : WebApplicationFactory<Program>
{
    private readonly string _operations;

    /// <summary>
    /// Operations default to EditSettings. Pass "" for none, or a comma-separated list such as
    /// "EditSettings,ModifyNotAllowed".
    /// </summary>
    public ServerFactory(string operations = "EditSettings")
    {
        _operations = operations;
        Directory.CreateDirectory(Folder);
    }

    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid());

    public string SettingsFile => Path.Combine(Folder, "settings.json");

    public string UsersFile => Path.Combine(Folder, "users.json");

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration(configuration => configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["SettingsFile"] = SettingsFile,
            ["UsersFile"] = UsersFile,
            ["SignIn:Operations"] = _operations,
        }));

    protected override void Dispose(bool disposing)
    {
        // The base dispose runs first and shuts the host down before its folder is deleted.
        base.Dispose(disposing);
        if (Directory.Exists(Folder))
            Directory.Delete(Folder, true);
    }
}
