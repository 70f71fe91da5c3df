/*
 * Describes units of measure, each with a kind, a Russian display name and a one-letter
 * designation. The CommunityToolkit source generator turns the two marked fields into Name and
 * Designation properties that raise change notifications. The static instances are shared, so
 * editing the Name of one of them is seen everywhere it is bound.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SyvaRa;

public partial class UnitMeasure : ObservableObject
{
    public Types Type;
    /// <summary>
    /// The generated Name and Designation properties are the ones set in the constructor below.
    /// </summary>
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _designation;

    public UnitMeasure(Types type, string name, string designation)
    {
        Type = type;
        Name = name;
        Designation = designation;
    }

    public enum Types
    {
        dB_mW,
        mW,
        dB_mkV,
        mkV,
        dB_mV,
        dB_V,
        mV,
        V,
        Pa,
        dB_Pa,
        m_c2,
        dB_m_c2,
        None
    }

    /// <summary>
    /// The designation letter groups units by quantity: P for power, U for voltage, L for sound
    /// pressure and V for acceleration.
    /// </summary>
    public static UnitMeasure dB_mW = new(Types.dB_mW, "дБ(мВт)", "P");
    public static UnitMeasure mW = new(Types.mW, "мВт", "P");
    public static UnitMeasure dB_mkV = new(Types.dB_mkV, "дБ(мкВ)", "U");
    public static UnitMeasure mkV = new(Types.mkV, "мкВ", "U");
    public static UnitMeasure dB_mV = new(Types.dB_mV, "дБ(мВ)", "U");
    public static UnitMeasure mV = new(Types.mV, "мВ", "U");
    public static UnitMeasure V = new(Types.V, "В", "U");
    public static UnitMeasure Pa = new(Types.Pa, "Па", "L");
    public static UnitMeasure dB_Pa = new(Types.dB_Pa, "дБ(20 мкПа)", "L");
    public static UnitMeasure m_c2 = new(Types.m_c2, "м/с^2", "V");
    /// <summary>
    /// dB_V and None have enum members but no shared instance.
    /// </summary>
    public static UnitMeasure dB_m_c2 = new(Types.dB_m_c2, "дБ(10^-6 м/с^2)", "V");
}
