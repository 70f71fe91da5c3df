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

        /// <summary>
        /// Rebuilds the plotted points, auto-scales Y, finds the peak in the visible band and
        /// refreshes markers. Empty data or a non-positive Period only clears the plot.
        /// </summary>
        partial void OnDataChanged(IList<double> value)
        {
            if (value != null && value.Count > 0 && Period > 0)
            {
                buffer.Clear();
                double x = 0;
                // Despite the names, "minimum" is seeded with the smallest value and raised to the
                // largest in-band value, and "maximum" is lowered to the smallest; so minimum ends
                // as the band top, maximum as the band bottom.
                double minimum = value.Min();
                double maximum = value.Max();
                double offsetX = OffsetX;
                double period = Period;
                double axisXStart = AxisX.Start;
                double axisXStop = AxisX.Stop;
                double positionCenter = PositionCenter;
                // Seeded the way auto-scale fills them below: axisYStart holds the top edge (it
                // becomes AxisY.Stop) and axisYStop the bottom, so a fixed axis is left as it is.
                double axisYStart = AxisY.Stop;
                double axisYStop = AxisY.Start;
                bool axisYAutoScale = AxisY.IsAutoScale;
                var countPointsInRange = 0;
                for (int index = 0; index < value.Count; index++)
                {
                    buffer.Add((offsetX + index * period, value[index]));
                    x = offsetX + index * period;
                    if (x >= axisXStart && x <= axisXStop)
                    {
                        countPointsInRange++;
                        if (minimum < value[index])
                        {
                            minimum = value[index];
                            // Records the X of the highest in-band sample; it later becomes
                            // PositionMaximum.
                            positionCenter = offsetX + index * period;//Center
                        }
                        if (maximum > value[index])
                        {
                            maximum = value[index];
                        }
                    }
                }
                if (axisYAutoScale)
                {
                    double length = minimum - maximum;
                    // Adds 10% of the band range as margin on each side. Example: band 0..10 gives
                    // axis -1..11.
                    axisYStart = minimum + length * 0.1;
                    axisYStop = maximum - length * 0.1;
                }
                // The adapter is detached while axes and markers change and reattached after being
                // refilled.
                series.DataAdapter = null;
                double length1 = axisYStart - axisYStop;
                // The axis is only moved when an edge is off by more than 20% of the new range, so
                // small changes don't make the scale jitter.
                if (System.Math.Abs(AxisY.Stop - axisYStart) > length1 * 0.2)
                {
                    AxisY.Stop = axisYStart;
                }
                if (System.Math.Abs(AxisY.Start - axisYStop) > length1 * 0.2)
                {
                    AxisY.Start = axisYStop;
                }
                // Markers are updated after PositionMaximum and PositionCenter are set, so
                // tracking markers see the new peak.
                PositionMaximum = positionCenter;
                PositionCenter = AxisX.Start + (AxisX.Stop - AxisX.Start) / 2;
                UpdateMarkers();
                sortedNumericDataAdapter.Clear();
                sortedNumericDataAdapter.AddRange(buffer);
                series.DataAdapter = sortedNumericDataAdapter;
                TextCountPoints = $"Всего {Data.Count} точек\nВ полосе {countPointsInRange} точек";
            }
            else
            {
                sortedNumericDataAdapter.Clear();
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
