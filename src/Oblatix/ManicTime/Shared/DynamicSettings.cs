using System.Text.Json;
using System.Text.Json.Nodes;

namespace Oblatix.ManicTime.Shared;

/// <summary>
/// Entries of a JSON object, changed one at a time.
/// </summary>
public class DynamicSettings
{
    private readonly JsonObject _entries;

    public DynamicSettings(string? json)
    {
        _entries = string.IsNullOrEmpty(json) ? new JsonObject() : JsonNode.Parse(json)!.AsObject();
    }

    public DynamicSettings Update(string key, object value)
    {
        _entries[key] = JsonSerializer.SerializeToNode(value);
        return this;
    }

    public string Serialize() => _entries.ToJsonString();
}
