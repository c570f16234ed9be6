/*
 * Settings page view model titled "Fixture". Load fetches the node named by
 * AppFixtureSettings.NodeName into a bindable property. Save writes that same instance back under
 * that name. Both run synchronously and return completed tasks.
 */
using Idea.Conveyor.Core.Settings;
using IDEA.Settings.Manager;
using IDEA.TestExecutive.App.Models;
using IDEA.TestExecutive.App.Services;
using System.Threading.Tasks;

namespace Idea.Conveyor.Core.ViewModels;

public class FixtureSettingsViewModel(SettingsService settingsService) :  SettingsViewModelBase("Fixture", settingsService)
{
    private AppFixtureSettings _appFixtureSettings;
    public AppFixtureSettings AppFixtureSettings
    {
        get { return _appFixtureSettings; }
        set { SetProperty(ref _appFixtureSettings, value); }
    }

    public override Task LoadDataTask()
    {
        AppFixtureSettings = SettingsManager.Instance.GetNode<AppFixtureSettings>(AppFixtureSettings.NodeName);
        return Task.CompletedTask;
    }
    public override Task SaveDataTask()
    {
        SettingsManager.Instance.SetNode(AppFixtureSettings.NodeName, AppFixtureSettings);
        return Task.CompletedTask;
    }
}
