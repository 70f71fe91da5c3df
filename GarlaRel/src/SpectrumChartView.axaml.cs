/*
 * Code-behind for a spectrum chart control whose DataContext is expected to be a SpectrumChart. It
 * exposes a save command and the span markers as styled properties, and lets the user drag markers
 * with the pointer. Pressing over a movable marker stores it in markerMoved and selects it. Moving
 * snaps it to the nearest data sample, and releasing ends the drag. The three pointer handlers
 * share markerMoved, so a drag only happens between a press over a marker and the following
 * release.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Charts;
using SyvaRa;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarlaRel;

public partial class SpectrumChartView : UserControl
{
    /// <summary>
    /// Marker currently being dragged. While non-null, MouseMove repositions it instead of updating
    /// the cursor.
    /// </summary>
    MarkerSpectrumChart markerMoved;
    public static readonly StyledProperty<AsyncRelayCommand> SaveCommandProperty =
            AvaloniaProperty.Register<SpectrumChartView, AsyncRelayCommand>(nameof(SaveCommand));


    public AsyncRelayCommand SaveCommand
    {
        get => GetValue(SaveCommandProperty);
        set => SetValue(SaveCommandProperty, value);
    }
    /// <summary>
    /// Полосы, которые вызывающий код показывает на оси X
    /// </summary>
    public static readonly StyledProperty<IEnumerable<SpanMarkerSpectrumViewModel>?> SpanMarkersProperty =
            AvaloniaProperty.Register<SpectrumChartView, IEnumerable<SpanMarkerSpectrumViewModel>?>(nameof(SpanMarkers));

    public IEnumerable<SpanMarkerSpectrumViewModel>? SpanMarkers
    {
        get => GetValue(SpanMarkersProperty);
        set => SetValue(SpanMarkersProperty, value);
    }
    public SpectrumChartView()
    {
        InitializeComponent();
        // The command is created here, so each view instance saves its own DataContext.
        SaveCommand = new(Save);
    }

    private async Task Save()
    {
        // Does nothing when the DataContext is not a SpectrumChart.
        if (DataContext is SpectrumChart chart)
            await SaveTools.SaveChart(this, chart.GetDataTable(), 500);
    }

    private void MouseUp(object? sender, PointerReleasedEventArgs e)
    {
        // Clearing the field ends the drag, even if the release happens off a marker.
        markerMoved = null;
    }
    private void MouseMove(object? sender, PointerEventArgs e)
    {
        if (sender is CartesianChart cartesianChart)
        {
            if (DataContext is SpectrumChart spectrumChart)
            {
                if (markerMoved != null)
                {
                    var point = e.GetCurrentPoint(cartesianChart);
                    var diagramPoint = cartesianChart.ScreenPointToDiagramPoint(point.Position);
                    if (diagramPoint.InsideViewport)
                    {
                        // Any exception while converting or updating skips this move event
                        // silently, and the drag stays active.
                        try
                        {
                            // Converts the pointer X to the nearest sample index. For example,
                            // with OffsetX 100, Period 2 and pointer at 107.2, the result is (7.2
                            // / 2) = 3.6, which rounds to index 4.
                            var pointMove = (int)Math.Round(((double)diagramPoint.AxesX.First().Value - spectrumChart.OffsetX)
                                / spectrumChart.Period);
                            // Clamps the index to the data, so a marker dragged past either edge
                            // stays on the first or last sample.
                            if (pointMove < 0) pointMove = 0;
                            else if (pointMove >= spectrumChart.Data.Count) pointMove = spectrumChart.Data.Count - 1;
                            // Position is rebuilt from the index, so it always lands exactly on a
                            // sample, e.g. 4 * 2 + 100 = 108.
                            markerMoved.Position = pointMove * spectrumChart.Period + spectrumChart.OffsetX;
                            spectrumChart.UpdateMarker(markerMoved);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    var point = e.GetCurrentPoint(cartesianChart);
                    var line = GetLineUnderMouse(cartesianChart, spectrumChart, point);
                    if (line != null)
                    {
                        // The hand cursor shows that a press here would start a drag.
                        this.Cursor = new Cursor(StandardCursorType.Hand);
                        return;
                    }

                    this.Cursor = new Cursor(StandardCursorType.Arrow);
                }
            }
        }
    }

    private void MouseDown(object? sender, PointerPressedEventArgs e)
    {
        if (sender is CartesianChart cartesianChart)
        {
            if (DataContext is SpectrumChart spectrumChart)
            {
                try
                {
                    var pointer = e.GetCurrentPoint(cartesianChart);
                    var line = GetLineUnderMouse(cartesianChart, spectrumChart, pointer);
                    if (line != null)
                    {
                        markerMoved = line;
                        // A press away from any movable marker leaves the existing selection
                        // unchanged.
                        spectrumChart.SelectedMarker = markerMoved;
                    }
                }
                catch
                {
                }
            }
        }
    }

    ///<summary>
    /// Метод поиска маркера под курсором
    ///</summary>
    ///<param name="cartesianChart">Cхема отображения данных диаграммы</param>
    ///<param name="spectrumChart">Cхема данных диаграммы</param>
    /// <param name="pointer">Данные о положении курсора</param>
    private MarkerSpectrumChart GetLineUnderMouse(CartesianChart cartesianChart, SpectrumChart spectrumChart, PointerPoint pointer)
    {
        var chartPoint = (double)cartesianChart.ScreenPointToDiagramPoint(pointer.Position).AxesX.First().Value;

        // Hit tolerance is 1% of the visible axis span; for example, an axis from 0 to 1000 gives
        // 10 units.
        double limitation = (spectrumChart.AxisX.Stop - spectrumChart.AxisX.Start) * 0.01;
        foreach (MarkerSpectrumChart marker in spectrumChart.Markers)
        {
            // The first matching marker in Markers order wins. The comparison is strict, so a
            // distance exactly equal to the tolerance misses, and markers with AllowMoved false
            // are never picked.
            if (Math.Abs(marker.Position - chartPoint) < limitation && marker.AllowMoved)
            {
                return marker;
            }
        }

        // Null means no movable marker is near the pointer.
        return null;
    }
}
