using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace SyvaRa.Events;

public static class ExtensionsWindow
{
    /// <summary>
    /// Shows the window as a modal dialog of the application's main window when there is one,
    /// otherwise as a window of its own; completes when it closes.
    /// </summary>
    public static Task ShowTaskMainWindow(this Window window)
    {
        var mainWindow = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (mainWindow is not null && mainWindow != window && mainWindow.IsVisible)
        {
            return window.ShowDialog(mainWindow);
        }

        var closed = new TaskCompletionSource();
        window.Closed += (_, _) => closed.TrySetResult();
        window.Show();
        return closed.Task;
    }
}
