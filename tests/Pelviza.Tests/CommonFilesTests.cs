/*
 * Tests the exchange file formats attached to a table through AddSave and AddLoad, driven through
 * TableDataViewModel.ExportFile and ImportFile. Each test builds column view models, wraps them in
 * a table, registers one or more formats, then checks rows after a round trip or after reading a
 * file written as DataSet XML. Some imports stop at a dialog, so the tests press the expected
 * dialog button before awaiting the import task. The instrument and after-save or after-load
 * callbacks are set on the format before it is registered.
 */
using System.Data;
using Avalonia.Headless.XUnit;
using PelvizaData.CommonFiles;
using SyvaRa;
using Xunit;
using Types = SyvaRa.UnitMeasure.Types;

namespace Pelviza.Tests;

/// <summary>
/// The file formats registered on a table, run by the table's import and export.
/// </summary>
public class CommonFilesTests
{
    /// <summary>
    /// The four columns are frequency, microphone, signal-plus-noise and noise.
    /// </summary>
    private static TablePelvizaLfColumnsData NewLfTable() => new()
    {
        ColumnFrequencyLf = new("frequency"),
        ColumnMicrophone = new("microphone"),
        ColumnSignalNoise = new("signalNoise"),
        ColumnNoise = new("noise")
    };

    /// <summary>
    /// The table takes its columns in the order of NewLfTable, which fixes the cell order used by
    /// Row.
    /// </summary>
    private static TablePelvizaLfColumnsData WithTable(TablePelvizaLfColumnsData data)
    {
        data.TableData = new TableDataViewModel(data.ColumnFrequencyLf!, data.ColumnMicrophone!, data.ColumnSignalNoise!, data.ColumnNoise!);
        return data;
    }

    /// <summary>
    /// Null cells become "" so that rows compare as plain string arrays.
    /// </summary>
    private static string[] Row(TableDataViewModel table, int index) =>
        table.Rows[index].ItemArray.Select(x => x?.ToString() ?? "").ToArray();

    [AvaloniaFact]
    public async Task OpdbLfRoundTripWithInstrumentSettings()
    {
        var data = WithTable(NewLfTable());
        var file = new CommonFileOpdbLf(CommonFileOpdbLf.Methods.AEP);
        DataTable? receivedSettings = null;
        var afterSave = 0;
        var afterLoad = 0;
        // On export this callback supplies the instrument table, with one serial number, "A-17";
        // on import SetToolsMeasure receives it back.
        file.GetToolsMeasure = columns =>
        {
            var settings = new DataTable();
            settings.Columns.Add(columns.ColumnNameSerialNumber);
            settings.Rows.Add("A-17");
            return settings;
        };
        file.SetToolsMeasure = (_, settings) =>
        {
            receivedSettings = settings;
            return Task.CompletedTask;
        };
        file.AfterSave = () => afterSave++;
        file.AfterLoad = () => afterLoad++;
        file.AddSave(data);
        file.AddLoad(data);
        data.TableData.Rows.Add("100", "40.5", "30", "20");
        // The empty signal-plus-noise cell checks that a blank value survives the round trip.
        data.TableData.Rows.Add("200", "41", "", "21");
        var path = TestApp.TempFile(CommonFileOpdbLf.Extension);

        Assert.True(data.TableData.ExportFile(path));
        data.TableData.Rows.Clear();
        var import = data.TableData.ImportFile(path);
        // The import waits for an answer to a dialog, and "Да" lets it go on.
        TestApp.PressDialogButton("Да");
        await import;

        Assert.Equal(["100", "40.5", "30", "20"], Row(data.TableData, 0));
        Assert.Equal(["200", "41", "", "21"], Row(data.TableData, 1));
        Assert.Equal("A-17", receivedSettings!.Rows[0][CommonFileOpdbLf.ToolsMeasureColumnNameSerialNumber]);
        // Each callback runs once for one export and one import.
        Assert.Equal((1, 1), (afterSave, afterLoad));
    }

