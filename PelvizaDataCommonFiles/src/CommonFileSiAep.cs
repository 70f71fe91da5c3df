/*
 * Imports and exports the low-frequency grid in the "siaep" XML format through the LoadFile and
 * SaveFile overrides of BaseCommonFile. AddLoad or AddSave must run first: they supply the grid
 * holder that both overrides read and register the overrides at the front of the grid's import or
 * export list. Loading takes the first table of the file and maps the frequency, microphone,
 * signal-plus-noise and noise values to source columns through lists of accepted headers. Saving
 * writes the four canonical headers into a Data table.
 */
using System;
using Avalonia.Controls;
using System.IO;
using System.Data;
using SyvaRa;
using SyvaRa.Extensions;
using System.Linq;

namespace PelvizaData.CommonFiles;

public class CommonFileSiAep : BaseCommonFile
{
    /// <summary>
    /// Also serves as the Extension value set in the constructor.
    /// </summary>
    private const string DataSetName = "siaep";
    private const string DataTableName = "Data";
    private const string DataColumnNameFrequencyLf = "FrequencyLf";
    private const string DataColumnNameMicrophone = "Microphone";
    private const string DataColumnNameSignalNoise = "SignalNoise";
    private const string DataColumnNameNoise = "Noise";

    /// <summary>
    /// The first entry is the header SaveFile writes; the others are alternatives accepted on load,
    /// such as S0 or Lm for the microphone value.
    /// </summary>
    private static string[] ColumnNamesFrequencyLf = new string[] { DataColumnNameFrequencyLf, "F", "FHz" };
    private static string[] ColumnNamesMicrophone = new string[] { DataColumnNameMicrophone, "S0", "Lm" };
    private static string[] ColumnNamesSignalNoise = new string[] { DataColumnNameSignalNoise, "S1", "Uс+ш" };
    private static string[] ColumnNamesNoise = new string[] { DataColumnNameNoise, "S2", "Uш" };

    /// <summary>
    /// Not initialised here; set by AddLoad or AddSave, each of which overwrites it.
    /// </summary>
    TablePelvizaLfColumnsData TableData;
    
    public CommonFileSiAep() : base()
    {
        Extension = DataSetName;
    }

    /// <summary>
    /// Returns null when the grid is null, ReadXml throws or the file has no table.
    /// </summary>
    protected override DataTable? LoadFile(FileStream fileStream)
    {
        if (TableData.TableData == null) { return null; }

        DataSet dataSet = new DataSet();
        try
        {
            dataSet.ReadXml(fileStream);
        }
        catch
        {
            return null;
        }

        if (dataSet.Tables.Count < 1) { return null; }

        // The first table is used whatever its name.
        DataTable dataTableSource = dataSet.Tables[0];

        DataTable dataTableReturn = new DataTable();
        foreach (var col in TableData.TableData.Columns)
        {
            dataTableReturn.Columns.Add(col.Tag);
        }

        string columnNameFrequencyLf = DataColumnNameFrequencyLf;
        string columnNameMicrophone = DataColumnNameMicrophone;
        string columnNameSignalNoise = DataColumnNameSignalNoise;
        string columnNameNoise = DataColumnNameNoise;

        // A header that matches an alias replaces the default name, and with several matches the
        // last one in column order wins. Example: headers F, S0, S1 and S2 map to frequency,
        // microphone, signal-plus-noise and noise.
        foreach (DataColumn column in dataTableSource.Columns)
        {
            if (ColumnNamesFrequencyLf.Contains(column.ColumnName))
            {
                columnNameFrequencyLf = column.ColumnName;
            }
            if (ColumnNamesMicrophone.Contains(column.ColumnName))
            {
                columnNameMicrophone = column.ColumnName;
            }
            if (ColumnNamesSignalNoise.Contains(column.ColumnName))
            {
                columnNameSignalNoise = column.ColumnName;
            }
            if (ColumnNamesNoise.Contains(column.ColumnName))
            {
                columnNameNoise = column.ColumnName;
            }
        }

        // Each source row becomes one output row; cells that Tools.ValueToDouble cannot parse stay
        // empty.
        for (int i = 0; i < dataTableSource.Rows.Count; i++)
        {
            dataTableReturn.Rows.Add();

            if (TableData.ColumnFrequencyLf != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameFrequencyLf, i), out double frequencyLf))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnFrequencyLf.Tag, frequencyLf);
                }
            }
            if (TableData.ColumnMicrophone != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameMicrophone, i), out  double microphone))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnMicrophone.Tag, microphone);
                }
            }
            if (TableData.ColumnSignalNoise != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameSignalNoise, i), out double signalNoise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnSignalNoise.Tag, signalNoise);
                }
            }
            if (TableData.ColumnNoise != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameNoise, i), out double noise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnNoise.Tag, noise);
                }
            }
        }

        return dataTableReturn;
    }

    /// <summary>
    /// Returns false without a grid; otherwise it writes four columns to a DataSet named siaep, and
    /// exceptions from WriteXml are not caught.
    /// </summary>
    protected override bool SaveFile(FileStream fileStream)
    {
        if (TableData.TableData is null) { return false; }

        DataSet dataSet = new DataSet();
        dataSet.DataSetName = DataSetName;

        DataTable dataTableData = new DataTable() { TableName = DataTableName };
        dataTableData.Columns.Add(DataColumnNameFrequencyLf);
        dataTableData.Columns.Add(DataColumnNameMicrophone);
        dataTableData.Columns.Add(DataColumnNameSignalNoise);
        dataTableData.Columns.Add(DataColumnNameNoise);

        // One row per grid row; an unreadable cell leaves its column empty so positions still
        // match the grid.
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

        dataSet.Tables.Add(dataTableData);
        dataSet.WriteXml(fileStream);
        return true;
    }

    /// <summary>
    /// Inserted at index 0, ahead of import entries already registered for the grid.
    /// </summary>
    public void AddLoad(TablePelvizaLfColumnsData tableData)
    {
        TableData = tableData;
        if (TableData.TableData is null) { return; }
        TableData.TableData.ExtensionsImport.Insert(0, new ExtensionImport(Extension, LoadFile, TypeGroupImport.Pelviza_Lf));
    }

    /// <summary>
    /// Also inserted at index 0 of the export list, and it replaces the holder that LoadFile reads
    /// too.
    /// </summary>
    public void AddSave(TablePelvizaLfColumnsData tableData)
    {
        TableData = tableData;
        if (TableData.TableData is null) { return; }
        TableData.TableData.ExtensionsExport.Insert(0, new ExtensionExport(Extension, SaveFile));
    }
}
