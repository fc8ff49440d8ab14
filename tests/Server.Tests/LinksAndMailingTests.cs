/*
 * Resolves the link and mailing services from a ServerFactory host and checks what they derive
 * from the current request and from the stored settings file.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Oblatix.ManicTime.Server.Links;
using Oblatix.ManicTime.Server.Mailing;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;

namespace Server.Tests;

public class LinksAndMailingTests
{
    [Fact]
    public void Uris_GiveAbsoluteLinksFromTheCurrentRequest_WithPlaceholdersFilled()
    {
        using var server = new ServerFactory();
        using var scope = server.Services.CreateScope();
        var context = new DefaultHttpContext();
        context.Request.Scheme = "https";
        context.Request.Host = new HostString("time.example:8443");
        context.Request.PathBase = "/server";
        // IUris builds its links from the request exposed through this accessor, so the fake
        // context's scheme, host with port and path base all appear at the front of the expected
        // link.
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        var uris = scope.ServiceProvider.GetRequiredService<IUris>();

        // The test expects both times in ISO local form to the second and the sequence value 42 as
        // updatedAfterTimestamp.
        var link = uris.TimelineUpdatedActivities("k1", new DateTime(2026, 1, 2, 3, 4, 5), new DateTime(2026, 1, 3), new RandomSequence(42));

        Assert.Equal("https://time.example:8443/server/api/timelines/k1/activities?fromTime=2026-01-02T03:04:05&toTime=2026-01-03T00:00:00&updatedAfterTimestamp=42", link);
    }

    [Fact]
    public void MailingUrl_ReadsTheStoredSetting()
    {
        using var server = new ServerFactory();
        // The file is written before Services is first touched, so the host starts with it in
        // place.
        File.WriteAllText(server.SettingsFile, """{"Settings":{"mailing.url":"https://mail.example/send"}}""");

        var settings = server.Services.GetRequiredService<GlobalAppSettings>();

        // The setting is stored under the flat key "mailing.url" in the Settings object.
        Assert.Equal("https://mail.example/send", settings.GetSnapshot().MailingUrl());
    }
}
