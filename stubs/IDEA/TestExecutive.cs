// Plain stand-in for the host test executive's services, scripts and settings pages.
using System.Windows.Input;
using IDEA.CommonModels.Interfaces;
using IDEA.Hardware.Interfaces;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.Core.Interfaces;
using IDEA.TestExecutive.Core.Services;
using IDEA.TestExecutive.DB;
using Prism.Commands;
using Prism.Mvvm;

namespace IDEA.TestExecutive.DB
{
    public class Script
    {
        public string Name { get; set; }
    }
}

namespace IDEA.TestExecutive.Core.Interfaces
{
    public interface IBarcodeService
    {
        void SetLoadedScript(Script script);
    }
}

namespace IDEA.TestExecutive.Core.Services
{
    public class BarcodeService : IBarcodeService
    {
        public Script LoadedScript { get; private set; }

        public void SetLoadedScript(Script script) => LoadedScript = script;
    }

    public class TestManagerService
    {
        public string NestStatus { get; private set; }

        public void SetAllNestStatus(string status) => NestStatus = status;
    }

    public interface IScriptChangerService
    {
        Task ConfigureTesterOnStartup(IStateMachine stateMachine, ITEModelDataProvider modelProvider);
        Task ConfigureTesterOnModelChanged(IStateMachine stateMachine, ITEModelDataProvider modelProvider);
    }
}

namespace IDEA.TestExecutive.App.ScriptChanger
{
    /// <summary>
    /// The host's nest and scanner setup; the stand-in has none to do.
    /// </summary>
    public class ScriptChangerSyncNestMultiScanner : IScriptChangerService
    {
        protected readonly IBarcodeService BarcodeService;

        public ScriptChangerSyncNestMultiScanner(IBarcodeService barcodeService)
        {
            BarcodeService = barcodeService;
        }

        public virtual Task ConfigureTesterOnStartup(IStateMachine stateMachine, ITEModelDataProvider modelProvider) => Task.CompletedTask;

        public virtual Task ConfigureTesterOnModelChanged(IStateMachine stateMachine, ITEModelDataProvider modelProvider) => Task.CompletedTask;
    }
}

namespace IDEA.TestExecutive.App.Services
{
    /// <summary>
    /// Loads the station's script and tells its listeners.
    /// </summary>
    public class ScriptLoaderService
    {
        public ScriptLoaderService(string scriptName)
        {
            OpenLoadScriptCommand = new DelegateCommand(() => OnScriptLoaded?.Invoke(new Script { Name = scriptName }));
        }

        public event Action<Script> OnScriptLoaded;

        public ICommand OpenLoadScriptCommand { get; }
    }

    public class SettingsService
    {
    }
}

namespace IDEA.TestExecutive.App.Models
{
    public abstract class SettingsViewModelBase : BindableBase
    {
        protected readonly SettingsService SettingsService;

        protected SettingsViewModelBase(string title, SettingsService settingsService)
        {
            Title = title;
            SettingsService = settingsService;
        }

        public string Title { get; }

        public abstract Task LoadDataTask();
        public abstract Task SaveDataTask();
    }
}
