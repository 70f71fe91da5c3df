/*
 * Lists the kinds of measuring tools, each paired with a Russian display name. ToString returns
 * that name, so a list bound to these values shows the label. GetType maps an enum value back to
 * its preset.
 */
namespace SyvaRa;

public struct TypeToolMeasure
{
    public enum Types
    {
        Electric,
        Magnetic,
        CurrentCollector,
        Inductor
    }

    /// <summary>
    /// These are public, writable static fields of a struct type; callers receive copies, while
    /// assigning a field replaces the shared preset.
    /// </summary>
    public static TypeToolMeasure Electric = new(Types.Electric, "Электрическая антенна");
    public static TypeToolMeasure Magnetic = new(Types.Magnetic, "Магнитная антенна");
    public static TypeToolMeasure CurrentCollector = new(Types.CurrentCollector, "Токосъемник");
    public static TypeToolMeasure Inductor = new(Types.Inductor, "Индуктор");


    public Types Type;
    public string Name;

    public override string ToString()
    {
        return Name;
    }

    public TypeToolMeasure(Types type, string name)
    {
        Type = type;
        Name = name;
    }

    public static TypeToolMeasure GetType(Types type)
    {
        switch (type)
        {
            case Types.Electric:
                return Electric;
            case Types.Magnetic:
                return Magnetic;
            case Types.CurrentCollector:
                return CurrentCollector;
            case Types.Inductor:
                return Inductor;
        }

        // Any value outside the four named members, such as (Types)7, maps to the electric
        // antenna.
        return Electric;
    }
}
