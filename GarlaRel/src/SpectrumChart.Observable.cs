/*
 * Rebuilds the chart's points whenever the sample list changes, placing sample i at OffsetX +
 * i·Period, and in the same pass finds the largest and smallest values whose x lies inside the X
 * axis range. Those extremes drive optional Y auto-scaling and the maximum position that tracking
 * markers follow. All markers are then refreshed and the series gets the new points. The other
 * handlers copy the name and color onto the series and reapply the theme color when AutoColor
 * changes.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Charts;
using SolriTra;
using SyvaRa;
using SyvaRa.Editors;
using System.Collections.Generic;
using System.Linq;

namespace GarlaRel
{
    public partial class SpectrumChart
    {
        partial void OnNameChanged(string value)
        {
            series.SeriesName = value;
        }

        partial void OnDataChanged(IList<double> value)
        {
            // An empty list, or a non-positive Period, only clears the plotted points.
            if (value != null && value.Count > 0 && Period > 0)
            {
                buffer.Clear();
                double x = 0;
                // The band's top is seeded with the smallest value and raised to the largest in-band
                // value, its bottom seeded with the largest and lowered to the smallest.
                double maximum = value.Min();
                double minimum = value.Max();
                double offsetX = OffsetX;
                double period = Period;
                double axisXStart = AxisX.Start;
                double axisXStop = AxisX.Stop;
                // If no in-band sample rises above the seed value, the maximum position stays at
                // the previous chart center.
                double positionMaximum = PositionCenter;
                double axisYStop = AxisY.Stop;
                double axisYStart = AxisY.Start;
                bool axisYAutoScale = AxisY.IsAutoScale;
                var countPointsInRange = 0;
                for (int index = 0; index < value.Count; index++)
                {
                    buffer.Add((offsetX + index * period, value[index]));
                    x = offsetX + index * period;
                    // Only samples inside the current X axis range count toward the extremes and
                    // the in-band total, but every sample is still plotted.
                    if (x >= axisXStart && x <= axisXStop)
                    {
                        countPointsInRange++;
                        if (maximum < value[index])
                        {
                            maximum = value[index];
                            positionMaximum = offsetX + index * period;
                        }
                        if (minimum > value[index])
                        {
                            minimum = value[index];
                        }
                    }
                }
                if (axisYAutoScale)
                {
                    // Auto-scale pads the band by 10% of its height on each side: extremes 0 and
                    // 20 give a Y range of -2 to 22.
                    double length = maximum - minimum;
                    axisYStop = maximum + length * 0.1;
                    axisYStart = minimum - length * 0.1;
                }
                // The series has no adapter while axes, markers and points are replaced, and gets
                // it back once the adapter is refilled.
                series.DataAdapter = null;
                double lengthAxisY = axisYStop - axisYStart;
                // An axis edge only moves when it shifts by more than 20% of the new span: with a
                // span of 10, an edge moving by 1 is kept.
                if (System.Math.Abs(AxisY.Stop - axisYStop) > lengthAxisY * 0.2)
                {
                    AxisY.Stop = axisYStop;
                }
                if (System.Math.Abs(AxisY.Start - axisYStart) > lengthAxisY * 0.2)
                {
                    AxisY.Start = axisYStart;
                }
                // PositionMaximum is set before the markers are refreshed because tracking markers
                // read it in UpdateMarker.
                PositionMaximum = positionMaximum;
                PositionCenter = AxisX.Start + (AxisX.Stop - AxisX.Start) / 2;
                UpdateMarkers();
                scatterDataAdapter.Clear();
                scatterDataAdapter.AddRange(buffer);
                series.DataAdapter = scatterDataAdapter;
                TextCountPoints = $"Всего {Data.Count} точек\nВ полосе {countPointsInRange} точек";
            }
            else
            {
                // Axes, markers and the count text keep their previous values here.
                scatterDataAdapter.Clear();
            }
        }

        partial void OnColorChanged(Color value)
        {
            lineSeriesView.Color = Color;
        }

        partial void OnAutoColorChanged(bool value)
        {
            UpdateColorChart();
        }
    }
}
