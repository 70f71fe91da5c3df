/*
 * Imports and exports the high-frequency measurement grid in the "rfstek" XML format through the
 * LoadFile and SaveFile overrides of BaseCommonFile. AddLoad and AddSave store the grid with its
 * column descriptors and register those overrides with the grid's import and export lists. Loading
 * reads the first table of the file whatever its name and maps each logical value to a source
 * column using a list of accepted header names, so files with short or Cyrillic headers are read
 * as well. Saving always writes the canonical headers, which are the first entries of those lists,
 * so a file saved here loads through the default names.
 */
using System;
using Avalonia.Controls;
using System.IO;
using System.Data;
using SyvaRa;
using SyvaRa.Extensions;
using System.Linq;

namespace PelvizaData.CommonFiles;

public class CommonFileRfstek : BaseCommonFile
{
    /// <summary>
    /// Also serves as the Extension value set in the constructor.
    /// </summary>
    private const string DataSetName = "rfstek";
    private const string DataTableName = "Data";
    private const string DataColumnNameFrequencyHf = "FrequencyHf";
    private const string DataColumnNameFrequencyLf = "FrequencyLf";
    private const string DataColumnNameCarrierSignalNoise = "CarrierSignalNoise";
    private const string DataColumnNameCarrierNoise = "CarrierNoise";
    private const string DataColumnNameSignalNoise = "SignalNoise";
    private const string DataColumnNameNoise = "Noise";
    private const string DataColumnNameSnr = "Snr";
    private const string DataColumnNameGenerator = "Generator";

    /// <summary>
    /// Starts as an empty holder, so LoadFile and SaveFile see a null grid and return early until
    /// AddLoad or AddSave replaces it.
    /// </summary>
    TablePelvizaHfColumnsData TableData = new();

    /// <summary>
    /// Accepted header names for each value: the first entry is the name SaveFile writes, and the
    /// rest are alternative headers that LoadFile recognises.
    /// </summary>
    private static string[] ColumnNamesFrequencyHf = new string[] { DataColumnNameFrequencyHf, "f", "fMHz" };
    private static string[] ColumnNamesFrequencyLf = new string[] { DataColumnNameFrequencyLf, "F", "FHz" };
    private static string[] ColumnNamesCarrierSignalNoise = new string[] { DataColumnNameCarrierSignalNoise, "Pнес" };
    private static string[] ColumnNamesCarrierNoise = new string[] { DataColumnNameCarrierNoise, "Pнесш", "U нес ш" };
    private static string[] ColumnNamesSignalNoise = new string[] { DataColumnNameSignalNoise, "Pс+ш" };
    private static string[] ColumnNamesNoise = new string[] { DataColumnNameNoise, "Pш" };
    private static string[] ColumnNamesSnr = new string[] { DataColumnNameSnr, "Pс/Pш" };
    private static string[] ColumnNamesGenerator = new string[] { DataColumnNameGenerator, "Pген", "Pген." };

    public CommonFileRfstek() : base()
    {
        Extension = DataSetName;
    }

    /// <summary>
    /// Returns null if no grid is registered, the XML cannot be read or it holds no table.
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

        // Only the first table is read, and its name is not checked against the Data name used on
        // save.
        DataTable dataTableSource = dataSet.Tables[0];

        // The result has one column per grid column, named by that grid column's Tag.
        DataTable dataTableReturn = new DataTable();
        foreach (var column in TableData.TableData.Columns)
        {
            dataTableReturn.Columns.Add(column.Tag);
        }

        // These defaults are the canonical names, used when no header in the file matches an
        // alias.
        string columnNameHf = DataColumnNameFrequencyHf;
        string columnNameLf = DataColumnNameFrequencyLf;
        string columnNameCarrierSignalNoise = DataColumnNameCarrierSignalNoise;
        string columnNameCarrierNoise = DataColumnNameCarrierNoise;
        string columnNameSignalNoise = DataColumnNameSignalNoise;
        string columnNameNoise = DataColumnNameNoise;
        string columnNameSnr = DataColumnNameSnr;
        string columnNameGenerator = DataColumnNameGenerator;

        // Each source column is tested against every alias list, and a later match overwrites an
        // earlier one, so if a file has both "f" and "fMHz" the one further right wins. Example:
        // headers fMHz, F and Pс+ш set the high-frequency, low-frequency and signal-plus-noise
        // names, and the other values keep their defaults.
        foreach (DataColumn column in dataTableSource.Columns)
        {
            if (ColumnNamesFrequencyHf.Contains(column.ColumnName))
            {
                columnNameHf = column.ColumnName;
            }
            if(ColumnNamesFrequencyLf.Contains(column.ColumnName))
            {
                columnNameLf = column.ColumnName;
            }
            if (ColumnNamesCarrierSignalNoise.Contains(column.ColumnName))
            {
                columnNameCarrierSignalNoise = column.ColumnName;
            }
            if (ColumnNamesCarrierNoise.Contains(column.ColumnName))
            {
                columnNameCarrierNoise = column.ColumnName;
            }
            if (ColumnNamesSignalNoise.Contains(column.ColumnName))
            {
                columnNameSignalNoise = column.ColumnName;
            }
            if (ColumnNamesNoise.Contains(column.ColumnName))
            {
                columnNameNoise = column.ColumnName;
            }
            if (ColumnNamesGenerator.Contains(column.ColumnName))
            {
                columnNameGenerator = column.ColumnName;
            }
            if (ColumnNamesSnr.Contains(column.ColumnName))
            {
                columnNameSnr = column.ColumnName;
            }
        }