    [AvaloniaFact]
    public async Task OpdbLfOfAnotherMethodIsImportedOnlyAfterYes()
    {
        var source = WithTable(NewLfTable());
        // The file is written for method AVAK and read by a loader for AEP.
        new CommonFileOpdbLf(CommonFileOpdbLf.Methods.AVAK).AddSave(source);
        source.TableData.Rows.Add("50", "1", "2", "3");
        var path = TestApp.TempFile(CommonFileOpdbLf.Extension);
        source.TableData.ExportFile(path);

        var target = WithTable(NewLfTable());
        new CommonFileOpdbLf(CommonFileOpdbLf.Methods.AEP).AddLoad(target);
        target.TableData.Rows.Add("1", "1", "1", "1");

        var declined = target.TableData.ImportFile(path);
        // Declining leaves the existing target row untouched.
        TestApp.PressDialogButton("Нет");
        await declined;
        Assert.Equal(["1", "1", "1", "1"], Row(target.TableData, 0));

        var accepted = target.TableData.ImportFile(path);
        TestApp.PressDialogButton("Да");
        await accepted;
        Assert.Equal(["50", "1", "2", "3"], Row(target.TableData, 0));
    }

    private static TablePelvizaHfColumnsData NewHfTable(Types unit)
    {
        var frequencyHf = new ColumnTableDataViewModel("frequencyHf");
        var carrier = new ColumnTableDataViewModel("carrier");
        var noise = new ColumnTableDataViewModel("noise");
        return new TablePelvizaHfColumnsData
        {
            TableData = new TableDataViewModel(frequencyHf, carrier, noise),
            ColumnFrequencyHf = frequencyHf,
            ColumnCarrierSignalNoise = new ColumnOpdbHf(carrier, unit),
            ColumnNoise = new ColumnOpdbHf(noise, unit)
        };
    }

    [AvaloniaFact]
    public async Task OpdbHfDropsSafeRowsConvertsUnitsAndPassesInstrumentTables()
    {
        var source = NewHfTable(Types.dB_mW);
        // Only frequencies above 150 count as dangerous. The 100 row is dropped from the file,
        // which leaves the 200 row.
        var save = new CommonFileOpdbHf(CommonFileOpdbHf.Methods.VCHO) { GetIsDanger = frequency => frequency > 150 };
        save.GetReceivingToolsMeasure = columns => NewTools(columns.ColumnNameSerialNumber, "R-1");
        save.GetTransmittingToolsMeasure = columns => NewTools(columns.ColumnNameSerialNumber, "T-2");
        save.AddSave(source);
        source.TableData.Rows.Add("100", "-50", "-90");
        source.TableData.Rows.Add("200", "-40", "-80");
        var path = TestApp.TempFile(CommonFileOpdbHf.Extension);
        Assert.True(source.TableData.ExportFile(path));

        // The target reads its values in dB_mkV, while the file holds dB_mW, so the import
        // converts them and reports it in a message box.
        var target = NewHfTable(Types.dB_mkV);
        var load = new CommonFileOpdbHf(CommonFileOpdbHf.Methods.VCHO);
        var instruments = new List<string>();
        // The two setters share one delegate, so the list order shows that receiving instruments
        // are set before transmitting ones.
        load.SetReceivingToolsMeasure = load.SetTransmittingToolsMeasure = (columns, table) =>
        {
            instruments.Add((string)table.Rows[0][columns.ColumnNameSerialNumber]);
            return Task.CompletedTask;
        };
        load.AddLoad(target);
        var import = target.TableData.ImportFile(path);
        TestApp.PressDialogButton("Да");
        var message = TestApp.PressDialogButton("ОК");
        await import;

        Assert.Contains("конвертированы", ((SyvaRa.MessageBox.MessageBoxViewModel)message.DataContext!).Message);
        Assert.Equal(1, target.TableData.Rows.Count);
        Assert.Equal("200", Row(target.TableData, 0)[0]);
        Assert.True(target.TableData.GetValueCellDouble(target.ColumnCarrierSignalNoise!.Column, 0, out var carrier));
        // −40 dB_mW becomes about 66.99 dB_mkV, adding the 106.99 offset checked in the unit
        // conversion test.
        Assert.Equal(-40 + 106.99, carrier, 2);
        Assert.Equal(["R-1", "T-2"], instruments);
    }

