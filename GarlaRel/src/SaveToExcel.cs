using System.Collections.Generic;
using System.Data;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using SyvaRa.Extensions;

namespace GarlaRel;

public static class SaveToExcel
{
    /// <summary>
    /// One sheet: a header row, then every point with the name of its series.
    /// </summary>
    public static XSSFWorkbook WriteToExcel(List<PointResult> points, bool autoSizeColumns, string name)
    {
        DataTable dataTable = new();
        dataTable.Columns.Add("Результат");
        dataTable.Columns.Add("X", typeof(double));
        dataTable.Columns.Add("Y", typeof(double));
        foreach (var point in points)
        {
            dataTable.Rows.Add(point.Series.NameResult, point.X, point.Y);
        }

        var workbook = WriteToExcel(dataTable, name);
        if (autoSizeColumns)
        {
            for (int i = 0; i < dataTable.Columns.Count; i++) workbook.GetSheetAt(0).AutoSizeColumn(i);
        }
        return workbook;
    }

    /// <summary>
    /// The table on one sheet named name, its captions in the first row.
    /// </summary>
    public static XSSFWorkbook WriteToExcel(DataTable dataTable, string name)
    {
        var workbook = new XSSFWorkbook();
        var sheet = workbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(name));
        dataTable.ToSheet(ref sheet);
        return workbook;
    }
}
