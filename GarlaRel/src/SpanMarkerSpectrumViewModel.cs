using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace GarlaRel;

/// <summary>
/// Полоса на оси X спектра, от Left до Right
/// </summary>
public partial class SpanMarkerSpectrumViewModel : ObservableObject
{
    [ObservableProperty]
    private Color _color;
    [ObservableProperty]
    private double _left;
    [ObservableProperty]
    private double _right;
}
