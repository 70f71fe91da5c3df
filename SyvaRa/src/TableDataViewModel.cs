using System.Collections.ObjectModel;
using System.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SyvaRa.Extensions;

namespace SyvaRa;

/// <summary>
/// Таблица данных: колонки, строки (Table, one DataTable column per column Tag) and the file
/// formats registered for its import and export.
/// </summary>
public partial class TableDataViewModel : ObservableObject
{
    public ObservableCollection<ColumnTableDataViewModel> Columns { get; } = new();

    [ObservableProperty]
    private DataTable _table = new();

    public DataRowCollection Rows => Table.Rows;

    public List<ExtensionImport> ExtensionsImport { get; } = new();
    public List<ExtensionExport> ExtensionsExport { get; } = new();

    public TableDataViewModel(params ColumnTableDataViewModel[] columns)
    {
        foreach (var column in columns)
        {
            Columns.Add(column);
            Table.Columns.Add(column.Tag);
        }
    }

    /// <summary>
    /// False for an empty or non-numeric cell.
    /// </summary>
    public bool GetValueCellDouble(ColumnTableDataViewModel column, int indexRow, out double value) =>
        Tools.ValueToDouble(Table.GetTextCell(column.Tag, indexRow), out value);

    [RelayCommand]
    private async Task Import()
    {
        var path = await FileTools.ShowOpenFileDialogWindow("", ExtensionsImport.Select(x => x.Extension).Distinct().ToArray());
        if (path != null) await ImportFile(path);
    }

    /// <summary>
    /// Runs the importer registered for the file's extension; the rows it returns take the place
    /// of the table's rows, and null changes nothing.
    /// </summary>
    public async Task ImportFile(string path)
    {
        var extensionImport = ExtensionsImport.FirstOrDefault(x => x.Extension == GetExtension(path));
        if (extensionImport == null) return;

        DataTable? table;
        using (var fileStream = FileTools.OpenFileStream(path, FileMode.Open))
        {
            if (fileStream == null) return;
            table = await extensionImport.Load(fileStream);
        }

        if (table != null) Table = table;
    }

    [RelayCommand]
    private async Task Export()
    {
        var path = await FileTools.ShowSaveDialogWindow("", ExtensionsExport.Select(x => x.Extension).Distinct().ToArray());
        if (path != null) ExportFile(path);
    }

    /// <summary>
    /// Runs the exporter registered for the file's extension; false when there is none or the
    /// file cannot be created.
    /// </summary>
    public bool ExportFile(string path)
    {
        var extensionExport = ExtensionsExport.FirstOrDefault(x => x.Extension == GetExtension(path));
        if (extensionExport == null) return false;

        using var fileStream = FileTools.OpenFileStream(path, FileMode.Create);
        return fileStream != null && extensionExport.Save(fileStream);
    }

    private static string GetExtension(string path) => Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
}
