// Plain stand-in for the host's WPF helpers: a toolbar item and a one-window manager.
using System.Windows;
using System.Windows.Input;

namespace IDEA.UI.Wpf.Models
{
    public record ToolbarItemModel(object Icon, string Title, ICommand Command, string ToolTip, string Name);
}

namespace IDEA.UI.Wpf.WindowUtilities
{
    /// <summary>
    /// Opens one window of T owned by the owner; showing it again brings that window forward.
    /// </summary>
    public class WindowManager<T>(Window owner) where T : Window, new()
    {
        private T window;

        public void Show()
        {
            if (window is not null)
            {
                window.Activate();
                return;
            }

            window = new T { Owner = owner };
            window.Closed += (_, _) => window = null;
            window.Show();
        }
    }
}
