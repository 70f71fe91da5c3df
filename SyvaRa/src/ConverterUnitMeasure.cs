using Types = SyvaRa.UnitMeasure.Types;

namespace SyvaRa;

/// <summary>
/// Converts a level between units by way of decibels: each unit is a quantity (P, U, L, V), and a
/// linear unit gives factor·lg(value) + offset decibels, a decibel unit value + offset.
/// </summary>
public static class ConverterUnitMeasure
{
    /// <summary>
    /// dB(µV) of a power of 0 dB(mW) on 50 Ω: 10·lg(50·10⁻³ W·Ω) + 120 ≈ 107 dB.
    /// </summary>
    private static readonly double OffsetPowerToVoltage50Ohm = 10 * Math.Log10(50e-3) + 120;

    private static (string Quantity, double Factor, double Offset)? GetScale(Types type) => type switch
    {
        Types.dB_mW => ("P", 0, 0),
        Types.mW => ("P", 10, 0),
        Types.dB_mkV => ("U", 0, 0),
        Types.mkV => ("U", 20, 0),
        Types.dB_mV => ("U", 0, 60),
        Types.mV => ("U", 20, 60),
        Types.dB_V => ("U", 0, 120),
        Types.V => ("U", 20, 120),
        Types.dB_Pa => ("L", 0, 0),
        Types.Pa => ("L", 20, -20 * Math.Log10(20e-6)),
        Types.dB_m_c2 => ("V", 0, 0),
        Types.m_c2 => ("V", 20, 120),
        _ => null
    };

    /// <summary>
    /// None on either side, the same unit, or units of quantities with no link give the value
    /// unchanged.
    /// </summary>
    public static double Convert(double value, Types from, Types to)
    {
        if (from == to || GetScale(from) is not { } scaleFrom || GetScale(to) is not { } scaleTo) return value;

        var decibel = (scaleFrom.Factor == 0 ? value : scaleFrom.Factor * Math.Log10(value)) + scaleFrom.Offset;
        switch (scaleFrom.Quantity, scaleTo.Quantity)
        {
            case ("P", "U"):
                decibel += OffsetPowerToVoltage50Ohm;
                break;
            case ("U", "P"):
                decibel -= OffsetPowerToVoltage50Ohm;
                break;
            default:
                if (scaleFrom.Quantity != scaleTo.Quantity) return value;
                break;
        }

        decibel -= scaleTo.Offset;
        return scaleTo.Factor == 0 ? decibel : Math.Pow(10, decibel / scaleTo.Factor);
    }
}
