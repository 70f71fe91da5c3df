using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Eremex.AvaloniaUI.Charts;
using SyvaRa;

namespace GarlaRel;

/// <summary>
/// Вертикальная ось графика результатов
/// </summary>
public enum TypeVerticalAxis
{
    Left,
    Right
}

/// <summary>
/// Точка результата и серия, которой она принадлежит
/// </summary>
public record PointResult(SeriesResultsViewModel Series, double X, double Y);

/// <summary>
/// Одна серия графика результатов
/// </summary>
public partial class SeriesResultsViewModel : ObservableObject
{
    [ObservableProperty]
    private string _nameResult = "";

    /// <summary>
    /// The legend toggle; the series' line thickness and crosshair follow it.
    /// </summary>
    [ObservableProperty]
    private bool _isVisible = true;

    [ObservableProperty]
    private SolidColorBrush _solidColorBrush = new(RandomColors.GetNextColor());

    /// <summary>
    /// Gives AxisYKey, the Key of the SettingsAxis on that side, and the legend item's dock.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AxisYKey))]
    private TypeVerticalAxis _typeVerticalAxis;

    public string AxisYKey => TypeVerticalAxis.ToString();

    public ScatterDataAdapter DataAdapter { get; } = new();

    public List<PointResult> SeriesResults { get; private set; } = new();

    /// <summary>
    /// Gives the series its points, both for the chart and for saving.
    /// </summary>
    public void SetPoints(IReadOnlyList<(double X, double Y)> points)
    {
        DataAdapter.Clear();
        DataAdapter.AddRange(points);
        SeriesResults = points.Select(point => new PointResult(this, point.X, point.Y)).ToList();
        OnPropertyChanged(nameof(SeriesResults));
    }
}