        // One output row per source row even when none of its cells parse; a cell that
        // Tools.ValueToDouble rejects stays empty.
        for (int i = 0; i < dataTableSource.Rows.Count; i++)
        {
            dataTableReturn.Rows.Add();

            if (TableData.ColumnFrequencyHf != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameHf, i), out double frequencyHf))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnFrequencyHf.Tag, frequencyHf);
                }
            }

            if (TableData.ColumnFrequencyLf != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameLf, i), out double frequencyLf))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnFrequencyLf.Tag, frequencyLf);
                }
            }

            // This descriptor, like the carrier, noise and generator ones, is reached through
            // .Column, while the two frequencies and Snr expose Tag directly.
            if (TableData.ColumnCarrierSignalNoise != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameCarrierSignalNoise, i), out double carrierSignalNoise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnCarrierSignalNoise.Column.Tag, carrierSignalNoise);
                }
            }

            if (TableData.ColumnCarrierNoise != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameCarrierNoise, i), out double carrierNoise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnCarrierNoise.Column.Tag, carrierNoise);
                }
            }

            if (TableData.ColumnSignalNoise != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameSignalNoise, i), out double signalNoise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnSignalNoise.Column.Tag, signalNoise);
                }
            }

            if (TableData.ColumnNoise != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameNoise, i), out double noise))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnNoise.Column.Tag, noise);
                }
            }

            if (TableData.ColumnGenerator != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameGenerator, i), out double generator))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnGenerator.Column.Tag, generator);
                }
            }

            if (TableData.ColumnSnr != null)
            {
                if (Tools.ValueToDouble(dataTableSource.GetTextCell(columnNameSnr, i), out double snr))
                {
                    dataTableReturn.SetTextCellLastRow(TableData.ColumnSnr.Tag, snr);
                }
            }
        }

        return dataTableReturn;
    }

    /// <summary>
    /// Returns false only when no grid is registered. Otherwise it writes one Data table with seven
    /// canonical columns into a DataSet named rfstek; exceptions from WriteXml propagate to the
    /// caller.
    /// </summary>
    protected override bool SaveFile(FileStream fileStream)
    {
        if (TableData.TableData is null) { return false; }

        DataSet dataSet = new DataSet();
        dataSet.DataSetName = DataSetName;

        DataTable dataTableData = new DataTable() { TableName = DataTableName };
        dataTableData.Columns.Add(DataColumnNameFrequencyHf);
        dataTableData.Columns.Add(DataColumnNameFrequencyLf);
        dataTableData.Columns.Add(DataColumnNameCarrierSignalNoise);
        dataTableData.Columns.Add(DataColumnNameCarrierNoise);
        dataTableData.Columns.Add(DataColumnNameSignalNoise);
        dataTableData.Columns.Add(DataColumnNameNoise);
        dataTableData.Columns.Add(DataColumnNameGenerator);

        // Every grid row gives one output row; unreadable cells stay empty so the row order
        // matches the grid.
        for (int i = 0; i < TableData.TableData.Rows.Count; i++)
        {
            dataTableData.Rows.Add();

            if (TableData.ColumnFrequencyHf != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnFrequencyHf, i, out double fHf))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameFrequencyHf, fHf);
                }
            }
            if (TableData.ColumnFrequencyLf != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnFrequencyLf, i, out double fLf))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameFrequencyLf, fLf);
                }
            }
            if (TableData.ColumnCarrierSignalNoise != null)
            {
                // The wrapped descriptors pass their .Column to GetValueCellDouble, the same as on
                // load.
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnCarrierSignalNoise.Column, i, out double carrierSignalNoise))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameCarrierSignalNoise, carrierSignalNoise);
                }
            }
            if (TableData.ColumnCarrierNoise != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnCarrierNoise.Column, i, out double carrierNoise))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameCarrierNoise, carrierNoise);
                }
            }
            if (TableData.ColumnSignalNoise != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnSignalNoise.Column, i, out double signalNoise))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameSignalNoise, signalNoise);
                }
            }
            if (TableData.ColumnNoise != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnNoise.Column, i, out double noise))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameNoise, noise);
                }
            }
            if (TableData.ColumnGenerator != null)
            {
                if (TableData.TableData.GetValueCellDouble(TableData.ColumnGenerator.Column, i, out double generator))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameGenerator, generator);
                }
            }
        }

        dataSet.Tables.Add(dataTableData);
        dataSet.WriteXml(fileStream);
        return true;
    }

    /// <summary>
    /// Inserted at index 0, so this reader comes ahead of import entries already in the list.
    /// </summary>
    public void AddLoad(TablePelvizaHfColumnsData tableData)
    {
        TableData = tableData;
        if (TableData.TableData is null) { return; }
        TableData.TableData.ExtensionsImport.Insert(0, new ExtensionImport(Extension, LoadFile, TypeGroupImport.Pelviza_Hf));
    }

    /// <summary>
    /// Appended to the end of the export list, unlike the import entry, which goes first.
    /// </summary>
    public void AddSave(TablePelvizaHfColumnsData tableData)
    {
        TableData = tableData;
        if (TableData.TableData is null) { return; }
        TableData.TableData.ExtensionsExport.Add(new ExtensionExport(Extension, SaveFile));
    }
}
