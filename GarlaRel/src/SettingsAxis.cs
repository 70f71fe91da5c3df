using CommunityToolkit.Mvvm.ComponentModel;
using Eremex.AvaloniaUI.Charts;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace GarlaRel;

/// <summary>
/// Настройки координатной оси
/// </summary>
public partial class SettingsAxis : ObservableObject
{
    /// <summary>
    /// Видимость оси
    /// </summary>
    [ObservableProperty]
    private bool _isVisible = true;

    /// <summary>
    /// Видимость второстепенных линии сетки
    /// </summary>
    [ObservableProperty]
    private bool _isVisibleMinorGridlines;

    /// <summary>
    /// расположение оси
    /// </summary>
    [ObservableProperty]
    AxisPosition? _axisPosition;

    /// <summary>
    /// Название оси
    /// </summary>
    [ObservableProperty]
    string _label = "";

    /// <summary>
    /// Автомасштабирование
    /// </summary>
    [ObservableProperty]
    bool _isAutoScale = true;

    /// <summary>
    /// Начальное значение диапазона
    /// </summary>
    [ObservableProperty]
    double _start;

    /// <summary>
    /// Конечное значение диапазона
    /// </summary>
    [ObservableProperty]
    double _stop;

    /// <summary>
    /// Разрешить масштабирование
    /// </summary>
    [ObservableProperty]
    bool _allowZooming;

    /// <summary>
    /// Разрешить скроллинг
    /// </summary>
    [ObservableProperty]
    bool _allowScrolling;

    /// <summary>
    /// Минимальное значение диапазона
    /// </summary>
    [ObservableProperty]
    double _minimumRange;

    /// <summary>
    /// Максимальное значение диапазона
    /// </summary>
    [ObservableProperty]
    double _maximumRange;

    /// <summary>
    /// Ключь
    /// </summary>
    [ObservableProperty]
    string _key = "";

    /// <summary>
    /// Логарифм основания шкалы. Влияет на шаг значений и на координаты точек графиков.
    /// </summary>
    [ObservableProperty]
    double _logarithmicBase = 2;

    /// <summary>
    /// Коллекция SpectrumMarker
    /// </summary>
    [ObservableProperty]
    [field: AllowNull, MaybeNull]
    ObservableCollection<MarkerSpectrumChart> _markers;

    /// <summary>
    /// Выбранное SpectrumMarker
    /// </summary>
    [ObservableProperty]
    MarkerSpectrumChart _selectedMarker;

    /// <summary>
    /// Настройки координатной оси
    /// </summary>
    public SettingsAxis()
    {
        // Assigning through the generated property gives every axis its own empty marker
        // collection, so bound views can add markers without a null check. The field attributes
        // only tell the nullable analysis that the backing field is empty until this line runs. No
        // handler can be attached yet, so the change notification raised here reaches no view.
        Markers = new();
    }
}
