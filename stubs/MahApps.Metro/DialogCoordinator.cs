// Stand-in for MahApps.Metro's dialog coordinator: a WPF message box or a small progress window,
// owned by the window of the given context, shown on the application's UI thread.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs;

public enum MessageDialogStyle
{
    Affirmative,
    AffirmativeAndNegative
}

public enum MessageDialogResult
{
    Negative,
    Affirmative
}

/// <summary>
/// The message box keeps its own Yes and No buttons; the texts here are not applied to it.
/// </summary>
public class MetroDialogSettings
{
    public string AffirmativeButtonText { get; set; }
    public string NegativeButtonText { get; set; }
}

public class DialogCoordinator
{
    public static DialogCoordinator Instance { get; } = new();

    public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
        MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
    {
        return Application.Current.Dispatcher.InvokeAsync(() =>
        {
            var buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            var answer = MessageBox.Show(OwnerOf(context), message, title, buttons);
            return answer is MessageBoxResult.Yes or MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative;
        }).Task;
    }

    public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message)
    {
        return Application.Current.Dispatcher.InvokeAsync(() => new ProgressDialogController(OwnerOf(context), title, message)).Task;
    }

    /// <summary>
    /// When no window matches the context, this stub falls back to the main window. MahApps instead
    /// throws InvalidOperationException for a context that is not registered through
    /// DialogParticipation.
    /// </summary>
    private static Window OwnerOf(object context)
    {
        return context as Window
            ?? Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window.DataContext == context)
            ?? Application.Current.MainWindow;
    }
}

public class ProgressDialogController
{
    private readonly Window window;
    private readonly ProgressBar progressBar = new() { Height = 16 };

    internal ProgressDialogController(Window owner, string title, string message)
    {
        // This stub opens a separate owned window, where MahApps shows its progress dialog as an
        // overlay inside the MetroWindow.
        window = new Window
        {
            Owner = owner,
            Title = title,
            Width = 320,
            SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Content = new StackPanel { Margin = new Thickness(16), Children = { new TextBlock { Text = message }, progressBar } }
        };
        window.Show();
    }

    public void SetIndeterminate()
    {
        window.Dispatcher.Invoke(() => progressBar.IsIndeterminate = true);
    }

    public Task CloseAsync()
    {
        return window.Dispatcher.InvokeAsync(window.Close).Task;
    }
}
