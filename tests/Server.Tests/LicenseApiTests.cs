/*
 * Exercises the license endpoint end to end, giving each test its own ServerFactory host and
 * checking the HTTP status and either the JSON read back or the raw settings file. A restart is a
 * second factory whose settings file is copied from the first before its client is created, so the
 * read back comes only from what was persisted. The sign-in operations given to the factory decide
 * whether a key check reports anything and whether a post may change the stored license.
 */
using System.Net;
using System.Net.Http.Json;
using Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.License;

namespace Server.Tests;

public class LicenseApiTests
{
    private const string Url = "ui-api/license";

    [Fact]
    public async Task Get_OnFreshSettings_AnswersNoContent()
    {
        using var server = new ServerFactory();

        var response = await server.CreateClient().GetAsync(Url);

        // A host whose settings file holds no license answers 204 rather than an empty view model.
        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
    }

    [Fact]
    public async Task PostTrial_IsReadBackAsTrialForFiveUsers_AfterRestart()
    {
        using var server = new ServerFactory();
        (await server.CreateClient().PostAsJsonAsync(Url, new { licenseType = "trial" })).EnsureSuccessStatusCode();

        using var restarted = new ServerFactory();
        // The copy is made before CreateClient builds the second host, so that host starts on the
        // first host's stored settings.
        File.Copy(server.SettingsFile, restarted.SettingsFile);
        var license = await restarted.CreateClient().GetFromJsonAsync<LicenseViewModel>(Url);

        Assert.Equal("trial", license.LicenseType);
        Assert.Equal(5, license.Quantity);
    }

    [Theory]
    [InlineData("EditSettings", "Invalid")]
    [InlineData("", null)]
    public async Task Check_RefusesEveryKey_AndTellsNothingWithoutEditSettings(string operations, string? errorMessage)
    {
        // With EditSettings the made-up key A/B is reported as "Invalid". With no operations the
        // test expects neither an error message nor a quantity, so nothing about the key is
        // revealed.
        using var server = new ServerFactory(operations);

        var result = await server.CreateClient().GetFromJsonAsync<LicenseCheckResult>(Url + "/check?licenseName=A&licenseKey=B");

        Assert.Equal(errorMessage, result.ErrorMessage);
        Assert.Null(result.Quantity);
    }

    [Theory]
    [InlineData("EditSettings", "license", false)]
    [InlineData("EditSettings", "unknown", true)]
    [InlineData("EditSettings,ModifyNotAllowed", "trial", true)]
    [InlineData("", "trial", false)]
    public async Task Post_ThatIsRefusedOrIgnored_LeavesTheStoredLicense(string operations, string licenseType, bool succeeds)
    {
        using var server = new ServerFactory(operations);
        // The license sits in the global client settings, stored as a JSON string nested inside
        // the JSON. The post must leave this text unchanged byte for byte.
        var stored = """{"ClientSettings":{"Global":"{\"Licensing\":{\"License\":\"Evaluation Mode\"}}"}}""";
        File.WriteAllText(server.SettingsFile, stored);

        // A post of type "license" with key A/B is refused. An unknown type, or any post under
        // ModifyNotAllowed, is accepted but ignored. With no operations the post is refused.
        var response = await server.CreateClient().PostAsJsonAsync(Url, new { licenseType, licenseName = "A", licenseKey = "B" });

        Assert.Equal(succeeds, response.IsSuccessStatusCode);
        Assert.Equal(stored, File.ReadAllText(server.SettingsFile));
    }
}
