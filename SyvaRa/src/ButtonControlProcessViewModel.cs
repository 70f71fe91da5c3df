/*
 * View model for a start/stop/pause/resume control. Each generated command sets the IsRun or
 * IsPause flag around awaiting one of four replaceable async delegates. Bound controls can follow
 * the process state through those flags.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SyvaRa;

public partial class ButtonControlProcessViewModel : ObservableObject
{
    public ButtonControlProcessViewModel()
    {
        // By default each action only waits two seconds on the thread pool. Callers replace the
        // actions through the generated StartAuto, StopAuto, PauseAuto and ResumeAuto properties.
        StartAuto = () => Task.Run(async () =>
        {
            await Task.Delay(2000);
        });
        StopAuto = () => Task.Run(async () =>
        {
            await Task.Delay(2000);
        });
        PauseAuto = () => Task.Run(async () =>
        {
            await Task.Delay(2000);
        });
        ResumeAuto = () => Task.Run(async () =>
        {
            await Task.Delay(2000);
        });
    }

    [ObservableProperty] private bool isRun;
    [ObservableProperty] private bool isPause;
    [ObservableProperty] public Func<Task> _StartAuto;
    [ObservableProperty] public Func<Task> _StopAuto;
    [ObservableProperty] public Func<Task>? _PauseAuto;
    [ObservableProperty] public Func<Task>? _ResumeAuto;

    [RelayCommand]
    private async Task Start()
    {
        // IsRun is true while the start action is awaited and is cleared when that action
        // completes.
        IsRun = true;
        await _StartAuto();
        IsRun = false;
    }
    [RelayCommand]
    private async Task Stop()
    {
        await _StopAuto();
        IsRun = false;
    }
    [RelayCommand]
    private async Task Pause()
    {
        // Pause runs only when both pause and resume actions exist, so a pause is never entered
        // without a way out.
        if (_PauseAuto == null) return;
        if (_ResumeAuto == null) return;

        IsPause = true;
        await _PauseAuto();
    }
    [RelayCommand]
    private async Task Resume()
    {
        if (_PauseAuto == null || _ResumeAuto == null) return;
        await _ResumeAuto();
        IsPause = false;
    }

    [ObservableProperty] private string _textStart = "Старт";
    [ObservableProperty] private string _textStop = "Стоп";
    [ObservableProperty] bool isEnabled = true;
}
