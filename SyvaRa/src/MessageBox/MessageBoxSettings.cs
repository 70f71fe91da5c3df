/*
 * Settings holder for a message box: type, message, title, image, buttons, and an optional custom
 * panel with its size. By default it shows OK and Cancel buttons, has no result yet and can be
 * resized.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace SyvaRa.MessageBox
{
    public class MessageBoxSettings : ObservableObject
    {
        public TypeMessageBox TypeDialogWindow;
        public string Message;
        public string Title;
        public TypeImageMessageBox TypeImage;
        public TypeButtonsMessageBox TypeButtons = TypeButtonsMessageBox.OkCancel;
        public TypeResultMessageBox Result = TypeResultMessageBox.None;
        public bool CanResize = true;
        public Control Panel;
        public double? PanelWidth;
        public double? PanelHeight;
        public List<ButtonMessageBoxViewModel> Buttons;
    }
}
