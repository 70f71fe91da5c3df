/*
 * Saves and loads the low-frequency measurement grid as an XML DataSet in the "opdblf" format.
 * AddLoad and AddSave hand over the grid and its column descriptors, and register LoadFile and
 * SaveFile as the first entries in that grid's import and export lists. SaveFile writes three
 * tables: an Info table holding the measurement method, a Data table with four numeric columns,
 * and an optional tools table obtained from the GetToolsMeasure callback. LoadFile checks that
 * both required tables exist and asks the user before accepting a file written for a different
 * method. It then rebuilds the rows under the grid's column tags and can pass the stored tools
 * table to SetToolsMeasure. AfterSave and AfterLoad fire once a save or load has gone through.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using System.IO;
using System.Data;
using SyvaRa;
using SyvaRa.Extensions;
using SyvaRa.MessageBox;
using static PelvizaData.CommonFiles.CommonFileOpdbLf;

namespace PelvizaData.CommonFiles;

/// <summary>
/// Bundles a grid with its optional column descriptors; a null descriptor makes the save and load
/// loops skip that value in every row.
/// </summary>
public class TablePelvizaLfColumnsData
{
    public TableDataViewModel TableData;
    public ColumnTableDataViewModel? ColumnFrequencyLf;
    public ColumnTableDataViewModel? ColumnMicrophone;
    public ColumnTableDataViewModel? ColumnSignalNoise;
    public ColumnTableDataViewModel? ColumnNoise;
}

public class CommonFileOpdbLf
{
    #region === === === === === Поля и свойства === === === === ===

    public const string Extension = "opdblf";
    public enum Methods { AEP, LF_PEMIN, AVAK }
    /// <summary>
    /// Fixed at construction; written into the Info table on save and compared with the file's
    /// method on load.
    /// </summary>
    public readonly Methods TypeMethod;

    public const string DataSetName = "DataLf";
    
    /// <summary>
    /// Info holds one row whose Method cell records the method the file was written for.
    /// </summary>
    const string InfoTableName = "Info";
    const string InfoColumnNameMethod = "Method";

    const string DataTableName = "Data";
    const string DataColumnNameFrequencyLf = "FrequencyLf";
    const string DataColumnNameMicrophone = "Microphone";
    const string DataColumnNameSignalNoise = "SignalNoise";
    const string DataColumnNameNoise = "Noise";

    /// <summary>
    /// Optional table; its column names are the three public constants below, passed to both
    /// callbacks through ColumnsNameToolsMeasure.
    /// </summary>
    const string ToolsMeasureTableName = "ReceivingToolsMesure";
    public const string ToolsMeasureColumnNameSerialNumber = "SerialNumber";
    public const string ToolsMeasureColumnNameStartFrequency = "StartFrequency";
    public const string ToolsMeasureColumnNameStopFrequency = "StopFrequency";

    /// <summary>
    /// Starts as an empty holder with a null grid, so SaveFile returns false and LoadFile returns
    /// null until AddLoad or AddSave supplies one. Both registration methods overwrite this same
    /// field, so the last call decides which grid both directions use.
    /// </summary>
    TablePelvizaLfColumnsData TableData;

    /// <summary>
    /// Gives the display name used in the import prompt; a value outside the three cases yields an
    /// empty string.
    /// </summary>
    static string GetNameMethod(Methods method)
    {
        switch (method)
        {
            case Methods.AEP: return "АЭП";
            case Methods.LF_PEMIN: return "НЧ-ПЭМИН";
            case Methods.AVAK: return "АВАК";
        }

        return "";
    }
    /// <summary>
    /// Asks whether to import a file written for another method, naming the file's method in the
    /// text; true means the import goes on.
    /// </summary>
    public static async Task<bool> ShowQuestionImportOpdbLfAsync(Methods methodinFile, Methods needMethod)
    {
        return await BaseMessages.ShowQuestionAsync($"Данный файл содержит данные для \"{GetNameMethod(methodinFile)}\".\nХотите продолжить импорт?");
    }
    /// <summary>
    /// Info box telling the user that the imported values were converted to other units.
    /// </summary>
    public static async Task ShowMessageConvertedDataOpdbLfAsync()
    {
        await MessageBoxWindow.ShowInfo($"Данный файл содержит данные в других единицах измерения. При импорте они были конвертированы");
    }

    /// <summary>
    /// The default returns null, so no tools table is written unless the owner replaces this
    /// delegate.
    /// </summary>
    public Func<ColumnsToolsMeasure, DataTable?> GetToolsMeasure = delegate(ColumnsToolsMeasure ColumnsNameToolsMeasure)
    {
        return null;
    };
    /// <summary>
    /// No-op defaults let SaveFile and LoadFile invoke these callbacks without a null check.
    /// </summary>
    public Action AfterSave = delegate () { };
    public Action AfterLoad = delegate () { };

    public struct ColumnsToolsMeasure
    {
        public string ColumnNameSerialNumber;
        public string ColumnNameStartFrequency;
        public string ColumnNameStopFrequency;
    }
    /// <summary>
    /// Optional; when null, a tools table found in a loaded file is ignored without asking the
    /// user.
    /// </summary>
    public Func<ColumnsToolsMeasure, DataTable, Task>? SetToolsMeasure;
    ColumnsToolsMeasure ColumnsNameToolsMeasure;

    #endregion === === === === === Поля и свойства === === === === ===

    /// <summary>
    /// Fills in the column names handed to both tools callbacks, so the table produced on save and
    /// the one read on load use the same headers.
    /// </summary>
    public CommonFileOpdbLf(Methods typeData)
    {
        TypeMethod = typeData;
        ColumnsNameToolsMeasure = new();
        ColumnsNameToolsMeasure.ColumnNameStartFrequency = ToolsMeasureColumnNameStartFrequency;
        ColumnsNameToolsMeasure.ColumnNameStopFrequency = ToolsMeasureColumnNameStopFrequency;
        ColumnsNameToolsMeasure.ColumnNameSerialNumber = ToolsMeasureColumnNameSerialNumber;
        TableData = new TablePelvizaLfColumnsData();
    }

    #region === === === === === Save and Load === === === === ===
    /// <summary>
    /// Returns false only when no grid is registered; exceptions from WriteXml are not caught here
    /// and reach the caller.
    /// </summary>
    public bool SaveFile(FileStream fileStream)
    {
        if (TableData.TableData is null) { return false; }

        DataSet dataSet = new DataSet();
        dataSet.DataSetName = DataSetName;

        DataTable dataTableInfo = new DataTable() { TableName = InfoTableName };
        dataTableInfo.Columns.Add(InfoColumnNameMethod);
        // A row must exist first because SetTextCellLastRow writes into the last row.
        dataTableInfo.Rows.Add();
        // LoadFile reads this cell back with Enum.TryParse, so the stored text must parse as a
        // Methods value.
        dataTableInfo.SetTextCellLastRow(InfoColumnNameMethod, TypeMethod);


        DataTable dataTableData = new DataTable() { TableName = DataTableName };
        dataTableData.Columns.Add(DataColumnNameFrequencyLf);
        dataTableData.Columns.Add(DataColumnNameMicrophone);
        dataTableData.Columns.Add(DataColumnNameSignalNoise);
        dataTableData.Columns.Add(DataColumnNameNoise);

        // Every grid row yields one output row; a cell that GetValueCellDouble cannot read stays
        // empty rather than dropping the row, so row positions match the grid.
        for (int i = 0; i < TableData.TableData.Rows.Count; i++)
        {
            dataTableData.Rows.Add();

            if (TableData.ColumnFrequencyLf != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnFrequencyLf, i, out double fLf))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameFrequencyLf, fLf);
                }
            }
            if (TableData.ColumnMicrophone != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnMicrophone, i, out double microphone))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameMicrophone, microphone);
                }
            }
            if (TableData.ColumnSignalNoise != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnSignalNoise, i, out double signalNoise))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameSignalNoise, signalNoise);
                }
            }
            if (TableData.ColumnNoise != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnNoise, i, out double noise))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameNoise, noise);
                }
            }
        }


        dataSet.Tables.Add(dataTableInfo);
        dataSet.Tables.Add(dataTableData);

        var dataTableToolsMeasure = GetToolsMeasure(ColumnsNameToolsMeasure);
        if (dataTableToolsMeasure != null)
        {
            // Renamed so LoadFile can find the table by ToolsMeasureTableName, whatever name the
            // callback gave it.
            dataTableToolsMeasure.TableName = ToolsMeasureTableName;
            dataSet.Tables.Add(dataTableToolsMeasure);
        }

        dataSet.WriteXml(fileStream);
        // Runs only after the XML is written, so a failed write does not count as saved.
        AfterSave.Invoke();
        return true;
    }

    /// <summary>
    /// Returns null on any rejection: no grid, unreadable XML, a missing Info or Data table, an
    /// unparsable method, or the user declining the method prompt.
    /// </summary>
    async Task<DataTable?> LoadFile(FileStream fileStream)
    {
        if(TableData.TableData is null) { return null; }

        DataSet dataSet = new DataSet();
        try
        {
            // Any exception from ReadXml, such as malformed XML, counts as an unreadable file.
            dataSet.ReadXml(fileStream);
        }
        catch
        {
            return null;
        }
        
        if (dataSet.Tables.Count < 1) { return null; }

        if (!dataSet.Tables.Contains(InfoTableName)) { return null; }
        if (!dataSet.Tables.Contains(DataTableName)) { return null; }

        DataTable? dataTableInfo = dataSet.Tables[InfoTableName];
        DataTable? dataTableData = dataSet.Tables[DataTableName];

        if(dataTableInfo is null) { return null; }
        if (dataTableData is null) { return null; }

        // Reads row 0 of Info. Enum.TryParse also accepts a numeric string, so "1" gives LF_PEMIN.
        // A matching method proceeds silently, while a different one asks the user first.
        if (Enum.TryParse(typeof(Methods), dataTableInfo.GetTextCell(InfoColumnNameMethod, 0), out object? methodinFile) && methodinFile is Methods typeMethod)
        {
            if (typeMethod != TypeMethod)
            {
                if (!await ShowQuestionImportOpdbLfAsync(typeMethod, TypeMethod)) { return null; }
            }
        }
        else
        {
            return null;
        }


        // Columns take the grid columns' Tag values so the result lines up with the grid; the four
        // known values are then written under their descriptors' Tags.
        DataTable dataTableReturn = new DataTable();
        foreach (var col in TableData.TableData.Columns)
        {
            dataTableReturn.Columns.Add(col.Tag);
        }

        // Rows follow the file's Data table; a cell that Tools.ValueToDouble rejects stays empty.
        for (int i = 0; i < dataTableData.Rows.Count; i++)
        {
            dataTableReturn.Rows.Add();

            if (TableData.ColumnFrequencyLf != null)
            {
                if (Tools.ValueToDouble(dataTableData.GetTextCell(DataColumnNameFrequencyLf, i), out double frequencyLf))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnFrequencyLf.Tag, frequencyLf);
                }
            }
            if (TableData.ColumnMicrophone != null)
            {
                if (Tools.ValueToDouble(dataTableData.GetTextCell(DataColumnNameMicrophone, i), out double microphone))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnMicrophone.Tag, microphone);
                }
            }
            if (TableData.ColumnSignalNoise != null)
            {
                if (Tools.ValueToDouble(dataTableData.GetTextCell(DataColumnNameSignalNoise, i), out double signalNoise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnSignalNoise.Tag, signalNoise);
                }
            }
            if (TableData.ColumnNoise != null)
            {
                if (Tools.ValueToDouble(dataTableData.GetTextCell(DataColumnNameNoise, i), out double noise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnNoise.Tag, noise);
                }
            }
        }

        // Tools settings are applied only if the file has the table, a handler is set and the user
        // agrees; declining still returns the loaded data.
        if (dataSet.Tables[ToolsMeasureTableName] is DataTable dataTableToolsMeasure && SetToolsMeasure != null)
        {
            if (await BaseMessages.ShowQuestionImportSettingsToolsMeasureAsync())
            {
                await SetToolsMeasure(ColumnsNameToolsMeasure, dataTableToolsMeasure);
            }
        }

        AfterLoad.Invoke();
        return dataTableReturn;
    }

    #endregion === === === === === Save and Load === === === === ===

    #region === === === === === Регистрация === === === === ===
    /// <summary>
    /// Inserted at index 0 so this format is listed ahead of import entries already registered.
    /// With a null grid nothing is registered, but the holder is still kept.
    /// </summary>
    public void AddLoad(TablePelvizaLfColumnsData tableData)
    {
        TableData = tableData;
        if (TableData.TableData is null) { return; }
        TableData.TableData.ExtensionsImport.Insert(0, new ExtensionImport(Extension, LoadFile, TypeGroupImport.Pelviza_Lf));
    }

    /// <summary>
    /// Also inserted at index 0 of the export list, and it replaces the holder that LoadFile uses
    /// too.
    /// </summary>
    public void AddSave(TablePelvizaLfColumnsData tableData)
    {
        TableData = tableData;
        if (TableData.TableData is null) { return; }
        TableData.TableData.ExtensionsExport.Insert(0, new ExtensionExport(Extension, SaveFile));
    }
    #endregion === === === === === Регистрация === === === === ===
}
