// Stand-in for the host's settings manager: named JSON nodes kept in settings.json beside the program.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace IDEA.Settings.Manager;

public class SettingsManager
{
    private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "settings.json");
    private readonly JsonObject nodes;

    public static SettingsManager Instance { get; } = new();

    private SettingsManager()
    {
        nodes = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)).AsObject() : new JsonObject();
    }

    /// <summary>
    /// Null when the node is absent.
    /// </summary>
    public T GetNode<T>(string name)
    {
        return nodes[name] is JsonNode node ? node.Deserialize<T>() : default;
    }

    public void SetNode<T>(string name, T value)
    {
        nodes[name] = JsonSerializer.SerializeToNode(value);
        File.WriteAllText(FilePath, nodes.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }
}
