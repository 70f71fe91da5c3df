using System.Data;

namespace SyvaRa;

/// <summary>
/// Группа форматов импорта
/// </summary>
public enum TypeGroupImport
{
    Pelviza_Lf,
    Pelviza_Hf
}

/// <summary>
/// Импорт таблицы из файла с расширением Extension; Load returns the rows, or null to change
/// nothing.
/// </summary>
public class ExtensionImport
{
    public string Extension { get; }
    public Func<FileStream, Task<DataTable?>> Load { get; }
    public TypeGroupImport TypeGroup { get; }

    public ExtensionImport(string extension, Func<FileStream, Task<DataTable?>> load, TypeGroupImport typeGroup)
    {
        Extension = extension;
        Load = load;
        TypeGroup = typeGroup;
    }

    public ExtensionImport(string extension, Func<FileStream, DataTable?> load, TypeGroupImport typeGroup)
        : this(extension, fileStream => Task.FromResult(load(fileStream)), typeGroup)
    {
    }
}

/// <summary>
/// Экспорт таблицы в файл с расширением Extension
/// </summary>
public class ExtensionExport
{
    public string Extension { get; }
    public Func<FileStream, bool> Save { get; }

    public ExtensionExport(string extension, Func<FileStream, bool> save)
    {
        Extension = extension;
        Save = save;
    }
}