    private static DataTable NewTools(string columnName, string serialNumber)
    {
        var table = new DataTable();
        table.Columns.Add(columnName);
        table.Rows.Add(serialNumber);
        return table;
    }

    /// <summary>
    /// Writes a one-row DataSet XML whose column headers are the given names. The directory is
    /// created first because the path may not exist yet.
    /// </summary>
    private static string WriteForeignFile(string extension, params (string Name, string Value)[] cells)
    {
        var table = new DataTable("Measures");
        foreach (var (name, _) in cells) table.Columns.Add(name);
        table.Rows.Add(cells.Select(x => (object)x.Value).ToArray());
        var dataSet = new DataSet("foreign");
        dataSet.Tables.Add(table);
        var path = TestApp.TempFile(extension);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        dataSet.WriteXml(path);
        return path;
    }

    [AvaloniaFact]
    public async Task RfstekAndAempReadAliasHeadersAndExport()
    {
        var frequencyHf = new ColumnTableDataViewModel("frequencyHf");
        var signalNoise = new ColumnTableDataViewModel("signalNoise");
        var generator = new ColumnTableDataViewModel("generator");
        var data = new TablePelvizaHfColumnsData
        {
            TableData = new TableDataViewModel(frequencyHf, signalNoise, generator),
            ColumnFrequencyHf = frequencyHf,
            ColumnSignalNoise = new ColumnOpdbHf(signalNoise),
            ColumnGenerator = new ColumnOpdbHf(generator)
        };
        var rfstek = new CommonFileRfstek();
        var aemp = new CommonFileAemp();
        rfstek.AddLoad(data);
        aemp.AddLoad(data);
        aemp.AddSave(data);
        // Registered as rfstek then aemp, the import extensions come back as aemp, rfstek.
        Assert.Equal(["aemp", "rfstek"], data.TableData.ExtensionsImport.Select(x => x.Extension));

        // Alias headers map to the three columns, and the comma decimal "12,5" is stored as
        // "12.5". No dialog is answered here before the await.
        await data.TableData.ImportFile(WriteForeignFile("rfstek", ("f", "12,5"), ("Pс+ш", "-61"), ("Pген.", "-10")));
        Assert.Equal(["12.5", "-61", "-10"], Row(data.TableData, 0));

        var path = TestApp.TempFile("aemp");
        Assert.True(data.TableData.ExportFile(path));
        data.TableData.Rows.Clear();
        await data.TableData.ImportFile(path);
        Assert.Equal(["12.5", "-61", "-10"], Row(data.TableData, 0));
    }

    [AvaloniaFact]
    public async Task SiAepReadsAliasHeadersAndExports()
    {
        var data = WithTable(NewLfTable());
        var siAep = new CommonFileSiAep();
        siAep.AddLoad(data);
        siAep.AddSave(data);

        await data.TableData.ImportFile(WriteForeignFile("siaep", ("F", "1000"), ("S0", "70"), ("S1", "45.5"), ("S2", "30")));
        Assert.Equal(["1000", "70", "45.5", "30"], Row(data.TableData, 0));

        // The second import uses the other header set, and its values end up in row 0.
        await data.TableData.ImportFile(WriteForeignFile("siaep", ("FHz", "500"), ("Lm", "71"), ("Uс+ш", "46"), ("Uш", "31")));
        Assert.Equal(["500", "71", "46", "31"], Row(data.TableData, 0));

        var path = TestApp.TempFile("siaep");
        Assert.True(data.TableData.ExportFile(path));
        data.TableData.Rows.Clear();
        await data.TableData.ImportFile(path);
        Assert.Equal(["500", "71", "46", "31"], Row(data.TableData, 0));
    }
}
