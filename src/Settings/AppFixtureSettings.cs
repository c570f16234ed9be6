using System.Text.Json.Serialization;
using IDEA.MVVM;
using IDEA.Settings.Attributes;
using IDEA.Settings.Serialization;

namespace Idea.Conveyor.Core.Settings;

/// <summary>
/// Serialized through the custom converter so each property's JsonDefaultValue applies when the
/// node lacks that key.
/// </summary>
[JsonConverter(typeof(JsonAdvConverter))]
public record AppFixtureSettings : BindableRecordBase
{
    /// <summary>
    /// JSON settings node name
    /// </summary>
    public const string NodeName = "fixtureSettings";
    /// <summary>
    /// Backing fields start at the CLR default (false or 0); the JsonDefaultValue values apply only
    /// through deserialization, not to a new instance.
    /// </summary>
    private bool _checkClamps;
    private bool _checkFixtures;
    private bool _buzzerEnabled;
    private int _connectorInsertDelay;
    private int _connectorRemoveDelay;
    private bool _changeFixtureChecksEnabled;
    private bool _checkFixtureID;

    /// <summary>
    /// Check clamps at the start of the test sequence
    /// </summary>
    [JsonDefaultValue(true)]
    public bool CheckClamps
    {
        get => _checkClamps;
        set => SetProperty(ref _checkClamps, value);
    }
    /// <summary>
    /// Check fixture at the start of the test sequence
    /// </summary>
    [JsonDefaultValue(true)]
    public bool CheckFixtures
    {
        get => _checkFixtures;
        set => SetProperty(ref _checkFixtures, value);
    }
    /// <summary>
    /// Turn on buzzer on failure
    /// </summary>
    [JsonDefaultValue(true)]
    public bool BuzzerEnabled
    {
        get => _buzzerEnabled;
        set => SetProperty(ref _buzzerEnabled, value);
    }
    /// <summary>
    /// Connector insert delay in milliseconds
    /// </summary>
    [JsonDefaultValue(500)]
    public int ConnectorInsertDelay
    {
        get => _connectorInsertDelay;
        set => SetProperty(ref _connectorInsertDelay, value);
    }

    /// <summary>
    /// Connector remove delay in milliseconds
    /// </summary>
    [JsonDefaultValue(500)]
    public int ConnectorRemoveDelay
    {
        get => _connectorRemoveDelay;
        set => SetProperty(ref _connectorRemoveDelay, value);
    }
    /// <summary>
    /// Toggle for checking of all clamps on fixture change
    /// </summary>
    [JsonDefaultValue(true)]
    public bool ChangeFixtureChecksEnabled
    {
        get => _changeFixtureChecksEnabled;
        set => SetProperty(ref _changeFixtureChecksEnabled, value);
    }
    /// <summary>
    /// Defaults to true like the other check toggles; serialized under the property name, so
    /// renaming it orphans saved values.
    /// </summary>
    [JsonDefaultValue(true)]
    public bool CheckFixtureId
    {
        get => _checkFixtureID;
        set => SetProperty(ref _checkFixtureID, value);
    }
}
