using System.Globalization;

namespace SyvaRa;

public static class Tools
{
    /// <summary>
    /// True for a number, and for text that parses as one with '.' or ',' as the decimal
    /// separator; false for null, empty or other text.
    /// </summary>
    public static bool ValueToDouble(object? value, out double result)
    {
        result = 0;
        switch (value)
        {
            case null:
                return false;
            case sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal:
                result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return true;
            default:
                var text = value.ToString()?.Trim().Replace(',', '.');
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }

    /// <summary>
    /// Текст уровня для маркера, не больше двух знаков после запятой
    /// </summary>
    public static string ValueToString(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    public static double GetFrequencyByIndex(int index, double offsetX, double period) => offsetX + index * period;
}
