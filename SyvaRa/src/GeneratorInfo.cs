using CommunityToolkit.Mvvm.ComponentModel;

namespace SyvaRa;

/// <summary>
/// Генератор в списке выбора
/// </summary>
public partial class GeneratorInfo : ObservableObject
{
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private bool _isSelected;
    [ObservableProperty] private bool _isEnabled = true;
}
