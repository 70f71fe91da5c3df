/*
 * Helpers over NPOI sheets that turn a 1-based column number into its letter name, read a cell as
 * a typed value, write string or number cells, and add merged regions. A read of a merged cell
 * goes to the top-left cell of its region, so every cell in a merge reports the same value.
 */
using NPOI.SS.Util;
using System;

namespace SyvaRa.Extensions
{
    public static class ExtensionsExcel
    {
        /// <summary>
        /// The index is 1-based in bijective base 26: 1 gives A, 26 gives Z, 27 gives AA, and zero
        /// or a negative index gives an empty string. For 28, index becomes 27, 27 % 26 = 1 gives
        /// B, then 27 / 26 = 1 becomes 0 and gives A, so the result is AB.
        /// </summary>
        public static string GetExcelColumnNameIndexOf(int index)
        {
            string columnName = "";

            while (index > 0)
            {
                index--;
                int modulo = index % 26;
                columnName = ((char)('A' + modulo)).ToString() + columnName;
                index /= 26;
            }

            return columnName;
        }

        /// <summary>
        /// Returns null with type object for a missing row or cell, and for cell types other than
        /// string, numeric and boolean, such as blanks and formulas.
        /// </summary>
        public static object GetTextCell(this NPOI.SS.UserModel.ISheet sheet, int indexColumn, int indexRow, out Type type)
        {
            var row = sheet.GetRow(indexRow);

            type = typeof(object);

            if (row == null)
            {
                return null;
            }

            var cell = row.GetCell(indexColumn);

            if (cell == null)
            {
                return null;
            }

            if (cell.IsMergedCell)
            {
                foreach (var item in sheet.MergedRegions)
                {
                    if (item.IsInRange(cell.RowIndex, cell.ColumnIndex))
                    {
                        row = sheet.GetRow(item.FirstRow);
                        cell = row.GetCell(item.FirstColumn);
                    }
                }
            }

            switch (cell.CellType)
            {
                case NPOI.SS.UserModel.CellType.String:
                    type = typeof(string);
                    return cell.StringCellValue;
                case NPOI.SS.UserModel.CellType.Numeric:
                    type = typeof(double);
                    return cell.NumericCellValue;
                case NPOI.SS.UserModel.CellType.Boolean:
                    type = typeof(bool);
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }

        public static void SetTextCell(this NPOI.SS.UserModel.ISheet sheet, int indexColumn, int indexRow, object value)
        {
            var row = sheet.GetRow(indexRow);

            if (row == null)
            {
                row = sheet.CreateRow(indexRow);
            }

            // CreateCell replaces any cell already at this position. A value that is not a string,
            // double or int is left unset on the new cell.
            var cell = row.CreateCell(indexColumn);

            var type = value.GetType();

            if (type == typeof(string))
            {
                cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                cell.SetCellValue((string)value);
            }
            else if (type == typeof(double))
            {
                cell.SetCellType(NPOI.SS.UserModel.CellType.Numeric);
                cell.SetCellValue((double)value);
            }
            else if (type == typeof(int))
            {
                cell.SetCellType(NPOI.SS.UserModel.CellType.Numeric);
                cell.SetCellValue((int)value);
            }
        }

        public static void MergeCells(this NPOI.SS.UserModel.ISheet sheet, int indexColumnStart, int indexColumnStop, int indexRowStart, int indexRowStop)
        {
            // CellRangeAddress takes rows before columns, the reverse of this method's parameter
            // order.
            CellRangeAddress cellMerge = new CellRangeAddress(indexRowStart, indexRowStop, indexColumnStart, indexColumnStop);
            sheet.AddMergedRegion(cellMerge);
        }

        public static void MergeCellsVertically(this NPOI.SS.UserModel.ISheet sheet, int columnIndex, int indexRowStart, int indexRowStop)
        {
            if (indexRowStart == indexRowStop) return;

            if (columnIndex < 0) return;

            if (indexRowStart < 0) return;
            if (indexRowStop < 0) return;

            // Start and stop may be given in either order. A span of one row is skipped.
            int fromRow = indexRowStart < indexRowStop ? indexRowStart : indexRowStop;
            int toRow = indexRowStop > indexRowStart ? indexRowStop : indexRowStart;

            CellRangeAddress cellMerge = new CellRangeAddress(fromRow, toRow, columnIndex, columnIndex);
            sheet.AddMergedRegion(cellMerge);
        }
    }
}
