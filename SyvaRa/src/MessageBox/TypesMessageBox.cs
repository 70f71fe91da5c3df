namespace SyvaRa.MessageBox;

/// <summary>
/// Вид окна: сообщение с картинкой или произвольная панель
/// </summary>
public enum TypeMessageBox
{
    Message,
    Panel
}

public enum TypeImageMessageBox
{
    Info,
    Warning,
    Error,
    Question
}

public enum TypeButtonsMessageBox
{
    Ok,
    OkCancel,
    YesNo,
    YesNoCancel,
    Custom
}

/// <summary>
/// Нажатая кнопка; None, если окно закрыто без нажатия
/// </summary>
public enum TypeResultMessageBox
{
    None,
    Ok,
    Cancel,
    Yes,
    No
}
