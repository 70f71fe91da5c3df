/*
 * Code-behind that only loads the view's XAML through InitializeComponent.
 */
using Avalonia.Controls;

namespace SyvaRa.MessageBox
{
    public partial class MessageView : UserControl
    {
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
