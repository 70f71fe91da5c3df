/*
 * Converts an HF measurement table to and from an XML DataSet file and registers both directions
 * on the table's import and export lists. AddLoad or AddSave must run first, because they store
 * the column mapping that SaveFile and LoadFile read. Saving writes an Info table with the method,
 * a UnitsMeasure table with each level column's unit, a Data table with one row per source row,
 * and optional tool tables from the Get callbacks. Loading checks the method, can keep only rows
 * flagged dangerous, converts levels into the columns' units, hands tool tables to the Set
 * callbacks and returns a table keyed by column Tag.
 */
using Avalonia.Controls;
using SyvaRa;
using SyvaRa.Extensions;
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;

namespace PelvizaData.CommonFiles
{
    /// <summary>
    /// Pairs a table column with the unit its level values are in. The unit is written to the
    /// UnitsMeasure table on save and is the target of conversion on load, and the constructor
    /// defaults it to None.
    /// </summary>
    public class ColumnOpdbHf
    {
        /// <summary>
        /// Колонка
        /// </summary>
        public ColumnTableDataViewModel Column;
        /// <summary>
        /// Тип единиц измерения
        /// </summary>
        public SyvaRa.UnitMeasure.Types TypeUnitMeasure;

        public ColumnOpdbHf(ColumnTableDataViewModel column, SyvaRa.UnitMeasure.Types typeUnitMeasure = SyvaRa.UnitMeasure.Types.None)
        {
            Column = column;
            TypeUnitMeasure = typeUnitMeasure;
        }
    }

    /// <summary>
    /// Maps table columns to file fields; any column left null is skipped on both save and load, so
    /// that file field stays empty or that table cell is not filled.
    /// </summary>
    public class TablePelvizaHfColumnsData
    {
        public TableDataViewModel TableData;
        public ColumnTableDataViewModel? ColumnFrequencyHf;
        public ColumnTableDataViewModel? ColumnFrequencyLf;
        public ColumnOpdbHf? ColumnCarrierSignalNoise;
        public ColumnOpdbHf? ColumnCarrierNoise;
        public ColumnOpdbHf? ColumnSignalNoise;
        public ColumnOpdbHf? ColumnNoise;
        public ColumnTableDataViewModel? ColumnSnr;
        public ColumnOpdbHf? ColumnGenerator;
    }

    /// <summary>
    /// Работа с данными из бланка "opdbhf", экранных форм панели "ВЧО", "ВЧН", "ВЧП" и таблицы излучаемых эксплуатируемых СТС
    /// Импорт или экспорт данных из файла
    /// </summary>
    public class CommonFileOpdbHf
    {
        /// <summary>
        /// Used as the key of both the import and the export registration added by AddLoad and
        /// AddSave.
        /// </summary>
        public const string Extension = "opdbhf";

        #region Названия колонок таблицы бланка файла opdbhf
        /// <summary>
        /// Stored in the Info table on save and compared with the file's method on load.
        /// </summary>
        public readonly Methods TypeMethod;//Тип метода
        public const string DataSetName = "DataHf";
        private const string InfoTableName = "Info";//Название таблицы с информацией о методе
        private const string InfoColumnNameMethod = "Method";//Название колонки с методом
        private const string UnitsMeasureTableName = "UnitsMeasure";//Название таблицы с данными о единицах измерения уровней ВЧ сигналов
        private const string DataTableName = "Data";//Название таблицы с данными
        //Данные
        private const string DataColumnNameFrequencyHf = "FrequencyHf";
        private const string DataColumnNameFrequencyLf = "FrequencyLf";
        private const string DataColumnNameCarrierSignalNoise = "CarrierSignalNoise";
        private const string DataColumnNameCarrierNoise = "CarrierNoise";
        private const string DataColumnNameSignalNoise = "SignalNoise";
        private const string DataColumnNameNoise = "Noise";
        private const string DataColumnNameSnr = "Generator";
        private const string DataColumnNameGenerator = "Generator";
        private const string DataColumnNameIsDanger = "IsDanger";
        private const string ReceivingToolsMeasureTableName = "ReceivingToolsMesure";//Название таблицы с данными об приемных СИ
        private const string TransmittingToolsMeasureTableName = "TransmittingToolsMesure";//Название таблицы с данными о источниках ВЧ помех
        public const string ToolsMeasureColumnNameSerialNumber = "SerialNumber";//Серийный номер СИ
        public const string ToolsMeasureColumnNameStartFrequency = "StartFrequency";//Наименование техники (Название частотной полосы)
        public const string ToolsMeasureColumnNameStopFrequency = "StopFrequency";//Наименование техники (Название частотной полосы)
        #endregion

