/*
 * Builds and runs the web host. Autofac replaces the default service provider, the container
 * receives the server's modules and type registrations, and controllers are added. Each request is
 * then authenticated by the SignInStandIn handler before authorization and controller routing run.
 * Types registered without a lifetime get Autofac's default of a new instance for each resolution,
 * while SingleInstance registrations are shared for the host's lifetime.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Authentication;
using Oblatix.ManicTime.Server.Databases;
using Oblatix.ManicTime.Server.LeaveOfAbsence;
using Oblatix.ManicTime.Server.Links;
using Oblatix.ManicTime.Server.Notifications;
using Oblatix.ManicTime.Server.Screenshots;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Server.Security.ServerRoles;
using Oblatix.ManicTime.Server.Users;
using Oblatix.ManicTime.Server.Web;
using Oblatix.ManicTime.Server.WorkTime.CustomWorkTimeSettings;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Multitenancy;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Ticket;
using Oblatix.ManicTime.Shared.Timelines;
using Oblatix.ManicTime.Shared.Users;

var builder = WebApplication.CreateBuilder(args);

// Must be set before ConfigureContainer below, whose ContainerBuilder callback runs only when the
// Autofac factory builds the provider.
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Host.ConfigureContainer<ContainerBuilder>(container =>
{
    container.RegisterModule<LicenseModule>();
    container.RegisterModule<ServiceRegistrationModule>();
    container.RegisterModule<LinksModule>();
    container.RegisterModule<UserSettingsModule>();
    container.RegisterType<GlobalAppSettings>().SingleInstance();
    container.RegisterType<Authorizer>().As<IAuthorizer>();
    container.RegisterType<UrlHelper>();
    // A single UserService answers both for itself and for IUserService, so any state it holds is
    // the same whichever type is asked for.
    container.RegisterType<UserService>().AsSelf().As<IUserService>().SingleInstance();
    container.RegisterType<UserDatabase>().As<IUserDatabase>().SingleInstance();
    container.RegisterType<PasswordHasher>();
    container.RegisterType<NotificationService>();
    container.RegisterType<ScreenshotsDiagnosticsService>();
    // Each resolution gets a new TimelineService, which only writes a log line per call.
    container.RegisterType<TimelineService>().As<ITimelineService>();
    container.RegisterType<CustomWorkTimeSettingsRepository>().As<ICustomWorkTimeSettingsRepository>();
    container.RegisterType<ServerRoleDatabase>();
    container.RegisterType<TeamDatabase>();
    container.RegisterType<LeaveService>();
    container.RegisterType<LeaveTypeDatabase>();
    container.RegisterType<TokenGenerator>();
    container.RegisterType<TenantScopeFactory>();
    container.RegisterType<MultitenancySettings>().As<IMultitenancySettings>();
});

builder.Services.AddHttpContextAccessor();
builder.Services.AddControllers();
// Makes SignInStandIn the default scheme, so each request gets a principal named by SignIn:User,
// with one operation claim for each name in SignIn:Operations.
builder.Services.AddAuthentication(SignInStandIn.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, SignInStandIn>(SignInStandIn.SchemeName, null);

var app = builder.Build();

// Authentication has to come before authorization so that the policies see the signed-in
// principal.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();

public partial class Program { }
