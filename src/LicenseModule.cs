/*
 * Registers the license resolver and saver with Autofac, each as one shared instance.
 */
using Autofac;

public class LicenseModule : Module
{
	protected override void Load(ContainerBuilder builder)
	{
		builder.RegisterType<LicenseResolver>().SingleInstance();
		builder.RegisterType<LicenseSaver>().SingleInstance();
	}
}
