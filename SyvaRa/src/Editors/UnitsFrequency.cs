namespace SyvaRa.Editors;

/// <summary>
/// Единица частоты
/// </summary>
public class UnitsFrequency
{
    public string Name { get; }

    private UnitsFrequency(string name)
    {
        Name = name;
    }

    /// <summary>
    /// In order of size: an index into this list is how a marker or editor names its unit.
    /// </summary>
    public static readonly IReadOnlyList<UnitsFrequency> All =
        [new("Гц"), new("кГц"), new("МГц"), new("ГГц")];
}
