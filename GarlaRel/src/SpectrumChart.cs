/*
 * Holds the state of a spectrum chart: samples spaced Period apart from OffsetX, X and Y axis
 * settings, one line series and a list of markers. Setting Data rebuilds the points and axes and
 * refreshes every marker. Marker commands add, remove and move markers, and each change goes
 * through UpdateMarker. UpdateMarker snaps the marker to the nearest sample and finds the highest
 * sample on each side of it within the visible band. It then writes the marker's reading, relative
 * to a parent marker for delta markers. When AutoColor is on, the line color follows the
 * application theme.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Charts;
using SolriTra;
using SyvaRa;
using SyvaRa.Editors;
using SyvaRa.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace GarlaRel
{
    public partial class SpectrumChart : ObservableObject
    {
        public SpectrumChart()
        {
            Markers = new ObservableCollection<MarkerSpectrumChart>();

            AxisX = new SettingsAxis();
            AxisY = new SettingsAxis();

            // The adapter and both axes must exist before Data is assigned, because assigning Data
            // runs OnDataChanged, which clears the adapter for an empty list.
            scatterDataAdapter = new ScatterDataAdapter();
            Data = new List<double>();

            series = new CartesianSeries();
            series.View = lineSeriesView;
            series.DataAdapter = scatterDataAdapter;

            // Setting Color pushes it to the line view. When AutoColor is on and an application is
            // running, the next call replaces this random color with the theme color.
            Color = RandomColors.GetNextColor();

            SeriesSource = new ObservableCollection<CartesianSeries>() { series };
            UpdateColorChart();

            if (Avalonia.Application.Current != null)
            {
                // Weak, so the application-wide event does not keep a discarded chart alive.
                WeakEventHandlerManager.Subscribe<Avalonia.Application, EventArgs, SpectrumChart>(Avalonia.Application.Current,
                    nameof(Avalonia.Application.ActualThemeVariantChanged), Current_ActualThemeVariantChanged);
            }

            // Set last, because OnNameChanged writes to the series created above.
            Name = "Спектр";
        }

        /// <summary>
        /// Reapplies the theme-based color whenever the application switches theme variant.
        /// </summary>
        private void Current_ActualThemeVariantChanged(object? sender, EventArgs e)
        {
            UpdateColorChart();
        }

        [ObservableProperty]
        private string _name = "";
        [ObservableProperty]
        private ObservableCollection<MarkerSpectrumChart> _markers;
        [ObservableProperty]
        private MarkerSpectrumChart? _selectedMarker;
        /// <summary>
        /// Index into UnitsFrequency.All given to each new marker. UpdateMarker leaves ValueX
        /// unchanged when the index is out of range.
        /// </summary>
        public int DefaultIndexUnitFrequencyMarker = 0;

        [ObservableProperty]
        private SettingsAxis _axisX;
        [ObservableProperty]
        private SettingsAxis _axisY;

        [ObservableProperty]
        private bool _isVisibleCountPoints;
        [ObservableProperty]
        private int _countPoints;
        [ObservableProperty]
        private double _offsetX;
        [ObservableProperty]
        private double _period = 1;
        [ObservableProperty]
        private IList<double> _data;


        [ObservableProperty]
        private ObservableCollection<CartesianSeries> _seriesSource;
        private CartesianSeries series;

        [ObservableProperty]
        private bool _isVisibleShowCrosshair;
        [ObservableProperty]
        private Color _color;

        private CartesianLineSeriesView lineSeriesView =
            new CartesianLineSeriesView();
        private ScatterDataAdapter scatterDataAdapter = new ScatterDataAdapter();

        [ObservableProperty]
        private string _textCountPoints = "";
        [ObservableProperty]
        private bool _allowNoiseMarker;
        [ObservableProperty]
        private double _positionCenter;
        [ObservableProperty]
        private double _positionMaximum;
        [ObservableProperty]
        private double _positionMaximumLeft;
        [ObservableProperty]
        private double _positionMaximumRight;
        [ObservableProperty]
        private ObservableCollection<TypeSpectrumMarker> _listTypesMarker
            = TypeSpectrumMarker.All;
        [ObservableProperty]
        private UnitMeasure? _unitMeasure;
        [ObservableProperty]
        private bool _autoColor = true;
        /// <summary>
        /// Running number used to name new markers. It resets only when the last marker is removed.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Reused list of (x, y) points that OnDataChanged refills on every data change.
        /// </summary>
        private List<(double, double)> buffer = new List<(double, double)>();

        /// <summary>
        /// Moves the selected marker and updates its reading and peaks at once.
        /// </summary>
        private void MoveSelectedMarker(Func<MarkerSpectrumChart, double> position)
        {
            if (SelectedMarker == null) return;
            SelectedMarker.Position = position(SelectedMarker);
            UpdateMarker(SelectedMarker);
        }

        [RelayCommand]
        private void SetCenterSelectedMarker()
        {
            MoveSelectedMarker(_ => PositionCenter);
        }


        [RelayCommand]
        private void SetMaximumSelectedMarker()
        {
            MoveSelectedMarker(_ => PositionMaximum);
        }

        [RelayCommand]
        private void SetMaximumLeftSelectedMarker()
        {
            // Uses the peak positions stored on the marker by its last UpdateMarker call. After
            // the move, UpdateMarker recomputes them around the new position.
            MoveSelectedMarker(marker => marker.PositionMaximumLeft);
        }

        [RelayCommand]
        private void SetMaximumRightSelectedMarker()
        {
            MoveSelectedMarker(marker => marker.PositionMaximumRight);
        }

        /// <summary>
        /// SpectrumChart -> DataTable
        /// </summary>
        public DataTable GetDataTable()
        {
            // One row per sample, with columns named after the axis labels. The X cell comes from
            // the sample index, OffsetX and Period.
            DataTable dataTable = new() { TableName = "Chart" };
            DataColumn columnX = dataTable.Columns.Add(AxisX.Label);
            DataColumn columnY = dataTable.Columns.Add(AxisY.Label);
            for (int indexRow = 0; indexRow < Data.Count; indexRow++)
            {
                dataTable.Rows.Add([]);
                dataTable.SetTextCell(columnX, Tools.GetFrequencyByIndex(indexRow, OffsetX, Period));
                dataTable.SetTextCell(columnY, Data[indexRow]);
            }
            return dataTable;
        }

        [RelayCommand]
        private void AddMarker()
        {
            count++;
            MarkerSpectrumChart marker = new()
            {
                AllowMoved = true,
                Position = PositionCenter,
                Name = count.ToString(),
                SelectedIndexUnitFrequency = DefaultIndexUnitFrequencyMarker,
            };
            UpdateMarker(marker);
            Markers.Add(marker);
            SelectedMarker = marker;
        }

        [RelayCommand]
        private void AddDeltaMarker()
        {
            // A delta marker needs a selected marker that is not itself a delta, so deltas always
            // hang directly off a plain marker.
            if (SelectedMarker == null) return;
            if (SelectedMarker.ParentForDelta != null) return;
            count++;
            MarkerSpectrumChart marker = new()
            {
                AllowMoved = true,
                Position = PositionCenter,
                Name = $"{count} (Δ{SelectedMarker.Name})",
                ParentForDelta = SelectedMarker,
                SelectedIndexUnitFrequency = DefaultIndexUnitFrequencyMarker
            };
            UpdateMarker(marker);
            Markers.Add(marker);
            SelectedMarker = marker;
        }

        [RelayCommand]
        private void RemoveSelectedMarker()
        {
            if (SelectedMarker != null)
                Markers.Remove(SelectedMarker);
            // After removal, the last remaining marker becomes selected, or none when the list is
            // empty.
            SelectedMarker = Markers.Count > 0 ? Markers.Last() : null;
            // Numbering restarts at 1 once no markers remain.
            if (Markers.Count == 0) count = 0;
        }

        private void UpdateMarkers()
        {
            foreach (MarkerSpectrumChart marker in Markers) UpdateMarker(marker);
        }

        public void UpdateMarker(MarkerSpectrumChart marker)
        {
            // Hidden markers and empty data leave the marker's position and readings unchanged.
            if (!marker.IsVisible) return;
            if (Data.Count == 0) return;
            double position;
            // A tracking marker ignores its own position and follows the in-band maximum found by
            // OnDataChanged.
            position = marker.IsTrackingMaximum ? PositionMaximum : marker.Position;
            // Converts the position to the nearest sample index and clamps it to the data. With
            // OffsetX 100, Period 0.5 and position 101.2, (1.2 / 0.5) = 2.4 rounds to 2, and the
            // marker snaps to 101.
            int indexPosition = (int)Math.Round((position - OffsetX) / Period);
            if (indexPosition < 0)
            {
                indexPosition = 0;
            }
            else if (indexPosition >= Data.Count)
            {
                indexPosition = Data.Count - 1;
            }
            marker.Position = indexPosition * Period + OffsetX;
            double value = Data[indexPosition];
            double maximumLeft = double.MinValue;
            double indexMaximumLeft = 0;
            // The left search starts at the first sample of the visible band, truncated toward
            // zero and clamped at 0, and stops just before the marker.
            int indexStartForSearchLeft = (int)((AxisX.Start - OffsetX) / Period);
            indexStartForSearchLeft = indexStartForSearchLeft < 0 ? 0 : indexStartForSearchLeft;
            for (int index = indexStartForSearchLeft; index < indexPosition; index++)
            {
                if (Data[index] > maximumLeft)
                {
                    maximumLeft = Data[index];
                    indexMaximumLeft = index;
                }
            }
            double maximumRight = double.MinValue;
            double indexMaximumRight = 0;
            // The right search starts just after the marker and runs up to, but not including, the
            // band's stop index, which is capped at Data.Count.
            int indexStopForSearchRight = (int)((AxisX.Stop - OffsetX) / Period);
            indexStopForSearchRight = indexStopForSearchRight > Data.Count ? Data.Count : indexStopForSearchRight;
            for (int index = indexPosition + 1; index < indexStopForSearchRight; index++)
            {
                if (Data[index] > maximumRight)
                {
                    maximumRight = Data[index];
                    indexMaximumRight = index;
                }
            }
            // When a side has no samples to search, its index stays 0, so that peak position falls
            // back to OffsetX.
            marker.PositionMaximumLeft = indexMaximumLeft * Period + OffsetX;
            marker.PositionMaximumRight = indexMaximumRight * Period + OffsetX;
            // For a noise marker, the reading is replaced by a value computed from the unsnapped
            // position, the sample spacing, the visible X span and the whole data list.
            if (marker.TypeMarker.Type == TypeSpectrumMarker.Types.Noise)
            {
                value = ChartSpectrum.GetValueNoiseMarker(
                    new ChartSpectrum.NoiseMarkerArgs(
                        position, Period, OffsetX, AxisX.Stop - AxisX.Start, Data
                    )
                );
            }
            if (marker.ParentForDelta == null)
            {
                marker.ValueDouble = value;
                marker.Value = Tools.ValueToString(value) + " " + UnitMeasure?.Name;
                if (marker.SelectedIndexUnitFrequency <
                    UnitsFrequency.All.Count)
                    marker.ValueX = $"{marker.Position} {UnitsFrequency.All[marker.SelectedIndexUnitFrequency].Name}";
            }
            else
            {
                marker.ValueDouble = value;
                // The parent is refreshed first so its ValueDouble is current. If the parent is
                // hidden it returns early, and the difference then uses the parent's last reading.
                UpdateMarker(marker.ParentForDelta);
                // A delta marker displays the difference from its parent. ValueDouble still holds
                // its own absolute value, and ValueX shows the absolute X distance between the two
                // markers.
                marker.Value = Tools.ValueToString(value - marker.ParentForDelta.ValueDouble) + " " + UnitMeasure?.Name;
                if (marker.SelectedIndexUnitFrequency <
                    UnitsFrequency.All.Count)
                    marker.ValueX = $"{Math.Abs(marker.Position - marker.ParentForDelta.Position)} {UnitsFrequency.All[marker.SelectedIndexUnitFrequency].Name}";
            }
        }

        private void UpdateColorChart()
        {
            // With AutoColor off, or no running application, the current color is kept.
            if (AutoColor && Application.Current != null)
            {
                // A solid brush found in the theme resources supplies the color. Otherwise the
                // line is white on a dark theme and blue on any other theme.
                if (Application.Current.TryFindResource("Outline/Accent/Focus",
                    Application.Current.ActualThemeVariant, out object? resource))
                {
                    if (resource is SolidColorBrush solidColorBrush)
                    {
                        Color = solidColorBrush.Color;
                        return;
                    }
                }
                Color = Application.Current.ActualThemeVariant ==
                    Avalonia.Styling.ThemeVariant.Dark ? Colors.White : Colors.Blue;
            }
        }
    }
}
