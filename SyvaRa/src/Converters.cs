using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SyvaRa;

/// <summary>
/// Text to upper case with the parameter "upper", to lower case with "lower"; otherwise unchanged.
/// </summary>
public class TextCaseConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        parameter?.ToString() switch
        {
            "upper" => value?.ToString()?.ToUpper(culture),
            "lower" => value?.ToString()?.ToLower(culture),
            _ => value
        };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>
/// A visible line gets the parameter's thickness, a hidden one 0.
/// </summary>
public class ThicknessConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        Tools.ValueToDouble(parameter, out var thickness);
        return System.Convert.ChangeType(value is true ? thickness : 0, targetType, CultureInfo.InvariantCulture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>
/// Black text on a light brush, white on a dark one, by the brush's luminance.
/// </summary>
public class ColorTextConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not ISolidColorBrush brush) return Brushes.Black;
        var color = brush.Color;
        var luminance = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
        return luminance > 0.5 ? Brushes.Black : Brushes.White;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>
/// The colour at the opacity in percent given by the parameter: 50 gives alpha 128.
/// </summary>
public class ColorOpacityConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not Color color || !Tools.ValueToDouble(parameter, out var percent)) return value;
        return Color.FromArgb((byte)Math.Round(Math.Clamp(percent, 0, 100) * 255 / 100), color.R, color.G, color.B);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