        public enum Methods { VCHO, VCHN, VCHP, AEMP, PEMIN }

        /// <summary>
        /// Called with each row's HF frequency on save to fill IsDanger; the default returns true
        /// for every frequency, so every row with a parsable HF frequency passes the load filter.
        /// </summary>
        public Func<double, bool> GetIsDanger = (frequency) => true;//Получение true, если уровни ВЧ помех опасны
        /// <summary>
        /// Both Get callbacks are asked for a table on save; a null result leaves that table out of
        /// the file.
        /// </summary>
        public Func<ColumnsToolsMeasure, DataTable?> GetTransmittingToolsMeasure = (ColumnsNameToolsMeasure) => null;//Получение данных об источниках ВЧ помех
        public Func<ColumnsToolsMeasure, DataTable?> GetReceivingToolsMeasure = (ColumnsNameToolsMeasure) => null;//Получение данных об приемных СИ

        /// <summary>
        /// When a setter is null, the matching tool table in a loaded file is ignored and does not
        /// by itself trigger the import question.
        /// </summary>
        public Func<ColumnsToolsMeasure, DataTable,Task>? SetTransmittingToolsMeasure;//Задание данных об источниках ВЧ помех при импорте
        public Func<ColumnsToolsMeasure, DataTable, Task>? SetReceivingToolsMeasure;//Задание данных об приемных СИ при импорте

        /// <summary>
        /// Passed to every Get and Set callback so exported and imported tool tables use the same
        /// column names.
        /// </summary>
        private ColumnsToolsMeasure ColumnsNameToolsMeasure;

        public Action AfterSave = () => { };//Действие после сохранения
        public Action AfterLoad = () => { };//Действие после загрузки

        #region Проверка частот на опасность + Представление названий методов
        /// <summary>
        /// When false, LoadFile keeps every Data row regardless of IsDanger.
        /// </summary>
        private bool IsCheckDanger = true;//Проверять ли опасность уровней (false - общая таблица "излучаемых эксплуатируемых СТС")

        /// <summary>
        /// Any value outside the five cases maps to an empty name.
        /// </summary>
        private static string GetNameMethod(Methods method) => method switch
        {
            Methods.VCHO => "ВЧО",
            Methods.VCHN => "ВЧН",
            Methods.VCHP => "ВЧП",
            Methods.AEMP => "АЭМП",
            Methods.PEMIN => "ПЭМИН",
            _ => ""
        };

        /// <summary>
        /// LoadFile returns null when this resolves to false.
        /// </summary>
        public static async Task<bool> ShowQuestionImportOpdbHfAsync(Methods methodinFile, Methods needMethod) => await BaseMessages.ShowQuestionAsync($"Данный файл содержит данные для \"{GetNameMethod(methodinFile)}\".\nХотите продолжить импорт?");
        #endregion

        public static async Task ShowMessageConvertedDataOpdbHfAsync() => await SyvaRa.MessageBox.MessageBoxWindow.ShowInfo($"Данный файл содержит данные в других единицах измерения. При импорте они были конвертированы");

        /// <summary>
        /// TableData starts as a mapping with no table, so SaveFile returns false and LoadFile
        /// returns null until AddSave or AddLoad supplies one.
        /// </summary>
        public CommonFileOpdbHf(Methods typeData, bool isCheckDanger = true)
        {
            TypeMethod = typeData;
            IsCheckDanger = isCheckDanger;
            ColumnsNameToolsMeasure = new ColumnsToolsMeasure
            {
                ColumnNameStartFrequency = ToolsMeasureColumnNameStartFrequency,
                ColumnNameStopFrequency = ToolsMeasureColumnNameStopFrequency,
                ColumnNameSerialNumber = ToolsMeasureColumnNameSerialNumber
            };
            TableData = new TablePelvizaHfColumnsData();
        }

