/*
 * Autofac module that registers one shared WindowsUserFinder as IWindowsUserFinder.
 */
using Autofac;

namespace Oblatix.ManicTime.Server.Users;

public class UserSettingsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<WindowsUserFinder>().As<IWindowsUserFinder>().SingleInstance();
    }
}
