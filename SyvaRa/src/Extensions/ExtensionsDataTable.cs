/*
 * Moves values between DataTable cells and NPOI sheets and edits tables by position. Reads and
 * writes address a cell by column, then row, and an out-of-range position returns an empty string
 * or is ignored rather than throwing. Name and DataColumn overloads get an index from IndexOf, and
 * its -1 for a missing column fails the same range check. The value-only setters target the last
 * row, so on an empty table they compute -1 and do nothing.
 */
using NPOI.HSSF.Util;
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SyvaRa.Extensions
{
    public static class ExtensionsDataTable
    {
        /// <summary>
        /// Writes column captions to sheet row 0 and table row j to sheet row j + 1, filling one
        /// column at a time.
        /// </summary>
        public static void ToSheet(this DataTable table, ref NPOI.SS.UserModel.ISheet sheet)
        {
            for (int i = 0; i < table.Columns.Count; i++)
            {
                sheet.SetTextCell(i, 0, table.Columns[i].Caption);

                for (int j = 0; j < table.Rows.Count; j++)
                {
                    sheet.SetTextCell(i, j + 1, table.Rows[j].ItemArray[i] ?? "");
                }
            }
        }

        public static string GetTextCell(this DataTable table, int indexColumn, int indexRow)
        {
            if (indexColumn < 0) return "";
            if (indexColumn >= table.Columns.Count) return "";

            if (indexRow < 0) return "";
            if (indexRow >= table.Rows.Count) return "";

            return table.Rows[indexRow].ItemArray[indexColumn]?.ToString() ?? "";
        }

        public static string GetTextCell(this DataTable table, string columnName, int indexRow)
        {
            int indexColumn = table.Columns.IndexOf(columnName);
            return GetTextCell(table, indexColumn, indexRow);
        }


        public static string GetTextCell(this DataTable table, DataColumn column, int indexRow)
        {
            int indexColumn = table.Columns.IndexOf(column);
            return GetTextCell(table, indexColumn, indexRow);
        }

        public static void SetTextCell(this DataTable table, int indexColumn, object value)
        {
            int lastRow = table.Rows.Count - 1;
            SetTextCell(table, indexColumn, lastRow, value);
        }

        public static void SetTextCell(this DataTable table, DataColumn column, object value)
        {
            int lastRow = table.Rows.Count - 1;
            SetTextCell(table, column, lastRow, value);
        }

        public static void SetTextCell(this DataTable table, DataColumn column, int indexRow, object value)
        {
            int indexColumn = table.Columns.IndexOf(column);
            SetTextCell(table, indexColumn, indexRow, value);
        }

        /// <summary>
        /// Out-of-range or read-only targets are skipped. Any exception from SetField is swallowed,
        /// so a value the column cannot take leaves the cell as it was.
        /// </summary>
        public static void SetTextCell(this DataTable table, int indexColumn, int indexRow, object value)
        {
            if (indexColumn < 0) return;
            if (indexColumn >= table.Columns.Count) return;

            if (indexRow < 0) return;
            if (indexRow >= table.Rows.Count) return;

            if (table.Columns[indexColumn].ReadOnly) return;

            // A value equal to string.Empty for a double column is stored as null instead of being
            // passed on as text.
            if (table.Columns[indexColumn].DataType == typeof(double) && value.GetType() != typeof(double) && value == string.Empty)
            {
                try { table.Rows[indexRow].SetField<double?>(indexColumn, null); }
                catch { }
            }
            else
            {
                try { table.Rows[indexRow].SetField<object>(indexColumn, value); }
                catch { }
            }
        }

        public static void SetTextCellLastRow(this DataTable table, int indexColumn, object value)
        {
            int lastRow = table.Rows.Count - 1;
            SetTextCell(table, indexColumn, lastRow, value);
        }

        public static void SetTextCellLastRow(this DataTable table, string columnName, object value)
        {
            int indexColumn = table.Columns.IndexOf(columnName);
            int lastRow = table.Rows.Count - 1;
            SetTextCell(table, indexColumn, lastRow, value);
        }

        public static DataRow InsertRow(this DataTable table, int index)
        {
            // Add creates a row with the table's schema and appends it. The row is then removed
            // from the end and reinserted, so it ends up at index instead.
            var row = table.Rows.Add();
            table.Rows.RemoveAt(table.Rows.Count - 1);

            table.Rows.InsertAt(row, index);

            return row;
        }

        public static DataColumn InsertColumn(this DataTable table, int index, string tag)
        {
            // Adds a column named tag, then SetOrdinal moves it to index and shifts the later
            // columns right by one.
            var column = table.Columns.Add(tag);

            column.SetOrdinal(index);

            return column;
        }

        /// <summary>
        /// Replaces dataTable with a new table, sorted by columnName, that keeps only rows whose
        /// value is above 0 and at most maxFreq. The number is written into the filter with
        /// invariant culture, so the expression uses a '.' decimal point: 2.5 gives "Freq &lt;=
        /// 2.5" for a column named Freq.
        /// </summary>
        public static void FilterData(ref DataTable dataTable, string columnName, double maxFreq)
        {
            DataView view = dataTable.DefaultView;
            view.Sort = columnName;
            view.RowFilter = columnName + " <= " + maxFreq.ToString(CultureInfo.InvariantCulture);
            dataTable = view.ToTable();
            view = dataTable.DefaultView;
            view.Sort = columnName;
            view.RowFilter = columnName + " > 0";
            dataTable = view.ToTable();
        }
    }
}