        /// <summary>
        /// Returns false without writing when no table is attached, otherwise writes the XML and
        /// returns true. A cell that does not parse as a double leaves that field empty, and
        /// IsDanger is written only for rows with a parsable HF frequency, so on load such rows
        /// fail the danger filter when it is on.
        /// </summary>
        public bool SaveFile(FileStream fileStream)
        {
            if (TableData.TableData == null) return false;

            DataSet dataSet = new();
            dataSet.DataSetName = DataSetName;

            DataTable infoDataTable = new() { TableName = InfoTableName };
            infoDataTable.Columns.Add(InfoColumnNameMethod);
            // Info holds a single row; LoadFile reads the method from row 0.
            infoDataTable.Rows.Add();
            infoDataTable.SetTextCellLastRow(InfoColumnNameMethod, TypeMethod);

            DataTable unitsMeasureDataTable = new() { TableName = UnitsMeasureTableName };
            unitsMeasureDataTable.Columns.Add(DataColumnNameCarrierSignalNoise);
            unitsMeasureDataTable.Columns.Add(DataColumnNameCarrierNoise);
            unitsMeasureDataTable.Columns.Add(DataColumnNameSignalNoise);
            unitsMeasureDataTable.Columns.Add(DataColumnNameNoise);
            unitsMeasureDataTable.Columns.Add(DataColumnNameGenerator);
            // A null level column stores an empty unit text, which GetUnitMeasure reads back as no
            // unit, so those values load unconverted.
            unitsMeasureDataTable.Rows.Add();
            unitsMeasureDataTable.SetTextCellLastRow(DataColumnNameCarrierSignalNoise, TableData.ColumnCarrierSignalNoise?.TypeUnitMeasure.ToString() ?? "");
            unitsMeasureDataTable.SetTextCellLastRow(DataColumnNameCarrierNoise, TableData.ColumnCarrierNoise?.TypeUnitMeasure.ToString() ?? "");
            unitsMeasureDataTable.SetTextCellLastRow(DataColumnNameSignalNoise, TableData.ColumnSignalNoise?.TypeUnitMeasure.ToString() ?? "");
            unitsMeasureDataTable.SetTextCellLastRow(DataColumnNameNoise, TableData.ColumnNoise?.TypeUnitMeasure.ToString() ?? "");
            unitsMeasureDataTable.SetTextCellLastRow(DataColumnNameGenerator, TableData.ColumnGenerator?.TypeUnitMeasure.ToString() ?? "");

            DataTable dataTableData = new() { TableName = DataTableName };
            dataTableData.Columns.Add(DataColumnNameFrequencyHf);
            dataTableData.Columns.Add(DataColumnNameFrequencyLf);
            dataTableData.Columns.Add(DataColumnNameCarrierSignalNoise);
            dataTableData.Columns.Add(DataColumnNameCarrierNoise);
            dataTableData.Columns.Add(DataColumnNameSignalNoise);
            dataTableData.Columns.Add(DataColumnNameNoise);
            dataTableData.Columns.Add(DataColumnNameGenerator);
            dataTableData.Columns.Add(DataColumnNameIsDanger);

            // Every source row yields one Data row, even when all its cells are empty, so row
            // positions match the source table.
            for (int row = 0; row < TableData.TableData.Rows.Count; row++)
            {
                dataTableData.Rows.Add();
                if (TableData.ColumnFrequencyHf != null && TableData.TableData.GetValueCellDouble(TableData.ColumnFrequencyHf, row, out double frequencyHf))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameFrequencyHf, frequencyHf);
                    dataTableData.SetTextCellLastRow(DataColumnNameIsDanger, GetIsDanger(frequencyHf));
                }
                if (TableData.ColumnFrequencyLf != null && TableData.TableData.GetValueCellDouble(TableData.ColumnFrequencyLf, row, out double frequencyLf))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameFrequencyLf, frequencyLf);
                }
                if (TableData.ColumnCarrierSignalNoise != null && TableData.TableData.GetValueCellDouble(TableData.ColumnCarrierSignalNoise.Column, row, out double pssh))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameCarrierSignalNoise, pssh);
                }
                if (TableData.ColumnCarrierNoise != null && TableData.TableData.GetValueCellDouble(TableData.ColumnCarrierNoise.Column, row, out double pn))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameCarrierNoise, pn);
                }
                if (TableData.ColumnSignalNoise != null && TableData.TableData.GetValueCellDouble(TableData.ColumnSignalNoise.Column, row, out double psh))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameSignalNoise, psh);
                }
                if (TableData.ColumnNoise != null && TableData.TableData.GetValueCellDouble(TableData.ColumnNoise.Column, row, out double p))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameNoise, p);
                }
                if (TableData.ColumnSnr != null && TableData.TableData.GetValueCellDouble(TableData.ColumnSnr, row, out double snr))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameGenerator, snr);
                }
                if (TableData.ColumnGenerator != null && TableData.TableData.GetValueCellDouble(TableData.ColumnGenerator.Column, row, out double generator))
                {
                    dataTableData.SetTextCellLastRow(DataColumnNameGenerator, generator);
                }
            }

            dataSet.Tables.Add(infoDataTable);
            dataSet.Tables.Add(unitsMeasureDataTable);
            dataSet.Tables.Add(dataTableData);
            // The callback's table is renamed before being added, so its TableName changes for the
            // caller as well.
            DataTable? dataTableReceivingToolsMeasure = GetReceivingToolsMeasure(ColumnsNameToolsMeasure);
            if (dataTableReceivingToolsMeasure != null)
            {
                dataTableReceivingToolsMeasure.TableName = ReceivingToolsMeasureTableName;
                dataSet.Tables.Add(dataTableReceivingToolsMeasure);
            }
            DataTable? dataTableTransmittingToolsMeasure = GetTransmittingToolsMeasure(ColumnsNameToolsMeasure);
            if (dataTableTransmittingToolsMeasure != null)
            {
                dataTableTransmittingToolsMeasure.TableName = TransmittingToolsMeasureTableName;
                dataSet.Tables.Add(dataTableTransmittingToolsMeasure);
            }

            dataSet.WriteXml(fileStream);//Записываем в файл
            // Runs only after the XML is written, so a failed write does not count as saved.
            AfterSave();
            return true;
        }

        //Данные из панелей ВЧО, ВЧН, ВЧП, АЭМП
        private async Task<DataTable?> LoadFile(FileStream fileStream)//Выбранный файл
        {
            // Without an attached table there are no Tags to fill, so the file is not read.
            if (TableData.TableData == null) return null;

            DataSet dataSet = new();
            try
            {
                // Any read failure, such as malformed XML, ends the import with null instead of an
                // exception.
                dataSet.ReadXml(fileStream);//Загружаем в таблицу
            }
            catch
            {
                return null;
            }

            if (dataSet.Tables.Count < 1) return null;
            // Info and Data are required; UnitsMeasure and the tool tables are optional.
            if (!dataSet.Tables.Contains(InfoTableName)) return null;
            if (!dataSet.Tables.Contains(DataTableName)) return null;

            DataTable? dataTableInfo = dataSet.Tables[InfoTableName];
            DataTable? dataTableData = dataSet.Tables[DataTableName];
            DataTable? dataTableUnitsMeasure = dataSet.Tables[UnitsMeasureTableName];

            if (dataTableInfo == null) return null;
            if (dataTableData == null) return null;

            // A missing or unparsable method rejects the file. A different valid method asks the
            // user; for example, a VCHN file opened by a VCHO instance is imported only if the
            // user agrees.
            if (Enum.TryParse(typeof(Methods), dataTableInfo.GetTextCell(InfoColumnNameMethod, 0), out var objectTypeData) && objectTypeData is Methods type)
            {
                if (type != TypeMethod && !await ShowQuestionImportOpdbHfAsync(type, TypeMethod)) return null;
            }
            else
            {
                return null;
            }

            // Units are read once from row 0; null means the file gives no usable unit and the
            // values load as stored.
            var unitMeasureCarrierSignalNoise = GetUnitMeasure(dataTableUnitsMeasure, DataColumnNameCarrierSignalNoise);
            var unitMeasureCarrierNoise = GetUnitMeasure(dataTableUnitsMeasure, DataColumnNameCarrierNoise);
            var unitMeasureSignalNoise = GetUnitMeasure(dataTableUnitsMeasure, DataColumnNameSignalNoise);
            var unitMeasureNoise = GetUnitMeasure(dataTableUnitsMeasure, DataColumnNameNoise);
            var unitMeasureGenerator = GetUnitMeasure(dataTableUnitsMeasure, DataColumnNameGenerator);

            DataTable dataTableReturn = new();
            // The result gets one column per table column, named by its Tag, so the Tag-based
            // writes below land in place; cells of unmapped columns stay empty.
            foreach (var column in TableData.TableData.Columns)
            {
                if (column != null) dataTableReturn.Columns.Add(column.Tag);
            }

            // Set by any converted cell across all rows, so the notice below is shown once rather
            // than per value.
            bool isConverted = false;
            for (int row = 0; row < dataTableData.Rows.Count; row++)
            {
                // With the check on, a row is kept only if IsDanger parses as true; a row with
                // "False" or with an empty or missing flag is dropped, so the result can have
                // fewer rows than the file.
                if (!IsCheckDanger || (bool.TryParse(dataTableData.GetTextCell(DataColumnNameIsDanger, row), out bool isDanger) && isDanger))
                {
                    dataTableReturn.Rows.Add();
                    if (TableData.ColumnFrequencyHf != null && Tools.ValueToDouble(dataTableData.GetTextCell(DataColumnNameFrequencyHf, row), out double frequencyHf))
                    {
                        dataTableReturn.SetTextCellLastRow(TableData.ColumnFrequencyHf.Tag, frequencyHf);
                    }
                    if (TableData.ColumnFrequencyLf != null && Tools.ValueToDouble(dataTableData.GetTextCell(DataColumnNameFrequencyLf, row), out double frequencyLf))
                    {
                        dataTableReturn.SetTextCellLastRow(TableData.ColumnFrequencyLf.Tag, frequencyLf);
                    }
                    LoadDataWithConvertUnitMeasure(dataTableData, dataTableReturn, DataColumnNameCarrierSignalNoise, row, TableData.ColumnCarrierSignalNoise, unitMeasureCarrierSignalNoise, ref isConverted);
                    LoadDataWithConvertUnitMeasure(dataTableData, dataTableReturn, DataColumnNameCarrierNoise, row, TableData.ColumnCarrierNoise, unitMeasureCarrierNoise, ref isConverted);
                    LoadDataWithConvertUnitMeasure(dataTableData, dataTableReturn, DataColumnNameSignalNoise, row, TableData.ColumnSignalNoise, unitMeasureSignalNoise, ref isConverted);
                    LoadDataWithConvertUnitMeasure(dataTableData, dataTableReturn, DataColumnNameNoise, row, TableData.ColumnNoise, unitMeasureNoise, ref isConverted);
                    LoadDataWithConvertUnitMeasure(dataTableData, dataTableReturn, DataColumnNameGenerator, row, TableData.ColumnGenerator, unitMeasureGenerator, ref isConverted);
                    if (TableData.ColumnSnr != null && Tools.ValueToDouble(dataTableData.GetTextCell(DataColumnNameGenerator, row), out double snr))
                    {
                        dataTableReturn.SetTextCellLastRow(TableData.ColumnSnr.Tag, snr);
                    }
                }
            }

            // The user is asked once, and only when at least one tool table has a matching setter;
            // after agreeing, each present pair is applied, receiving tools first.
            if ((dataSet.Tables[ReceivingToolsMeasureTableName] != null && SetReceivingToolsMeasure != null ||
                dataSet.Tables[TransmittingToolsMeasureTableName] != null && SetTransmittingToolsMeasure != null) &&
                await BaseMessages.ShowQuestionImportSettingsToolsMeasureAsync())
            {
                var dataTableReceivingToolsMeasure = dataSet.Tables[ReceivingToolsMeasureTableName];
                if (dataTableReceivingToolsMeasure != null && SetReceivingToolsMeasure != null)
                    await SetReceivingToolsMeasure(ColumnsNameToolsMeasure, dataTableReceivingToolsMeasure);
                var dataTableTransmittingToolsMeasure = dataSet.Tables[TransmittingToolsMeasureTableName];
                if (dataTableTransmittingToolsMeasure != null && SetTransmittingToolsMeasure != null)
                    await SetTransmittingToolsMeasure(ColumnsNameToolsMeasure, dataTableTransmittingToolsMeasure);
            }

            // Shown after the tool prompts and before AfterLoad; AfterLoad runs only on a
            // successful import, since every null return comes earlier.
            if (isConverted) await ShowMessageConvertedDataOpdbHfAsync();

            AfterLoad();
            return dataTableReturn;
        }

        /// <summary>
        /// Writes one level cell into the last result row, so the caller must add the row first. A
        /// non-numeric cell is skipped; when the file's unit is known and differs from the
        /// column's, the value is converted from the file unit to the column unit and isConverted
        /// is set, while a null file unit leaves the value as stored.
        /// </summary>
        private void LoadDataWithConvertUnitMeasure(DataTable dataTableData, DataTable dataTableReturn, string columnData, int indexRow, ColumnOpdbHf? column, SyvaRa.UnitMeasure.Types? unitMeasure, ref bool isConverted)
        {
            if (column != null)
            {
                if (Tools.ValueToDouble(dataTableData.GetTextCell(columnData, indexRow), out double value))
                {
                    if (unitMeasure != null && unitMeasure != column.TypeUnitMeasure)
                    {
                        isConverted = true;
                        value = ConverterUnitMeasure.Convert(value, (SyvaRa.UnitMeasure.Types)unitMeasure, column.TypeUnitMeasure);
                    }
                    dataTableReturn.SetTextCellLastRow(column.Column.Tag, value);
                }
            }
        }

        /// <summary>
        /// Returns null when the table is absent, has no rows, or row 0 does not hold a valid Types
        /// value.
        /// </summary>
        private SyvaRa.UnitMeasure.Types? GetUnitMeasure(DataTable? dataTable, string column)
        {
            if (dataTable == null) return null;
            if (dataTable.Rows.Count >= 1 &&
            Enum.TryParse(typeof(SyvaRa.UnitMeasure.Types), dataTable.GetTextCell(column, 0), out var objectTypeData) && objectTypeData is SyvaRa.UnitMeasure.Types type)
            {
                return type;
            }
            return null;
        }

        /// <summary>
        /// AddLoad and AddSave both replace the shared TableData, so one instance used for two
        /// tables leaves both registrations reading the last one passed. Inserting at index 0 puts
        /// this format first in the import list; a mapping without a table registers nothing.
        /// </summary>
        public void AddLoad(TablePelvizaHfColumnsData tableData)
        {
            TableData = tableData;
            if (TableData.TableData == null) return;
            TableData.TableData.ExtensionsImport.Insert(0, new ExtensionImport(Extension, LoadFile, TypeGroupImport.Pelviza_Hf));//Возможность импорта из файла
        }

        /// <summary>
        /// Same as AddLoad but for the export list; SaveFile reads the mapping set here.
        /// </summary>
        public void AddSave(TablePelvizaHfColumnsData tableData)
        {
            TableData = tableData;
            if (TableData.TableData == null) return;
            TableData.TableData.ExtensionsExport.Insert(0, new ExtensionExport(Extension, SaveFile));//Возможность экспорта в файл
        }

        /// <summary>
        /// Shared by SaveFile and LoadFile and replaced by AddLoad and AddSave.
        /// </summary>
        private TablePelvizaHfColumnsData TableData;

        /// <summary>
        /// Names of the serial number and frequency range columns used by the tool callbacks; the
        /// constructor fills them from the public constants.
        /// </summary>
        public struct ColumnsToolsMeasure
        {
            public string ColumnNameSerialNumber;
            public string ColumnNameStartFrequency;
            public string ColumnNameStopFrequency;
        }
    }
}
