/*
 * View model for a single dialog button: it holds the caption, an optional icon and an optional
 * action, and the generated Click command runs that action if one was given.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SyvaRa;

public partial class ButtonDialogWindowViewModel : ObservableObject
{
    [ObservableProperty]
    public Avalonia.Media.IImage iconSource;

    [ObservableProperty]
    public string text = "";

    [ObservableProperty]
    public Action command;

    public ButtonDialogWindowViewModel(string text, Avalonia.Media.IImage? iconSource=null, Action? command=null)
    {
        this.Text = text;
        this.Command = command;
        this.IconSource = iconSource;
    }

    [RelayCommand]
    private void Click()
    {
        // A null action makes the click do nothing, so a button can be a plain close or label
        // button.
        this.Command?.Invoke();
    }
}
