/*
 * Adds SettingsManager shortcuts that fetch the conveyor and fixture settings nodes by each
 * settings class's NodeName, so callers need not repeat the node lookup.
 */
using Idea.Conveyor.Core.Settings;
using IDEA.Settings.Manager;

namespace Idea.Conveyor.Core.Extensions
{
    public static class SettingsManagerExtensions
    {
        public static AppConveyorSettings GetConveyorSettings(this SettingsManager settingsManager)
        {
            return settingsManager.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName);
        }

        public static AppFixtureSettings GetFixtureSettings(this SettingsManager settingsManager)
        {
            return settingsManager.GetNode<AppFixtureSettings>(AppFixtureSettings.NodeName);
        }
    }
}
