/*
 * Code-behind for a user control whose constructor only loads the control's content from its
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Markup.Xaml;
using Eremex.AvaloniaUI.Charts;
using System.Reflection.Emit;

namespace GarlaRel;

public partial class ResultsChartView : UserControl
{
    public ResultsChartView()
    {
        // Must run before any child controls named in the markup are used.
        InitializeComponent();
    }
}
