/*
 * Configures the bindable state of a message-box window from a MessageBoxSettings: its title,
 * content panel, icon, sizing and buttons. SetSetting first clears the buttons. It then shows
 * either a built-in MessageView bound to this view model or a panel supplied by the caller, and
 * fills the buttons from the requested set. Each standard button writes its result type into
 * Result when pressed. AddButton also chains a call to Close onto buttons that allow closing, so
 * the host reads Result once the window has closed.
 */
using Avalonia.Controls;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using Eremex.AvaloniaUI.Icons;

namespace SyvaRa.MessageBox;

public partial class MessageBoxViewModel:ObservableObject
{
    [ObservableProperty]
    private ObservableCollection<ButtonMessageBoxViewModel> _buttons;

    [ObservableProperty]
    private IImage _image;
    [ObservableProperty]
    private Control _panel;

    [ObservableProperty]
    private string _message = "";

    [ObservableProperty]
    private string _titleBox = "";
    [ObservableProperty]
    private double? _widthBox;
    [ObservableProperty]
    private double? _heightBox;
    [ObservableProperty]
    private bool? _canResizeBox = false;
    [ObservableProperty]
    private SizeToContent _sizeToContentBox = SizeToContent.WidthAndHeight;

    /// <summary>
    /// Stays None until a button's command changes it, so a window closed without pressing a
    /// standard button reports None.
    /// </summary>
    public TypeResultMessageBox Result = TypeResultMessageBox.None;
    /// <summary>
    /// Read only when a button is pressed, not when it is added, so the host may assign it after
    /// SetSetting. While it is null, closing buttons only record their result.
    /// </summary>
    public Action Close;

    public MessageBoxViewModel()
    {
        Buttons = new ObservableCollection<ButtonMessageBoxViewModel>();
    }

    /// <summary>
    /// Maps a result type to a Russian caption, and any other type, such as None, gets an empty
    /// caption. The command captures typeResult, so pressing a button made for Yes sets Result to
    /// Yes.
    /// </summary>
    private ButtonMessageBoxViewModel CreateButton(TypeResultMessageBox typeResult)
    {
        var text = "";
        switch (typeResult)
        {
            case TypeResultMessageBox.Ok:
                text = "ОК";
                break;
            case TypeResultMessageBox.Cancel:
                text = "Отмена";
                break;
            case TypeResultMessageBox.Yes:
                text = "Да";
                break;
            case TypeResultMessageBox.No:
                text = "Нет";
                break;
        }

        return new ButtonMessageBoxViewModel
        {
            Command = () => Result = typeResult,
            Content = text,
        };
    }

    public void SetSetting(MessageBoxSettings setting)
    {
        // Clearing first makes a repeated call replace the buttons instead of appending to them.
        Buttons.Clear();
        TitleBox = setting.Title??"";

        switch (setting.TypeDialogWindow)
        {
            case TypeMessageBox.Message:
                CanResizeBox = false;
                // This view model becomes the view's DataContext, which is how the view gets Image
                // and Message from here.
                Panel = new MessageView()
                {
                    DataContext = this,
                };
                switch (setting.TypeImage)
                {                                                          
                    case TypeImageMessageBox.Info:
                        Image = Basic.Info;
                        break;
                    case TypeImageMessageBox.Warning:
                        Image = Basic.Warning;
                        break;
                    case TypeImageMessageBox.Error:
                        Image = Basic.Cancel_Filled;
                        break;
                    case TypeImageMessageBox.Question:
                        Image = Basic.Question;
                        break;
                    // Image types not listed above fall back to the Info icon.
                    default:
                        Image = Basic.Info;
                        break;
                }
                Message = setting.Message??"";
                break;
            case TypeMessageBox.Panel:
                Panel = setting.Panel;
                CanResizeBox = setting.CanResize;
                // With both sizes given, the window is sized manually. With only one given, the
                // other dimension still follows the content: PanelWidth 400 with PanelHeight null
                // gives SizeToContent.Height and WidthBox 400.
                if (setting.PanelWidth!=null && setting.PanelHeight!=null)
                    SizeToContentBox = SizeToContent.Manual;
                else if(setting.PanelWidth != null)
                {
                    SizeToContentBox = SizeToContent.Height;
                }
                else if(setting.PanelHeight != null)
                {
                    SizeToContentBox = SizeToContent.Width;
                }    
                if (setting.PanelWidth != null)
                    WidthBox = setting.PanelWidth;
                if (setting.PanelHeight != null)
                    HeightBox = setting.PanelHeight;
                break;
        }
        switch (setting.TypeButtons)
        {
            case TypeButtonsMessageBox.Ok:
                AddButton(CreateButton(TypeResultMessageBox.Ok));
                break;
            case TypeButtonsMessageBox.OkCancel:
                AddButton(CreateButton(TypeResultMessageBox.Ok));
                AddButton(CreateButton(TypeResultMessageBox.Cancel));
                break;
            case TypeButtonsMessageBox.YesNo:
                AddButton(CreateButton(TypeResultMessageBox.Yes));
                AddButton(CreateButton(TypeResultMessageBox.No));
                break;
            case TypeButtonsMessageBox.YesNoCancel:
                AddButton(CreateButton(TypeResultMessageBox.Yes));
                AddButton(CreateButton(TypeResultMessageBox.No));
                AddButton(CreateButton(TypeResultMessageBox.Cancel));
                break;
            // Caller-made buttons are added as given, and a null list adds none.
            case TypeButtonsMessageBox.Custom:
                if(setting.Buttons!=null)
                {
                    foreach (var button in setting.Buttons)
                    {
                        AddButton(button);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The close call is appended to the button's existing delegate, and delegates run in the order
    /// they were added, so the button's own command, such as setting Result, runs before the window
    /// closes.
    /// </summary>
    public void AddButton(ButtonMessageBoxViewModel button)
    {
        if (button.AllowClose)
            button.Command += () => Close?.Invoke();
        Buttons.Add(button);
    }
}
