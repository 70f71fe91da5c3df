using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Themes.Fluent;
using Eremex.AvaloniaUI.Controls.DataGrid;
using Eremex.AvaloniaUI.Themes.DeltaDesign;
using GarlaRel;
using PelvizaData.CommonFiles;
using SyvaRa;

namespace PelvizaExample;

public class App : Application
{
    /// <summary>
    /// Fluent styles the standard controls the suite's theme leaves out.
    /// </summary>
    public override void Initialize()
    {
        // The order matters: styles added later take precedence, so the suite's theme overrides
        // Fluent where both style a control.
        Styles.Add(new FluentTheme());
        Styles.Add(new DeltaDesignTheme());
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var splash = new SplashScreenWindow { NameComplex = "Pelviza" };
            splash.Show();
            desktop.MainWindow = new Window
            {
                Title = "Pelviza: пример",
                Width = 1200,
                Height = 750,
                Content = new TabControl
                {
                    ItemsSource = new[]
                    {
                        Tab("Спектр", SpectrumTab()),
                        Tab("Результаты", ResultsTab()),
                        Tab("Гистограмма", BarsTab()),
                        Tab("Таблица", TableTab()),
                        Tab("Интерфейс", InterfaceTab()),
                        Tab("Процесс", new ButtonControlProcessView { DataContext = new ButtonControlProcessViewModel(), Margin = new Thickness(20) })
                    }
                }
            };
            desktop.MainWindow.Show();
            // The splash is closed only after the main window is shown. Under the default shutdown
            // on last window close, closing it first could end the application.
            splash.Close();
        }

        base.OnFrameworkInitializationCompleted();
    }

    private static TabItem Tab(string header, Control content) => new() { Header = header, Content = content };

    /// <summary>
    /// A spectrum of a few peaks over noise, refreshed twice a second like a running measurement.
    /// </summary>
    private static Control SpectrumTab()
    {
        var chart = new SpectrumChart { AllowNoiseMarker = true, Period = 10 };
        chart.AxisX.Label = "Частота, Гц";
        chart.AxisY.Label = "Уровень, дБ";
        chart.AxisX.Start = 0;
        chart.AxisX.Stop = 10000;
        // The fixed seed makes the noise identical on every run.
        var random = new Random(1);
        // There are 1001 samples of a -90 baseline with up to 4 of noise. The peak at index 250
        // reaches about -28. The wider one at 620 reaches about -48.
        List<double> Measure() => Enumerable.Range(0, 1001).Select(i =>
            -90 + 4 * random.NextDouble() + 60 * Math.Exp(-Math.Pow(i - 250, 2) / 20) + 40 * Math.Exp(-Math.Pow(i - 620, 2) / 50)).ToList();
        chart.Data = Measure();
        var timer = new Avalonia.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        // DispatcherTimer ticks on the UI thread, so Data can be set without dispatching.
        timer.Tick += (_, _) => chart.Data = Measure();
        timer.Start();

        // The docked panel must come before the chart in Children, since the last child fills the
        // remaining space.
        var panel = new SettingsMarkersSpectrumView { DataContext = chart, Width = 320 };
        DockPanel.SetDock(panel, Dock.Right);
        return new DockPanel
        {
            Children =
            {
                panel,
                new SpectrumChartView
                {
                    DataContext = chart,
                    SpanMarkers = [new SpanMarkerSpectrumViewModel { Left = 2000, Right = 3000, Color = Colors.Orange }]
                }
            }
        };
    }

    private static Control ResultsTab()
    {
        var chart = new ResultsChart();
        chart.AxisBottom.Label = "Частота, МГц";
        chart.AxisLeft.Label = "Сигнал, дБ";
        chart.AxisRight.Label = "Шум, дБ";
        var signal = new SeriesResultsViewModel { NameResult = "Сигнал" };
        // The signal swings 40 ± 10 on the left axis. The noise runs from -19.75 at x = 1 to -15
        // at x = 20 on the right.
        signal.SetPoints(Enumerable.Range(1, 20).Select(x => ((double)x, 40 + 10 * Math.Sin(x / 3.0))).ToList());
        var noise = new SeriesResultsViewModel { NameResult = "Шум", TypeVerticalAxis = TypeVerticalAxis.Right };
        noise.SetPoints(Enumerable.Range(1, 20).Select(x => ((double)x, -20 + x / 4.0)).ToList());
        chart.Results.Add(signal);
        chart.Results.Add(noise);
        chart.MarkerLimit = new MarkerSpectrumChart { Name = "Порог", Position = 45, IsVisible = true };
        return new ResultsChartView { DataContext = chart };
    }

    private static Control BarsTab()
    {
        var chart = new BarsChart { Name = "Уровни" };
        chart.AxisX.Label = "Частота, Гц";
        chart.AxisY.Label = "Уровень, дБ";
        // Six frequencies with six levels. SetData pairs only as many values as the shorter list
        // holds.
        chart.SetData([125, 250, 500, 1000, 2000, 4000], [42, 47, 51, 49, 44, 38]);
        return new BarsChartView { DataContext = chart };
    }

    /// <summary>
    /// An LF table with opdblf and siaep registered for import and export.
    /// </summary>
    private static Control TableTab()
    {
        // The names given here become the DataTable column names, so each row's values below
        // follow the same order.
        var data = new TablePelvizaLfColumnsData
        {
            ColumnFrequencyLf = new("FrequencyLf"),
            ColumnMicrophone = new("Microphone"),
            ColumnSignalNoise = new("SignalNoise"),
            ColumnNoise = new("Noise")
        };
        // The table is built from the same column instances the data object holds.
        data.TableData = new TableDataViewModel(data.ColumnFrequencyLf, data.ColumnMicrophone, data.ColumnSignalNoise, data.ColumnNoise);
        foreach (var frequency in new[] { 250, 500, 1000, 2000 })
            data.TableData.Rows.Add(frequency.ToString(), "70", "45", "30");
        var opdbLf = new CommonFileOpdbLf(CommonFileOpdbLf.Methods.AEP);
        opdbLf.AddLoad(data);
        opdbLf.AddSave(data);
        var siAep = new CommonFileSiAep();
        siAep.AddLoad(data);
        siAep.AddSave(data);

        // The grid binds through the DockPanel's DataContext. Because Table notifies on
        // replacement, an import rebinds the grid and regenerates its columns.
        var grid = new DataGridControl { AutoGenerateColumns = true, [!DataGridControl.ItemsSourceProperty] = new Binding("Table.DefaultView") };
        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Margin = new Thickness(8),
            Children =
            {
                new Button { Content = "Импорт", [!Button.CommandProperty] = new Binding(nameof(TableDataViewModel.ImportCommand)) },
                new Button { Content = "Экспорт", [!Button.CommandProperty] = new Binding(nameof(TableDataViewModel.ExportCommand)) }
            }
        };
        DockPanel.SetDock(buttons, Dock.Top);
        // Buttons come before the grid so the grid fills the space below them.
        return new DockPanel { DataContext = data.TableData, Children = { buttons, grid } };
    }

    private static Control InterfaceTab()
    {
        var viewModel = new SettingsInterfaceViewModel();
        viewModel.SetConfig(new MainConfig());
        return new SettingsInterfaceView { DataContext = viewModel, Width = 500, HorizontalAlignment = HorizontalAlignment.Left };
    }
}
