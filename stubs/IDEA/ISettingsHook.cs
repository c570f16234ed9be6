// Stand-in for the host's settings hook: what the host calls when its settings dialog opens, saves or cancels.
namespace IDEA.Settings.Interfaces;

public interface ISettingsHook
{
    Task OnSettingsOpened();
    Task OnSettingsSaved();
    Task OnSettingsCanceled();
}
