/*
 * Tests the MessageBoxWindow dialogs by pressing their own buttons through the test helpers and
 * awaiting the results. A dialog's task completes only after a button is pressed, so each test
 * starts the call, answers it and then awaits. The checks cover the returned value, the content
 * shown, the custom button commands and that the dialog closes.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Eremex.AvaloniaUI.Icons;
using Eremex.AvaloniaUI.Icons.SvgHelpers;
using SyvaRa.MessageBox;
using Xunit;

namespace Pelviza.Tests;

/// <summary>
/// The dialogs, answered by pressing their own buttons.
/// </summary>
public class MessageBoxTests
{
    [AvaloniaFact]
    public async Task ShowQuestionIsTrueOnlyForYes()
    {
        var yes = MessageBoxWindow.ShowQuestion("Продолжить?");
        TestApp.PressDialogButton("Да");
        Assert.True(await yes);

        var no = MessageBoxWindow.ShowQuestion("Продолжить?");
        // PressDialogButton returns the dialog window, which must be hidden once it is answered.
        var dialog = TestApp.PressDialogButton("Нет");
        Assert.False(await no);
        Assert.False(dialog.IsVisible);
    }

    [AvaloniaFact]
    public async Task ShowPanelRunsThePressedCustomButtonAndCloses()
    {
        var pressed = "";
        var panel = new TextBlock { Text = "Панель" };
        var shown = MessageBoxWindow.ShowPanel(panel, "Заголовок", new List<ButtonMessageBoxViewModel>
        {
            new() { Content = "Первая", Command = () => pressed += "1" },
            new() { Content = "Вторая", Command = () => pressed += "2" }
        });
        // The dialog is looked up while open to check its title and that the panel is placed
        // inside it.
        var dialog = TestApp.OpenDialog();
        Assert.Equal("Заголовок", dialog.Title);
        Assert.Contains(panel, dialog.GetVisualDescendants());

        TestApp.PressDialogButton("Вторая");
        await shown;
        Assert.Equal("2", pressed);
        // After closing, the panel has no parent any more.
        Assert.Null(panel.Parent);
    }

    [AvaloniaFact]
    public async Task ShowErrorAndShowInfoShowTheirImageAndMessage()
    {
        var error = MessageBoxWindow.ShowError("Ошибка чтения");
        AssertShows(TestApp.OpenDialog(), Basic.Cancel_Filled, "Ошибка чтения");
        TestApp.PressDialogButton("ОК");
        await error;

        var info = MessageBoxWindow.ShowInfo("Готово");
        AssertShows(TestApp.OpenDialog(), Basic.Info, "Готово");
        TestApp.PressDialogButton("Отмена");
        // Cancelling an info box returns false.
        Assert.False(await info);
    }

    private static void AssertShows(Window dialog, Avalonia.Media.IImage image, string message)
    {
        // Images are matched by their SVG Path rather than by reference.
        var path = ((CachedSvgImage)image).Path;
        Assert.Contains(dialog.GetVisualDescendants().OfType<Image>(), x => x.Source is CachedSvgImage svg && svg.Path == path);
        Assert.Contains(dialog.GetVisualDescendants().OfType<TextBlock>(), x => x.Text == message);
    }
}
