/*
 * Settings page view model titled by the Conveyor resource. Load fetches the AppConveyorSettings
 * node into a bindable property. Save writes that same instance back under the same node name.
 * Both run synchronously and return completed tasks.
 */
using Idea.Conveyor.Core.Settings;
using IDEA.Settings.Manager;
using IDEA.TestExecutive.App.Models;
using IDEA.TestExecutive.App.Services;
using System.Threading.Tasks;

namespace Idea.Conveyor.Core.ViewModels;

public class ConveyorSettingsViewModel (SettingsService settingsService) 
    : SettingsViewModelBase(Properties.Resource.Conveyor, settingsService)
{
    private AppConveyorSettings _appConveyorSettings;
    public AppConveyorSettings AppConveyorSettings
    {
        get { return _appConveyorSettings; }
        set { SetProperty(ref _appConveyorSettings, value); }
    }

    public override Task LoadDataTask()
    {
        AppConveyorSettings = SettingsManager.Instance.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName);
        return Task.CompletedTask;
    }
    public override Task SaveDataTask()
    {
        // Saves whatever instance LoadDataTask put in the property, including edits made through
        // bindings.
        SettingsManager.Instance.SetNode(AppConveyorSettings.NodeName, AppConveyorSettings);
        return Task.CompletedTask;
    }

}
