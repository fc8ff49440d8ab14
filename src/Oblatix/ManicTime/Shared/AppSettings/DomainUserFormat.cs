using System.Text.Json.Serialization;

namespace Oblatix.ManicTime.Shared.AppSettings;

[JsonConverter(typeof(JsonStringEnumConverter<DomainUserFormat>))]
public enum DomainUserFormat
{
    Allowed,
    Hidden,
    MigrateToHidden
}
