/*
 * Registers Uris with Autofac as the implementation resolved for IUris.
 */
using Autofac;

namespace Oblatix.ManicTime.Server.Links
{
    public class LinksModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Uris>().As<IUris>();
        }
    }
}
