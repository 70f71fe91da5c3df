/*
 * Holds one bar series for a chart as bindable observable properties: the (x, y) pairs, two axis
 * settings, a name and a display color. Assigning Data, directly or through SetData, rebuilds
 * DataAdapter from the new pairs. While AutoColor is on, the color follows the theme accent and is
 * read again on every application theme change. The Save command exports the pairs to an Excel
 * file.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using Eremex.AvaloniaUI.Charts;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using SyvaRa;
using CommunityToolkit.Mvvm.Input;
using System.Linq;

namespace GarlaRel;

public partial class BarsChart : ObservableObject
{
    [ObservableProperty] string _name = "";

    [ObservableProperty] SettingsAxis _axisX;

    [ObservableProperty] SettingsAxis _axisY;

    [ObservableProperty] SortedNumericDataAdapter _dataAdapter;

    [ObservableProperty] IList<(double, double)> _data;

    [ObservableProperty] bool _isVisibleShowCrosshair;
    [ObservableProperty] Color _color;
    [ObservableProperty] bool _autoColor = true;

    public BarsChart()
    {
        AxisX = new();
        AxisY = new();
        DataAdapter = new();
        Data = new List<(double, double)>();
        // A random color is set first, and UpdateColorChart replaces it only when AutoColor is on
        // and an application exists.
        Color = RandomColors.GetNextColor();
        UpdateColorChart();

        if (Avalonia.Application.Current != null)
        {
            // Weak, so the application-wide event does not keep a discarded chart alive.
            WeakEventHandlerManager.Subscribe<Avalonia.Application, EventArgs, BarsChart>(Avalonia.Application.Current,
                nameof(Avalonia.Application.ActualThemeVariantChanged), Current_ActualThemeVariantChanged);
        }

        Name = "Спектр";
    }

    private void Current_ActualThemeVariantChanged(object? sender, EventArgs e)
    {
        UpdateColorChart();
    }

    public void SetData(double[] freqs, double[] values)
    {
        var list = new List<(double, double)>();

        // Pairs are made only up to the shorter array, so 5 freqs and 3 values give 3 pairs.
        for (int i = 0; i < freqs.Length && i < values.Length; i++)
        {
            list.Add((freqs[i], values[i]));
        }

        // A new list instance counts as a change, so OnDataChanged runs and refills the adapter.
        Data = list;
    }


    /// <summary>
    /// Asks for an xlsx file and writes the bars there, the axis labels as headers.
    /// </summary>
    [RelayCommand]
    async Task Save()
    {
        var path = await FileTools.ShowSaveDialogWindow(Name, FileTools.EXTENSION_FILE_EXCEL);
        if (path is null) return;

        DataTable dataTable = new();
        // The axis labels become the column names, so equal labels make the second Add throw.
        dataTable.Columns.Add(AxisX.Label, typeof(double));
        dataTable.Columns.Add(AxisY.Label, typeof(double));
        foreach (var (x, y) in Data) dataTable.Rows.Add(x, y);

        using var fileStream = FileTools.OpenFileStream(path, FileMode.Create);
        // Nothing is written if the stream could not be opened, and the sheet takes the file name
        // without its extension.
        if (fileStream is not null) SaveToExcel.WriteToExcel(dataTable, Path.GetFileNameWithoutExtension(path)).Write(fileStream);
    }

    partial void OnDataChanged(IList<(double, double)> value)
    {
        // Cleared first so the adapter holds only the new pairs, not old and new together.
        DataAdapter.Clear();
        DataAdapter.AddRange(value.ToList());
    }

    private void UpdateColorChart()
    {
        if (AutoColor)
        {
            if (Avalonia.Application.Current != null)
            {
                // A missing resource or a non-solid brush falls through to white on the dark theme
                // and blue on any other.
                if (Avalonia.Application.Current.TryFindResource("Outline/Accent/Focus", Avalonia.Application.Current.ActualThemeVariant, out var color))
                {
                    var c = color as SolidColorBrush;
                    if (c != null)
                    {
                        Color = c.Color;
                        return;
                    }
                }

                Color = Avalonia.Application.Current.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark ? Colors.White : Colors.Blue;
            }
        }
    }
}
