/*
 * Avalonia user control whose constructor loads its markup-defined layout and does nothing else.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;


namespace SyvaRa;

public partial class ButtonControlProcessView : UserControl
{
    public ButtonControlProcessView()
    {
        // Builds the control tree from markup; named child controls exist only after this call.
        InitializeComponent();
    }
}
