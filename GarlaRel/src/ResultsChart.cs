/*
 * Holds the state behind a results chart: observable axis settings, series collections, a limit
 * marker, and a command that exports chart data to Excel. MarkerFrequency and MarkerLimit carry
 * only a visibility flag and an optional colour. Assigning Results attaches a handler that
 * recomputes the bottom axis range from all points when series are added or their point sets are
 * replaced. MarkerLimit moves in and out of the left axis marker list as it changes. Save flattens
 * all series into one workbook and writes it to a file the user picks.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Eremex.AvaloniaUI.Charts;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using Avalonia;
using System.Linq;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.IO;
using System;

namespace GarlaRel;

public partial class MarkerFrequency : ObservableObject
{
    [ObservableProperty]
    private bool _isVisible;
    [ObservableProperty]
    private Avalonia.Media.Color? _color;
}

public partial class MarkerLimit : ObservableObject
{
    [ObservableProperty]
    private bool _isVisible;
    [ObservableProperty]
    private Avalonia.Media.Color? _color;
}

public partial class ResultsChart : ObservableObject
{
    [ObservableProperty]
    private bool _isVisibleLegend = true;
    [ObservableProperty]
    private bool _isVisibleShowCrosshair;

    [ObservableProperty]
    private MarkerSpectrumChart _markerLimit;

    /// <summary>
    /// The left axis shows the current marker only: a replaced or cleared marker leaves it.
    /// </summary>
    partial void OnMarkerLimitChanged(MarkerSpectrumChart oldValue, MarkerSpectrumChart newValue)
    {
        if (oldValue is not null)
        {
            AxisLeft.Markers.Remove(oldValue);
        }
        if (newValue is not null)
        {
            // AxisLeft must already exist here, since its Markers list is used; the constructor
            // creates it and leaves MarkerLimit unset.
            AxisLeft.Markers.Add(newValue);
        }
    }

    [ObservableProperty]
    ObservableCollection<SeriesResultsViewModel> _results;

    /// <summary>
    /// The X axis spans every point of every series, whether a series gets its points before or
    /// after it is added.
    /// </summary>
    partial void OnResultsChanged(ObservableCollection<SeriesResultsViewModel> value)
    {
        // Runs on each assignment of Results, including the empty collection made in the
        // constructor, and attaches only to that collection instance.
        value.CollectionChanged += (_, e) =>
        {
            // NewItems is null for removals and resets, so the empty array skips subscription for
            // those events while still reaching UpdateRangeX below.
            foreach (SeriesResultsViewModel series in e.NewItems ?? Array.Empty<object>())
                series.PropertyChanged += (_, args) =>
                {
                    // Only a change notification for SeriesResults itself triggers a recompute
                    // here.
                    if (args.PropertyName == nameof(SeriesResultsViewModel.SeriesResults)) UpdateRangeX();
                };
            UpdateRangeX();
        };
    }

    private void UpdateRangeX()
    {
        // Series with X from 0 to 10 and from 5 to 20 give Start 0 and Stop 20.
        var points = Results.SelectMany(x => x.SeriesResults).ToList();
        // Min and Max would throw on an empty sequence, so with no points the axis keeps its
        // previous range.
        if (points.Count == 0) return;
        AxisBottom.Start = points.Min(x => x.X);
        AxisBottom.Stop = points.Max(x => x.X);
    }

    [ObservableProperty]
    ObservableCollection<SeriesResultsViewModel> _resultsLeft;
    [ObservableProperty]
    ObservableCollection<SeriesResultsViewModel> _resultsRight;

    [ObservableProperty]
    SettingsAxis axisLeft;
    [ObservableProperty]
    SettingsAxis axisRight;
    [ObservableProperty]
    SettingsAxis axisBottom;

    [ObservableProperty]
    ObservableCollection<SettingsAxis> axesY;
    [ObservableProperty]
    ObservableCollection<SettingsAxis> axesX;

    [ObservableProperty]
    ObservableCollection<SettingsAxis> axes;

    [RelayCommand]
    private async Task Save()
    {

        FilePickerFileType pickerFileType = new("Excel(семейство .xls)")
        {
            Patterns = ["*.xlsx"],
        };

        // The storage provider is read from the main window on the UI thread; outside a classic
        // desktop lifetime it is null and Save does nothing.
        IStorageProvider? storageProvider = Dispatcher.UIThread.Invoke(() =>
        {
            if (Application.Current!.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                return desktop.MainWindow!.StorageProvider;
            }
            else
            {
                return null;
            }
        });
        if (storageProvider is not null)
        {
            var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Сохранить данные",
                FileTypeChoices = new FilePickerFileType[] { pickerFileType }
            });

            if (file is not null)
            {
                // The points of every series are merged into one flat list before export.
                var collectionResults = Results.SelectMany(x => x.SeriesResults);
                // The chosen file name without its extension is passed to WriteToExcel.
                var excelName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                var xSSFWorkbook = SaveToExcel.WriteToExcel(collectionResults.ToList(), false, excelName);
                // FileMode.Create overwrites any existing file at the chosen path.
                using var fileStream = new FileStream(file.Path.LocalPath, FileMode.Create, FileAccess.Write);
                xSSFWorkbook.Write(fileStream);
                // The stream is disposed only when the method leaves this scope, after the
                // workbook is closed.
                xSSFWorkbook.Close();

            }
        }
    }

    public ResultsChart()
    {
        // Results is assigned before the axes but stays empty until construction ends, so
        // UpdateRangeX cannot run before AxisBottom exists.
        Results = [];

        ResultsLeft = [];

        ResultsRight = [];

        AxisBottom = new SettingsAxis
        {
            AllowScrolling = true,
            AllowZooming = true,
            IsAutoScale = true
        };

        AxisLeft = new SettingsAxis
        {
            AllowScrolling = true,
            AllowZooming = true,
            IsAutoScale = true,
            Key = "Left"
        };

        AxisRight = new SettingsAxis
        {
            AllowScrolling = true,
            AllowZooming = true,
            IsAutoScale = true,
            Key = "Right",
            AxisPosition = AxisPosition.Far
        };

        // The right axis is listed among the Y axes, so series whose AxisYKey is "Right" have it.
        Axes = [AxisLeft, AxisBottom];
        AxesY = [AxisLeft, AxisRight];
        AxesX = [AxisBottom];
    }
}
