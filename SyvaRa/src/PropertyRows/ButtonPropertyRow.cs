/*
 * Builds a property row whose template creates a left-aligned button, with its label taken from
 * the parameters and its command and enabled state bound by path against the row's data context.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Templates;
using Eremex.AvaloniaUI.Controls.Editors;

namespace SyvaRa.PropertyRows;

//Button row
public class ButtonPropertyRow : BasePropertyRow
{
    /// <summary>
    /// Options for one button row; the constructor requires only Caption, and the label and both
    /// binding paths default to null.
    /// </summary>
    public struct Parameters
    {
        public string Caption;
        public string? BindingCommand = null;
        public string? Label = null;
        public string? BindingIsEnabled = null;

        public Parameters(string caption)
        {
            Caption = caption;
        }
    }

    public ButtonPropertyRow(Parameters parameters)
    {
        Caption = parameters.Caption;
        DataTemplate = new DataTemplate();
        // Runs on each template build, so every row instance gets its own Button; the service
        // provider argument is ignored.
        DataTemplate.Content = (IServiceProvider _) =>
        {
            // Кнопка
            Button button = new Button()
            {
                Margin = new Thickness(BasePropertyRow.DEFAULT_MARGIN),
                Content = parameters.Label,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };

            // Both bindings are always attached, with an empty path standing in when no path was
            // supplied.
            button[!Button.CommandProperty] = new Binding(parameters.BindingCommand ?? "");
            button[!InputElement.IsEnabledProperty] = new Binding(parameters.BindingIsEnabled ?? "");
            return new TemplateResult<Control>(button, null);
        };
    }
}
