/*
 * Avalonia user control whose constructor builds its layout from the paired AXAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GarlaRel;

public partial class LegendResultsChartView : UserControl
{
    public LegendResultsChartView()
    {
        InitializeComponent();
    }
}
