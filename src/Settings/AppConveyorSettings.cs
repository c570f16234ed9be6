/*
 * Holds the conveyor timing and length values stored under the "conveyorSettings" node, serialized
 * through JsonAdvConverter with a JsonDefaultValue on each property. Setters go through
 * SetProperty so bound settings views see changes. The settings view model loads and saves the
 * whole record. The validation helper reads MinConveyorLength, and the conveyor window reads
 * ConveyorBaseLength.
 */
using IDEA.MVVM;
using IDEA.Settings.Attributes;
using IDEA.Settings.Serialization;
using System.Text.Json.Serialization;

namespace Idea.Conveyor.Core.Settings;

[JsonConverter(typeof(JsonAdvConverter))]
public record AppConveyorSettings : BindableRecordBase
{
    /// <summary>
    /// Key passed to SettingsManager GetNode and SetNode by the validation helper and both view
    /// models; renaming it points them at a different node.
    /// </summary>
    public const string NodeName = "conveyorSettings";

    private int _delayBeforeBarcodeRead;
    private int _conveyorOnDelay;
    private int _conveyorStartPulse;
    private double _fixtureChangeConveyorLength;
    private int _exitTimeout;
    private double _conveyorBaseLength;
    private int _minConveyorLength;

    [JsonDefaultValue(1000)]
    public int DelayBeforeBarcodeRead
    {
        get { return _delayBeforeBarcodeRead; }
        set { SetProperty(ref _delayBeforeBarcodeRead, value); }
    }

    [JsonDefaultValue(500)]
    public int ConveyorOnDelay
    {
        get { return _conveyorOnDelay; }
        set { SetProperty(ref _conveyorOnDelay, value); }
    }

    [JsonDefaultValue(250)]
    public int ConveyorStartPulse
    {
        get { return _conveyorStartPulse; }
        set { SetProperty(ref _conveyorStartPulse, value); }
    }

    [JsonDefaultValue(300.0)]
    public double FixtureChangeConveyorLength
    {
        get { return _fixtureChangeConveyorLength; }
        set { SetProperty(ref _fixtureChangeConveyorLength, value); }
    }

    [JsonDefaultValue(1000)]
    public int ExitTimeout
    {
        get { return _exitTimeout; }
        set { SetProperty(ref _exitTimeout, value); }
    }

    /// <summary>
    /// Reference length the conveyor window subtracts from: with 300, a requested opening of 270
    /// becomes a motor target of 30.
    /// </summary>
    [JsonDefaultValue(300.0)]
    public double ConveyorBaseLength
    {
        get { return _conveyorBaseLength; }
        set { SetProperty(ref _conveyorBaseLength, value); }
    }

    /// <summary>
    /// An int, though validation compares it against double lengths; with 5, a target of 4.9 is
    /// rejected.
    /// </summary>
    [JsonDefaultValue(5)]
    public int MinConveyorLength
    {
        get { return _minConveyorLength; }
        set { SetProperty(ref _minConveyorLength, value); }
    }
}
