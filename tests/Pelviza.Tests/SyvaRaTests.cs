/*
 * Tests the SyvaRa helpers: config files, interface settings, property-row editors, process
 * buttons, panels, save and file tools, value and unit conversion, table and sheet extensions, the
 * key check and licensing. Several tests write to shared config files or temporary files and
 * reread them through fresh instances to prove persistence. Dialogs raised along the way are
 * answered with TestApp.PressDialogButton, and await Task.Yield or Dispatcher.UIThread.RunJobs
 * lets queued work run before an assert.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Layout;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Controls.Docking;
using Eremex.AvaloniaUI.Controls.Editors;
using Eremex.AvaloniaUI.Controls.License;
using NPOI.XSSF.UserModel;
using SyvaRa;
using SyvaRa.Editors;
using SyvaRa.Extensions;
using SyvaRa.MessageBox;
using SyvaRa.PropertyRows;
using Xunit;
using Types = SyvaRa.UnitMeasure.Types;

namespace Pelviza.Tests;

/// <summary>
/// The SyvaRa part.
/// </summary>
public class SyvaRaTests
{
    [AvaloniaFact]
    public void ConfigValuesPersistForTheNextInstance()
    {
        // A fresh GUID name keeps this config file apart from other runs.
        var name = Guid.NewGuid().ToString();
        var config = new ConfigFile("tests", name);
        config.SetValue("main", "enabled", true);
        config.SetValue("main", "level", 0.5);
        config.SetValue("main", "name", "Спектр");
        config.SetValue("main", "lines", "первая\nвторая\nx=1");
        var path = Path.Combine(MainConfig.ConfigsDirectory, "tests", name + ".ini");
        Assert.True(File.Exists(path));
        // Hand-written lines test the reader. Indented lines continue the previous value, so "y=2"
        // is an item of lines and not a key, while the unindented "next" starts a new key.
        File.AppendAllText(path, "[hand]\nlines = a;b\n    y=2\n    c\nnext = 1\n");

        var reread = new ConfigFile("tests", name);
        // Values come back as strings, so the bool reads "True" and the double reads "0.5".
        Assert.Equal(["True", "0.5", "Спектр"], new[] { "enabled", "level", "name" }.Select(key => reread.GetValue("main", key)));
        Assert.Null(reread.GetValue("other", "name"));
        // A value written with line breaks reads back as one item per line, and "x=1" stays a
        // value.
        Assert.Equal(["первая", "вторая", "x=1"], reread.GetArrayValue("main", "lines"));
        Assert.Equal(["a;b", "y=2", "c"], reread.GetArrayValue("hand", "lines"));
        Assert.Equal("1", reread.GetValue("hand", "next"));

        // MainConfig sections persist too, since a second instance reads the key back.
        new MainConfig().AddSection("tests").SetValue("key", name);
        Assert.Equal(name, new MainConfig().AddSection("tests").GetValue("key"));
    }

    [AvaloniaFact]
    public async Task InterfaceSettingsLoadIntoResourcesSaveAndReset()
    {
        var viewModel = new SettingsInterfaceViewModel();
        var font = viewModel.FontsList.Last();
        // The settings are written to the config before SetConfig, which is what loads them into
        // application resources.
        var section = new MainConfig().AddSection(SettingsInterfaceViewModel.nameSection);
        section.SetValue(SettingsInterfaceViewModel.keySelectTheme, "Dark");
        section.SetValue(SettingsInterfaceViewModel.keyFont, font.Name);
        // The size is stored with ToString in the current culture, matching the string the view
        // model writes later.
        section.SetValue(SettingsInterfaceViewModel.keyFontSize, 14.0.ToString());
        section.SetValue(SettingsInterfaceViewModel.keysIsSmallEditors, "True");
        var view = new SettingsInterfaceView { DataContext = viewModel };
        TestApp.Show(view);

        viewModel.SetConfig(new MainConfig());
        var application = Application.Current!;
        Assert.Equal(ThemeVariant.Dark, application.RequestedThemeVariant);
        Assert.Same(font.FontFamily, application.Resources["DefaultFontFamily"]);
        Assert.Equal(14.0, application.Resources["DefaultFontSize"]);
        // With small editors on, the editor height resource is 24.
        Assert.Equal(24.0, application.Resources["DefaultHeightEditors"]);

        viewModel.SelectedFontSize = 10;
        // Changing the font size is written to the config right away, without an explicit save.
        Assert.Equal(10.0.ToString(), new MainConfig().AddSection(SettingsInterfaceViewModel.nameSection).GetValue(SettingsInterfaceViewModel.keyFontSize));

        TestApp.Press(view.GetVisualDescendants().OfType<Button>().First(x => Equals(x.Content, "Сброс")));
        TestApp.PressDialogButton("Да");
        // Reset continues after the dialog answer, so a yield lets it finish before the defaults
        // are checked.
        await Task.Yield();
        Assert.Equal(ThemeVariant.Default, application.RequestedThemeVariant);
        Assert.Equal(12.0, viewModel.SelectedFontSize);
        Assert.Equal("Default", new MainConfig().AddSection(SettingsInterfaceViewModel.nameSection).GetValue(SettingsInterfaceViewModel.keySelectTheme));
    }

    /// <summary>
    /// The binding target for the property rows: each property name is used as a binding path in
    /// the test below.
    /// </summary>
    public class RowsContext
    {
        public ICommand Run { get; } = new RelayCommand(() => { });
        public bool Enabled { get; set; } = true;
        public bool IsChecked { get; set; } = true;
        public List<string> Items { get; } = ["А", "Б"];
        public string? Selected { get; set; }
        public double Level { get; set; }
        public double Frequency { get; set; } = 50;
    }

    /// <summary>
    /// Builds the row's template for the context, shows it and checks the control type.
    /// </summary>
    private static T Build<T>(BasePropertyRow row, RowsContext context) where T : Control
    {
        var control = row.DataTemplate.Build(context)!;
        control.DataContext = context;
        TestApp.Show(control);
        return Assert.IsType<T>(control);
    }

    [AvaloniaFact]
    public void PropertyRowsBuildEditorsBoundToTheDataContext()
    {
        var context = new RowsContext();
        var button = Build<Button>(new ButtonPropertyRow(new("Запуск") { BindingCommand = nameof(RowsContext.Run), Label = "Пуск", BindingIsEnabled = nameof(RowsContext.Enabled) }), context);
        Assert.Same(context.Run, button.Command);
        Assert.Equal("Пуск", button.Content);

        var check = Build<CheckEditor>(new CheckPropertyRow(new("Вкл") { BindingEditValue = nameof(RowsContext.IsChecked) }), context);
        Assert.Equal(true, check.EditorValue);

        var comboBox = Build<ComboBoxEditor>(new ComboBoxPropertyRow(new("Выбор")
        {
            BindingEditValue = nameof(RowsContext.Selected), BindingItemSource = nameof(RowsContext.Items),
            AllowNull = false, TextErrorNull = "Не выбрано", TextNull = "нет"
        }), context);
        Assert.Same(context.Items, comboBox.ItemsSource);
        // TextNull appears in the display format.
        Assert.Equal(" нет{0}", comboBox.DisplayFormatString);
        comboBox.DoValidate();
        // AllowNull is false and Selected is null, so validation reports TextErrorNull.
        Assert.Equal("Не выбрано", comboBox.ValidationInfo?.ErrorContent);

        var spin = Build<SpinEditor>(new SpinPropertyRow(new("Уровень")
        {
            BindingEditValue = nameof(RowsContext.Level), MinValue = -10, MaxValue = 10, Prefix = "L=", Suffix = " дБ",
            ErrorValue = 0, ErrorText = "Нет уровня"
        }), context);
        Assert.Equal((-10m, 10m, "L=", " дБ"), (spin.Minimum, spin.Maximum, spin.Prefix, spin.Suffix));
        spin.DoValidate();
        // Level is 0, equal to ErrorValue, so validation shows ErrorText.
        Assert.Equal("Нет уровня", spin.ValidationInfo?.ErrorContent);

        var frequency = Build<SpinFrequencyEditor>(new SpinFrequencyPropertyRow(new("Частота")
        {
            BindingEditValue = nameof(RowsContext.Frequency), MaxValue = 1000
        }), context);
        Assert.Equal((50.0, 1000.0), (frequency.Value, frequency.Maximum));
        frequency.GetVisualDescendants().OfType<SpinEditor>().Single().EditorValue = 75m;
        // The inner spin editor writes back to the context, so the binding is two-way.
        Assert.Equal(75, context.Frequency);

        var category = new CategoryPropertyRow("Группа", new CheckPropertyRow(new("Вкл")));
        Assert.Single(category.Items);
    }

    [AvaloniaFact]
    public async Task ProcessButtonsSwitchStateAndRunTheCallersActions()
    {
        var log = new List<string>();
        // StartAuto returns this task, which stays pending until StopAuto completes it. That keeps
        // the process running through pause and resume.
        var running = new TaskCompletionSource();
        var viewModel = new ButtonControlProcessViewModel
        {
            StartAuto = () => { log.Add("start"); return running.Task; },
            StopAuto = () => { log.Add("stop"); running.SetResult(); return Task.CompletedTask; },
            PauseAuto = () => { log.Add("pause"); return Task.CompletedTask; },
            ResumeAuto = () => { log.Add("resume"); return Task.CompletedTask; }
        };
        var view = new ButtonControlProcessView { DataContext = viewModel };
        TestApp.Show(view);
        void Press(IRelayCommand command) => TestApp.Press(view.GetVisualDescendants().OfType<Button>().First(x => x.Command == command));

        Press(viewModel.StartCommand);
        Assert.True(viewModel.IsRun);
        Press(viewModel.PauseCommand);
        Assert.True(viewModel.IsPause);
        Press(viewModel.ResumeCommand);
        Assert.False(viewModel.IsPause);
        Press(viewModel.StopCommand);
        // The end of the run is handled after the start task completes, so a yield is needed
        // before IsRun reads false.
        await Task.Yield();
        Assert.False(viewModel.IsRun);
        Assert.Equal(["start", "pause", "resume", "stop"], log);

        // With ResumeAuto cleared and the process stopped, PauseCommand leaves IsPause false.
        viewModel.ResumeAuto = null;
        await viewModel.PauseCommand.ExecuteAsync(null);
        Assert.False(viewModel.IsPause);
    }

    [AvaloniaFact]
    public void PanelsListsAndSplashShowTheirContent()
    {
        var content = new TextBlock { Text = "Содержимое" };
        var header = new HeaderPanelView { Header = "Маркеры", Content = content };
        TestApp.Show(header);
        // The header text is shown in upper case.
        Assert.Contains(header.GetVisualDescendants().OfType<TextBlock>(), x => x.Text == "МАРКЕРЫ");
        var toggle = header.GetVisualDescendants().OfType<ToggleButton>().Single();
        TestApp.Press(toggle);
        Assert.True(header.IsCollapsed);
        // Collapsing hides the content, and turning AllowCollapse off hides the toggle itself.
        Assert.False(content.IsEffectivelyVisible);
        header.AllowCollapse = false;
        Assert.False(toggle.IsVisible);

        var tab = new SetNameTab { NameTab = "Вкладка 1" };
        TestApp.Show(tab);
        Assert.Equal("Вкладка 1", tab.GetVisualDescendants().OfType<TextEditor>().Single().EditorValue);

        var generators = new SelectEnableGenerators();
        generators.GeneratorsInfo.Add(new GeneratorInfo { Name = "Г4-1" });
        generators.GeneratorsInfo.Add(new GeneratorInfo { Name = "Г4-2", IsEnabled = false });
        TestApp.Show(generators);
        Assert.Equal(["Г4-1", "Г4-2"], generators.GetVisualDescendants().OfType<TextBlock>().Select(x => x.Text).OfType<string>());
        generators.GetVisualDescendants().OfType<CheckEditor>().First().IsChecked = true;
        // Checking the first editor selects the first generator.
        Assert.True(generators.GeneratorsInfo[0].IsSelected);

        var splash = new SplashScreenWindow { NameComplex = "КОМПЛЕКС" };
        splash.Show();
        // Pending UI jobs are run so that the splash has laid out and loaded its SVG before it is
        // inspected.
        Dispatcher.UIThread.RunJobs();
        Assert.Contains(splash.GetVisualDescendants().OfType<TextBlock>(), x => x.Text == "КОМПЛЕКС");
        Assert.Contains(splash.GetVisualDescendants().OfType<Avalonia.Svg.Skia.Svg>(), x => x.IsEffectivelyVisible && x.Picture != null);
        splash.Close();
    }

    [AvaloniaFact]
    public async Task SaveToolsWriteImagesWorkbooksAndDockLayouts()
    {
        // The margin moves the control inside the window, so the saved image must be just the
        // 40×30 control and not the window area.
        var control = new Panel { Width = 40, Height = 30, Margin = new Thickness(120, 40, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
        var window = TestApp.Show(new StackPanel { Background = Avalonia.Media.Brushes.Transparent, Children = { control } });
        var bounds = control.Bounds;
        var table = new DataTable();
        table.Columns.Add("X");
        table.Rows.Add("1");

        var png = await TestApp.ChooseNewFileFor(SaveTools.SaveChart(control, table), "png");
        using (var image = SkiaSharp.SKBitmap.Decode(png))
            Assert.Equal((40, 30), (image.Width, image.Height));
        // Saving leaves the bounds and the null background of the control as they were.
        Assert.Equal(bounds, control.Bounds);
        Assert.Null(control.Background);

        var jpg = await TestApp.ChooseNewFileFor(SaveTools.SaveControl(control, "спектр"), "jpg");
        using (var image = SkiaSharp.SKBitmap.Decode(jpg))
        {
            var background = ((Avalonia.Media.ISolidColorBrush)window.Background!).Color;
            var corner = image.GetPixel(0, 0);
            // JPEG is lossy, so the corner is compared with the window background within a small
            // summed channel tolerance.
            Assert.True(Math.Abs(corner.Red - background.R) + Math.Abs(corner.Green - background.G) + Math.Abs(corner.Blue - background.B) < 12, corner.ToString());
        }

        var xlsx = await TestApp.ChooseNewFileFor(SaveTools.SaveChart(control, table), "xlsx");
        using (var workbook = new XSSFWorkbook(xlsx))
            Assert.Equal("1", workbook.GetSheetAt(0).GetRow(1).GetCell(0).StringCellValue);

        var bmp = await TestApp.ChooseNewFileFor(SaveTools.ShowSaveControlDialogWindow(control, "спектр"), "bmp");
        // "BM" and "GIF" are the standard signatures of BMP and GIF files.
        Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(bmp), 0, 2));
        var gif = await TestApp.ChooseNewFileFor(SaveTools.SaveChart(control, table), "gif");
        Assert.Equal("GIF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(gif), 0, 3));

        var dockManager = new DockManager { Name = "dock", Root = new DockGroup { Name = "root" } };
        dockManager.Root.Items.Add(new DockPane { Name = "pane1", DockWidth = new GridLength(3, GridUnitType.Star) });
        TestApp.Show(dockManager);
        var layout = TestApp.TempFile("xml");
        SaveTools.SaveDock(dockManager, layout);
        dockManager.FindItem<DockPane>("pane1").DockWidth = new GridLength(5, GridUnitType.Star);
        // Loading the saved layout restores the width of 3* over the change to 5*.
        SaveTools.LoadDock(dockManager, layout);
        Assert.Equal(new GridLength(3, GridUnitType.Star), dockManager.FindItem<DockPane>("pane1").DockWidth);
        File.WriteAllText(layout, "");
        // An empty file and a path never written must both leave the layout unchanged.
        SaveTools.LoadDock(dockManager, layout);
        SaveTools.LoadDock(dockManager, TestApp.TempFile("xml"));
        Assert.Equal(new GridLength(3, GridUnitType.Star), dockManager.FindItem<DockPane>("pane1").DockWidth);
    }

    [AvaloniaFact]
    public async Task FileToolsPickFilesAndOpenStreams()
    {
        var chosen = TestApp.TempFile("txt");
        var save = FileTools.ShowSaveDialogWindow("отчёт", FileTools.EXTENSION_FILE_TXT, FileTools.EXTENSION_FILE_EXCEL);
        TestApp.ChooseFile(chosen);
        Assert.Equal(chosen, await save);

        // The GUID directory does not exist yet, so the non-null stream shows that OpenFileStream
        // creates it.
        var created = Path.Combine(Path.GetTempPath(), "pelviza-tests", Guid.NewGuid().ToString(), "new.txt");
        using (var stream = FileTools.OpenFileStream(created, FileMode.Create))
            Assert.NotNull(stream);
        var open = FileTools.ShowOpenFileDialogWindow("", FileTools.EXTENSION_FILE_TXT);
        TestApp.ChooseFile(created);
        Assert.Equal(created, await open);

        // Holding the file with FileShare.None makes the open fail, which returns null and shows a
        // message naming the file.
        using var held = new FileStream(created, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        Assert.Null(FileTools.OpenFileStream(created, FileMode.Open));
        var message = TestApp.PressDialogButton("ОК");
        Assert.Contains("new.txt", ((MessageBoxViewModel)message.DataContext!).Message);
        // A path that treats a file as a directory also returns null.
        Assert.Null(FileTools.OpenFileStream(Path.Combine(created, "missing", "file.txt"), FileMode.Open));
    }

    [Fact]
    public void ValueToDoubleReadsNumbersAndBothDecimalSeparators()
    {
        Assert.True(Tools.ValueToDouble(2.5m, out var fromDecimal) && fromDecimal == 2.5);
        // Surrounding spaces are trimmed and the comma is accepted as a decimal separator.
        Assert.True(Tools.ValueToDouble(" -1,25 ", out var comma) && comma == -1.25);
        Assert.True(Tools.ValueToDouble("1e3", out var exponent) && exponent == 1000);
        Assert.False(Tools.ValueToDouble(null, out _));
        Assert.False(Tools.ValueToDouble("", out _));
        Assert.False(Tools.ValueToDouble(DBNull.Value, out _));
        Assert.False(Tools.ValueToDouble("дБ", out _));
    }

    [Theory]
    [InlineData(20, Types.dB_mW, Types.mW, 100)]
    [InlineData(0.001, Types.mW, Types.dB_mW, -30)]
    [InlineData(1, Types.V, Types.dB_mkV, 120)]
    [InlineData(1000, Types.mkV, Types.mV, 1)]
    [InlineData(0, Types.dB_V, Types.dB_mV, 60)]
    [InlineData(1, Types.Pa, Types.dB_Pa, 93.9794)]
    [InlineData(0, Types.dB_m_c2, Types.m_c2, 1e-6)]
    [InlineData(0, Types.dB_mW, Types.dB_mkV, 106.9897)]
    [InlineData(106.9897, Types.dB_mkV, Types.dB_mW, 0)]
    [InlineData(1, Types.mW, Types.mV, 223.6068)]
    [InlineData(5, Types.Pa, Types.V, 5)]
    [InlineData(5, Types.None, Types.dB_mW, 5)]
    [InlineData(5, Types.mW, Types.mW, 5)]
    public void ConvertUnitMeasure(double value, Types from, Types to, double expected)
    {
        Assert.Equal(expected, ConverterUnitMeasure.Convert(value, from, to), 4);
    }

    [Fact]
    public void TableAndSheetHelpers()
    {
        var table = new DataTable();
        table.Columns.Add("a");
        table.Columns.Add("b");
        // InsertColumn puts the new column at the given ordinal and moves "b" to the right.
        Assert.Equal(1, table.InsertColumn(1, "new").Ordinal);
        Assert.Equal(["a", "new", "b"], table.Columns.Cast<DataColumn>().Select(x => x.ColumnName));
        table.Rows.Add("1", "2", "3");
        // InsertRow(0) pushes "1" down to row 1, and the new top row gets "x".
        table.InsertRow(0);
        table.SetTextCell(0, 0, "x");
        Assert.Equal(["x", "1"], new[] { table.GetTextCell("a", 0), table.GetTextCell("a", 1) });

        var sheet = new XSSFWorkbook().CreateSheet();
        table.ToSheet(ref sheet);
        // The first index is the column here: "new" is the header of column 1 in row 0.
        Assert.Equal("new", sheet.GetTextCell(1, 0, out _));
        // Column numbers start at 1, so 28 is "AB".
        Assert.Equal("AB", ExtensionsExcel.GetExcelColumnNameIndexOf(28));
        // The trailing zero of 1.250 is not counted.
        Assert.Equal(2, 1.250m.GetDecimalCount());
        Assert.Equal(TypeToolMeasure.Magnetic.Name, TypeToolMeasure.GetType(TypeToolMeasure.Types.Magnetic).ToString());
        // Use counts are reset first, so a full round of draws returns every color once.
        RandomColors.Colors.ForEach(x => x.CountUsing = 0);
        Assert.Equal(RandomColors.Colors.Count, Enumerable.Range(0, RandomColors.Colors.Count).Select(_ => RandomColors.GetNextColor()).Distinct().Count());
        Assert.Equal(Types.dB_mW, TupleUnitMeasure.dB_mW.Item1);

        var culture = CultureInfo.CurrentCulture;
        // ru-RU uses a comma decimal separator, which checks the 250.5 limit under that culture;
        // the finally block restores the culture for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            var frequencies = new DataTable();
            frequencies.Columns.Add("f", typeof(double));
            foreach (var f in new[] { 300, 250.5, 0, 100 }) frequencies.Rows.Add(f);
            ExtensionsDataTable.FilterData(ref frequencies, "f", 250.5);
            // Rows above 250.5 and the zero row are dropped, and the rest come back as 100 then
            // 250.5.
            Assert.Equal([100, 250.5], frequencies.Rows.Cast<DataRow>().Select(x => (double)x[0]));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [AvaloniaFact]
    public void DongleCheckFindsNoKeyAndSaysSo()
    {
        // The constructor shows an error dialog naming GrdAPI, answered here with "ОК", and then
        // leaves every field empty.
        var key = new ControlKey();
        var message = TestApp.PressDialogButton("ОК");
        Assert.Contains("GrdAPI", ((MessageBoxViewModel)message.DataContext!).Message);
        Assert.False(key.IsFindKey);
        Assert.False(key.IsInit);
        Assert.Equal("", key.SerialNumber);
        Assert.Equal("", key.GetValue(0, 8));
    }

    [AvaloniaFact]
    public void LicenceRegistrationLeavesTheSuiteUnlicensed()
    {
        // Running the module constructor forces the licence registration code in LicenseProvider's
        // module to run before validation is checked.
        System.Runtime.CompilerServices.RuntimeHelpers.RunModuleConstructor(typeof(LicenseProvider).Module.ModuleHandle);
        Assert.False(ControlsLicenseManager.ValidateSetRuntimeLicenseKey());
    }
}
