/*
 * Gives file formats virtual LoadFile and SaveFile hooks, which by default return null and false,
 * and a LoadData helper that copies one numeric cell into the last row of a result table under the
 * target column's Tag.
 */
using Avalonia.Controls;
using SyvaRa;
using SyvaRa.Extensions;
using System;
using System.Data;
using System.IO;

namespace PelvizaData.CommonFiles
{
    public class BaseCommonFile
    {
        public string Extension { get; protected set; } = "";

        /// <summary>
        /// Загрузка данных из файла
        /// </summary>
        /// <param name="fileStream"></param>
        /// <returns></returns>
        protected virtual DataTable? LoadFile(FileStream fileStream)
        {
            return null;
        }

        /// <summary>
        /// Сохранение данных в файл
        /// </summary>
        /// <param name="fileStream"></param>
        /// <returns></returns>
        protected virtual bool SaveFile(FileStream fileStream)
        {
            return false;
        }

        /// <summary>
        /// Nothing is written when column is null or the cell text does not parse as a double, so
        /// that cell stays empty; the caller must add the target row first.
        /// </summary>
        protected void LoadData(DataTable dataTableData, DataTable dataTableReturn, string columnData, int indexRow, ColumnTableDataViewModel? column)
        {
            if (column != null)
            {
                if (Tools.ValueToDouble(dataTableData.GetTextCell(columnData, indexRow), out double value))
                {
                    dataTableReturn.SetTextCellLastRow(column.Tag, value);
                }
            }
        }

        private TablePelvizaLfColumnsData TableData;
    }
}
