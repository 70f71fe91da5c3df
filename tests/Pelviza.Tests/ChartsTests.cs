/*
 * Tests the spectrum, bar and results chart view models of GarlaRel and their views, hosted with
 * the test helpers and driven by commands, mouse events and file-save dialogs. Most tests start
 * from the same synthetic 101-point spectrum, so each expected position or value can be traced
 * back to its three peaks. The Avalonia tests run on the headless UI thread. Each save is awaited
 * only after TestApp.ChooseNewFileFor has picked the target file, and the written workbook is then
 * reopened with NPOI to check its rows.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Eremex.AvaloniaUI.Charts;
using GarlaRel;
using NPOI.XSSF.UserModel;
using SolriTra;
using Xunit;

namespace Pelviza.Tests;

/// <summary>
/// The charts of GarlaRel.
/// </summary>
public class ChartsTests
{
    /// <summary>
    /// 101 samples from 0 to 100 of level 1, with peaks of 50 at x = 30, 40 at x = 70 and 20 at x = 85.
    /// </summary>
    private static List<double> Spectrum(int firstPeak = 30) =>
        Enumerable.Range(0, 101).Select(x => x == firstPeak ? 50.0 : x == 70 ? 40 : x == 85 ? 20 : 1).ToList();

    /// <summary>
    /// Axis 0..100 over 101 samples puts one sample per unit, so a position, its sample index and
    /// its x value are all the same number.
    /// </summary>
    private static SpectrumChart NewSpectrumChart()
    {
        var chart = new SpectrumChart();
        chart.AxisX.Start = 0;
        chart.AxisX.Stop = 100;
        chart.Data = Spectrum();
        return chart;
    }

    [AvaloniaFact]
    public void SpectrumChartScalesFindsPeaksAndUpdatesMarkers()
    {
        var chart = NewSpectrumChart();
        // PositionMaximum is the highest peak (50 at x = 30), while PositionCenter is the middle
        // of the 0..100 axis.
        Assert.Equal(30, chart.PositionMaximum);
        Assert.Equal(50, chart.PositionCenter);
        // With auto scale the expected stop is 4.9 above the peak of 50; rounding to six digits
        // absorbs floating-point error in that margin.
        Assert.Equal((0, 54.9), (chart.AxisY.Start, Math.Round(chart.AxisY.Stop, 6)));
        Assert.Equal("Всего 101 точек\nВ полосе 101 точек", chart.TextCountPoints);

        chart.AddMarkerCommand.Execute(null);
        var marker = chart.SelectedMarker!;
        // A new marker starts at the axis center, 50, where the level is 1, and its neighbouring
        // peaks are 30 on the left and 70 on the right.
        Assert.Equal((50, "1 ", "50 Гц"), (marker.Position, marker.Value, marker.ValueX));
        Assert.Equal((30, 70), (marker.PositionMaximumLeft, marker.PositionMaximumRight));
        chart.SetMaximumRightSelectedMarkerCommand.Execute(null);
        Assert.Equal(70, marker.Position);
        // Assigning Data again is what refreshes the marker, which now sits on the 50 peak at 30.
        chart.SetMaximumSelectedMarkerCommand.Execute(null);
        chart.Data = Spectrum();
        Assert.Equal((30, "50 "), (marker.Position, marker.Value));

        // The delta marker is added at the center while the first marker is selected, so it reads
        // 1 − 50 = −49 in level and 50 − 30 = 20 Hz in x.
        chart.AddDeltaMarkerCommand.Execute(null);
        var delta = chart.SelectedMarker!;
        Assert.Same(marker, delta.ParentForDelta);
        Assert.Equal(("-49 ", "20 Гц"), (delta.Value, delta.ValueX));
        // The delta marker is now the selected one, and adding another delta from it leaves the
        // count at two.
        chart.AddDeltaMarkerCommand.Execute(null);
        Assert.Equal(2, chart.Markers.Count);

        delta.IsTrackingMaximum = true;
        // With tracking on, the delta follows the highest peak to 60. Its parent stays at 30,
        // where the level is now 1, so the difference is 50 − 1 = 49.
        chart.Data = Spectrum(firstPeak: 60);
        Assert.Equal((60, "49 "), (delta.Position, delta.Value));

        // Removing the delta hands the selection back to its parent.
        chart.RemoveSelectedMarkerCommand.Execute(null);
        Assert.Same(marker, chart.SelectedMarker);
        marker.TypeMarker = TypeSpectrumMarker.Noise;
        chart.SetCenterSelectedMarkerCommand.Execute(null);
        chart.Data = Spectrum(firstPeak: 51);
        // The noise value is recomputed on the data change and matches the static helper for the
        // same position and data. Here that is a mean of three samples, one of them the new peak
        // of 50 at 51.
        Assert.Equal(ChartSpectrum.GetValueNoiseMarker(new(50, 1, 0, 100, chart.Data)), marker.ValueDouble);
        Assert.Equal((50 + 1 + 1) / 3.0, marker.ValueDouble, 9);

        var table = chart.GetDataTable();
        // The export table has one row per sample, and column 0 holds x, so row 51 reads "51".
        Assert.Equal(101, table.Rows.Count);
        Assert.Equal("51", table.Rows[51][0].ToString());

        // Once auto scale is off, a data change must leave both Y limits exactly as they were.
        chart.AxisY.IsAutoScale = false;
        var axisY = (chart.AxisY.Start, chart.AxisY.Stop);
        chart.Data = Spectrum(firstPeak: 20);
        Assert.Equal(axisY, (chart.AxisY.Start, chart.AxisY.Stop));
    }

    [Fact]
    public void NoiseLevelIsTheMeanNearThePosition()
    {
        double[] data = [1, 2, 3, 4, 5, 6];
        // These cases only pin the expected results for points inside, after and before the data
        // range. The last two pass 10 as the fourth argument, unlike the 200 of the first.
        Assert.Equal(5, ChartSpectrum.GetValueNoiseMarker(new(108, 2, 100, 200, data)));
        Assert.Equal(6, ChartSpectrum.GetValueNoiseMarker(new(130, 2, 100, 10, data)));
        Assert.Equal(1, ChartSpectrum.GetValueNoiseMarker(new(50, 2, 100, 10, data)));
    }

    [AvaloniaFact]
    public async Task SpectrumChartViewDragsAMarkerAndSaves()
    {
        var chart = NewSpectrumChart();
        chart.AddMarkerCommand.Execute(null);
        var marker = chart.SelectedMarker!;
        var view = new SpectrumChartView
        {
            DataContext = chart,
            SpanMarkers = [new SpanMarkerSpectrumViewModel { Left = 10, Right = 20, Color = Avalonia.Media.Colors.Red }]
        };
        var window = TestApp.Show(view);
        var cartesianChart = view.GetVisualDescendants().OfType<CartesianChart>().Single();
        Assert.Single(cartesianChart.AxesX[0].Strips);
        // Maps a diagram x at level 10 to window coordinates, so that mouse events hit the plot.
        Point At(double x)
        {
            var point = cartesianChart.DiagramPointToScreenPoint(new AxisXCoordinate(cartesianChart.AxesX[0], x),
                new AxisYCoordinate(cartesianChart.AxesY[0], 10.0))!.Value;
            return cartesianChart.TranslatePoint(point, window)!.Value;
        }

        // The press starts on the marker at 50. The release at 61.8 leaves the marker at 62, and
        // the later move to 80 with no button held must not move it.
        window.MouseDown(At(50), Avalonia.Input.MouseButton.Left);
        window.MouseMove(At(61.8));
        window.MouseUp(At(61.8), Avalonia.Input.MouseButton.Left);
        window.MouseMove(At(80));
        Assert.Equal(62, marker.Position);
        // The constant-line title carries the marker number, its x with the unit and its level.
        Assert.Equal("1: 62 Гц 1 ", cartesianChart.AxesX[0].ConstantLines.Single().Title);
        Assert.Equal("Спектр", cartesianChart.Series[0].SeriesName);
        chart.Name = "Помехи";
        // The series name follows chart.Name after the view is shown.
        Assert.Equal("Помехи", cartesianChart.Series[0].SeriesName);

        var path = await TestApp.ChooseNewFileFor(view.SaveCommand.ExecuteAsync(null), "xlsx");
        using var workbook = new XSSFWorkbook(path);
        // 102 rows is one more than the 101 samples.
        Assert.Equal(102, workbook.GetSheetAt(0).PhysicalNumberOfRows);
    }

    [AvaloniaFact]
    public void MarkerPanelAddsAndRemovesMarkersOfTheChart()
    {
        var chart = NewSpectrumChart();
        // AllowNoiseMarker is switched on before the panel is built.
        chart.AllowNoiseMarker = true;
        var view = new SettingsMarkersSpectrumView { DataContext = chart };
        TestApp.Show(view, 300, 600);
        Button ButtonOf(CommunityToolkit.Mvvm.Input.IRelayCommand command) =>
            view.GetVisualDescendants().OfType<Button>().First(x => x.Command == command);

        TestApp.Press(ButtonOf(chart.AddMarkerCommand));
        TestApp.Press(ButtonOf(chart.AddMarkerCommand));
        Assert.Equal(2, chart.Markers.Count);
        TestApp.Press(ButtonOf(chart.SetMaximumSelectedMarkerCommand));
        Assert.Equal(30, chart.SelectedMarker!.Position);
        TestApp.Press(ButtonOf(chart.SetMaximumRightSelectedMarkerCommand));
        // Stepping right from 30 goes to 70 and then to 85, the last peak, whose level is 20.
        TestApp.Press(ButtonOf(chart.SetMaximumRightSelectedMarkerCommand));
        Assert.Equal((85, "20 "), (chart.SelectedMarker.Position, chart.SelectedMarker.Value));
        TestApp.Press(ButtonOf(chart.RemoveSelectedMarkerCommand));
        Assert.Single(chart.Markers);
    }

    [AvaloniaFact]
    public async Task BarsChartPairsValuesShowsAndSavesThem()
    {
        var chart = new BarsChart();
        chart.AxisX.Label = "Частота";
        chart.AxisY.Label = "Уровень";
        // The X list is longer than the Y list, so only two pairs are built and the third x (300)
        // is dropped.
        chart.SetData([100, 200, 300], [1.5, 2.5]);
        Assert.Equal([(100.0, 1.5), (200.0, 2.5)], chart.Data);
        Assert.Equal(2, chart.DataAdapter.ItemCount);

        var view = new BarsChartView { DataContext = chart };
        TestApp.Show(view);
        var series = view.GetVisualDescendants().OfType<CartesianChart>().Single().Series.Cast<CartesianSeries>().Single();
        // The view binds the same DataAdapter instance, not a copy.
        Assert.Same(chart.DataAdapter, series.DataAdapter);
        var crosshair = view.GetVisualDescendants().OfType<CartesianChart>().Single().CrosshairOptions;
        chart.IsVisibleShowCrosshair = true;
        Assert.True(crosshair.ShowCrosshair);

        var path = await TestApp.ChooseNewFileFor(chart.SaveCommand.ExecuteAsync(null), "xlsx");
        using var workbook = new XSSFWorkbook(path);
        var sheet = workbook.GetSheetAt(0);
        // Row 0 holds the axis labels as headers, and row 2 holds the second pair.
        Assert.Equal(("Частота", "Уровень"), (sheet.GetRow(0).GetCell(0).StringCellValue, sheet.GetRow(0).GetCell(1).StringCellValue));
        Assert.Equal(2.5, sheet.GetRow(2).GetCell(1).NumericCellValue);
    }

    [AvaloniaFact]
    public async Task ResultsChartShowsSeriesOnBothAxesTogglesAndSaves()
    {
        var chart = new ResultsChart();
        var left = new SeriesResultsViewModel { NameResult = "Сигнал" };
        left.SetPoints([(1, 10), (2, 20)]);
        var right = new SeriesResultsViewModel { NameResult = "Шум", TypeVerticalAxis = TypeVerticalAxis.Right };
        chart.Results.Add(left);
        chart.Results.Add(right);
        // Points set after the series joins the chart must still reach the chart.
        right.SetPoints([(2, 0.5), (3, 0.7)]);
        chart.MarkerLimit = new MarkerSpectrumChart { Name = "Порог", Position = 15 };
        // The axis key comes from TypeVerticalAxis, and the limit marker is placed on the left
        // axis.
        Assert.Equal(("Left", "Right"), (left.AxisYKey, right.AxisYKey));
        Assert.Contains(chart.MarkerLimit, chart.AxisLeft.Markers);

        var view = new ResultsChartView { DataContext = chart };
        TestApp.Show(view);
        var cartesianChart = view.GetVisualDescendants().OfType<CartesianChart>().Single();
        Assert.Equal(2, cartesianChart.Series.Count);
        Assert.Equal(["Left", "Right"], cartesianChart.AxesY.Select(x => x.Key));
        double ScreenX(double x) => cartesianChart.DiagramPointToScreenPoint(new AxisXCoordinate(cartesianChart.AxesX[0], x),
            new AxisYCoordinate(cartesianChart.AxesY[0], 15.0))!.Value.X;
        // x = 1 is the first left point and x = 3 the last right point, so the X axis must span
        // both series.
        Assert.All([1.0, 3.0], x => Assert.InRange(ScreenX(x), 0, cartesianChart.Bounds.Width));
        var legend = view.GetVisualDescendants().OfType<LegendResultsChartView>().Single();
        var toggles = legend.GetVisualDescendants().OfType<ToggleButton>().Where(x => x.IsVisible).ToList();
        Assert.Equal(2, toggles.Count);
        // The right-axis series is docked to the right of the legend.
        Assert.Equal(Dock.Right, DockPanel.GetDock(toggles[1].FindAncestorOfType<Avalonia.Controls.Presenters.ContentPresenter>()!));
        TestApp.Press(toggles[0]);
        Assert.False(left.IsVisible);
        // A hidden series is drawn with zero line thickness.
        Assert.Equal(0, ((CartesianLineSeriesView)cartesianChart.Series[0].View!).Thickness);

        var path = await TestApp.ChooseNewFileFor(chart.SaveCommand.ExecuteAsync(null), "xlsx");
        using var workbook = new XSSFWorkbook(path);
        var sheet = workbook.GetSheetAt(0);
        // The sheet name is the file name cut to 31 characters, Excel's limit, so this slice needs
        // a file name at least that long.
        Assert.Equal(Path.GetFileNameWithoutExtension(path)[..31], sheet.SheetName);
        // Each row holds one point, with the series name in column 0 and the value in column 2;
        // row 3 is the first "Шум" point, (2, 0.5).
        Assert.Equal(["Сигнал", "Сигнал", "Шум"], Enumerable.Range(1, 3).Select(row => sheet.GetRow(row).GetCell(0).StringCellValue));
        Assert.Equal(0.5, sheet.GetRow(3).GetCell(2).NumericCellValue);
    }
}
