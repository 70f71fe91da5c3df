/*
 * Pairs each unit-of-measure kind with its Russian display label as a two-item tuple. The pairs
 * are static, read-only outside this struct, and built once when the type is first used. Eleven
 * pairs are defined: dB_V and None from the enum have no entry here.
 */
using System;
using TypeUnitMeasure = SyvaRa.UnitMeasure.Types;

namespace SyvaRa;

public struct TupleUnitMeasure
{
    /// <summary>
    /// Item1 is the enum value used for logic and comparisons; Item2 is the text shown to the user.
    /// Every property below follows this layout.
    /// </summary>
    public static Tuple<TypeUnitMeasure, string> dB_mW { get; private set; } =
        new(TypeUnitMeasure.dB_mW, "дБ(мВт)");

    public static Tuple<TypeUnitMeasure, string> mW { get; private set; }
        = new(TypeUnitMeasure.mW, "мВт");

    public static Tuple<TypeUnitMeasure, string> dB_mkV { get; private set; }
        = new(TypeUnitMeasure.dB_mkV, "дБ(мкВ)");

    public static Tuple<TypeUnitMeasure, string> mkV { get; private set; }
        = new(TypeUnitMeasure.mkV, "мкВ");

    public static Tuple<TypeUnitMeasure, string> dB_mV { get; private set; }
        = new(TypeUnitMeasure.dB_mV, "дБ(мВ)");

    public static Tuple<TypeUnitMeasure, string> mV { get; private set; }
        = new(TypeUnitMeasure.mV, "мВ");

    public static Tuple<TypeUnitMeasure, string> V { get; private set; }
        = new(TypeUnitMeasure.V, "В");

    public static Tuple<TypeUnitMeasure, string> Pa { get; private set; }
        = new(TypeUnitMeasure.Pa, "Па");

    /// <summary>
    /// The label names 20 µPa as the reference pressure for the decibel value.
    /// </summary>
    public static Tuple<TypeUnitMeasure, string> dB_Pa { get; private set; }
        = new(TypeUnitMeasure.dB_Pa, "дБ(20 мкПа)");

    public static Tuple<TypeUnitMeasure, string> m_c2 { get; private set; }
        = new(TypeUnitMeasure.m_c2, "м/с^2");

    /// <summary>
    /// The label names 10^-6 m/s^2 as the reference acceleration for the decibel value.
    /// </summary>
    public static Tuple<TypeUnitMeasure, string> dB_m_c2 { get; private set; }
        = new(TypeUnitMeasure.dB_m_c2, "дБ(10^-6 м/с^2)");
}
