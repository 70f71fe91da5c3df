using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Dialogs;
using Avalonia.Dialogs.Internal;
using Avalonia.Headless;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Eremex.AvaloniaUI.Themes.DeltaDesign;
using Pelviza.Tests;

[assembly: AvaloniaTestApplication(typeof(TestApp))]

namespace Pelviza.Tests;

/// <summary>
/// The host's part, as a program does it: the suite's theme, and a desktop lifetime whose main
/// window owns the dialogs.
/// </summary>
public class TestApp : Application
{
    private static readonly ClassicDesktopStyleApplicationLifetime lifetime = new() { ShutdownMode = ShutdownMode.OnExplicitShutdown };

    /// <summary>
    /// The lifetime can only be set before the services are registered.
    /// </summary>
    public override void RegisterServices()
    {
        ApplicationLifetime = lifetime;
        base.RegisterServices();
    }

    public override void Initialize() => Styles.Add(new DeltaDesignTheme());

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .WithInterFont()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .UseManagedSystemDialogs();

    /// <summary>
    /// A shown main window, as the program has.
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        lifetime.MainWindow = new Window { Width = 800, Height = 600 };
        lifetime.MainWindow.Show();
        base.OnFrameworkInitializationCompleted();
    }

    public static string TempFile(string extension) =>
        Path.Combine(Path.GetTempPath(), "pelviza-tests", $"{Guid.NewGuid()}.{extension}");

    /// <summary>
    /// Shows the control in a window and lays it out.
    /// </summary>
    public static Window Show(Control control, double width = 800, double height = 600)
    {
        var window = new Window { Width = width, Height = height, Content = control };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>
    /// The dialog the main window shows last.
    /// </summary>
    public static Window OpenDialog()
    {
        Dispatcher.UIThread.RunJobs();
        return lifetime.MainWindow!.OwnedWindows.Last();
    }

    /// <summary>
    /// The open dialog of the main window; presses its button with the given caption.
    /// </summary>
    public static Window PressDialogButton(string caption)
    {
        var dialog = OpenDialog();
        Press(dialog.GetVisualDescendants().OfType<Button>().First(b => Equals(b.Content, caption)));
        return dialog;
    }

    public static void Press(Button button)
    {
        var peer = ControlAutomationPeer.CreatePeerForElement(button);
        if (peer.GetProvider<IToggleProvider>() is { } toggle) toggle.Toggle();
        else peer.GetProvider<IInvokeProvider>()!.Invoke();
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Picks a new file of the extension in the picker that the started work opened, and waits
    /// for that work; returns the file's path.
    /// </summary>
    public static async Task<string> ChooseNewFileFor(Task picking, string extension)
    {
        var path = TempFile(extension);
        ChooseFile(path);
        await picking;
        return path;
    }

    /// <summary>
    /// In the open file picker, goes to the file's folder and picks the file (an existing one, or
    /// a new name when saving).
    /// </summary>
    public static void ChooseFile(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var chooser = OpenDialog().GetVisualDescendants().OfType<ManagedFileChooser>().First();
        var viewModel = (ManagedFileChooserViewModel)chooser.DataContext!;
        viewModel.Navigate(Path.GetDirectoryName(path)!, Path.GetFileName(path));
        Dispatcher.UIThread.RunJobs();
        viewModel.FileName = Path.GetFileName(path);
        viewModel.Ok();
        Dispatcher.UIThread.RunJobs();
    }
}
