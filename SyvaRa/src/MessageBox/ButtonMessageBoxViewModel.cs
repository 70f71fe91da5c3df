/*
 * Button view model whose generated Click command invokes the generated Command property, which
 * defaults to an action that does nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace SyvaRa.MessageBox
{
    public partial class ButtonMessageBoxViewModel : ObservableObject
    {
        [ObservableProperty]
        public Action command = () => { };

        [ObservableProperty]
        private object _content;

        [RelayCommand]
        private void Click() => Command?.Invoke();

        public bool AllowClose = true;
    }
}
