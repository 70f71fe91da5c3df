using SyvaRa.MessageBox;

namespace SyvaRa;

/// <summary>
/// Общие сообщения пользователю
/// </summary>
public static class BaseMessages
{
    public static Task ShowError(string text) => MessageBoxWindow.ShowError(text);

    public static Task ShowErrorFileFileNotAvailable(string fileName) =>
        ShowError($"Файл \"{fileName}\" недоступен.\nВозможно, он открыт в другой программе.");

    public static Task<bool> ShowQuestionAsync(string text) => MessageBoxWindow.ShowQuestion(text);

    public static Task<bool> ShowQuestionImportSettingsToolsMeasureAsync() =>
        ShowQuestionAsync("Файл содержит настройки средств измерений.\nИмпортировать их?");
}
