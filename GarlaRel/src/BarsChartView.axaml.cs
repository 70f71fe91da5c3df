using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Immutable;
using Eremex.AvaloniaUI.Charts;
using Eremex.AvaloniaUI.Controls.Bars;
using Eremex.AvaloniaUI.Icons;

namespace GarlaRel;

public partial class BarsChartView : UserControl
{
    public BarsChartView()
    {
        // Builds the chart from XAML; its bindings expect a BarsChart DataContext.
        InitializeComponent();
    }
}
