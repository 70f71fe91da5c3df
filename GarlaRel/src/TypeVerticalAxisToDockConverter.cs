using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace GarlaRel;

/// <summary>
/// Left gives Dock.Left, Right gives Dock.Right.
/// </summary>
public class TypeVerticalAxisToDockConverter : IValueConverter
{
    /// <summary>
    /// Any value other than Right, including null or an unrelated type, gives Dock.Left.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is TypeVerticalAxis.Right ? Dock.Right : Dock.Left;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
