/*
 * View model with an observable message, which starts empty, and an observable image, which starts
 * as the basic Info icon.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Eremex.AvaloniaUI.Icons;
using System.Numerics;

namespace SyvaRa.MessageBox
{
    public partial class MessageEditViewModel : ObservableObject
    {
        [ObservableProperty]
        private IImage _image;

        [ObservableProperty]
        private string _message = "";

        public MessageEditViewModel()
        {
            Image = Eremex.AvaloniaUI.Icons.Basic.Info;
        }
    }
}
