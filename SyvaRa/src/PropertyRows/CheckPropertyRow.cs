/*
 * Builds a property row whose template creates a centred check editor, binding its editor value
 * and enabled state to the paths given in the parameters.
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

//Галочка
public class CheckPropertyRow : BasePropertyRow
{
    /// <summary>
    /// Only Caption is set by the constructor; both binding paths stay null unless assigned.
    /// </summary>
    public struct Parameters
    {
        public string Caption;
        public string? BindingEditValue = null;
        public string? BindingIsEnabled = null;

        public Parameters(string caption)
        {
            Caption = caption;
        }
    }

    public CheckPropertyRow(Parameters parameters)
    {
        Caption = parameters.Caption;
        this.DataTemplate = new DataTemplate();
        this.DataTemplate.Content = (IServiceProvider _) =>
        {
            // Компонент выбора
            CheckEditor checkEditor = new()
            {
                Margin = new Thickness(BasePropertyRow.DEFAULT_MARGIN),
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };

            // The value binding links the check state to the data context path; a null path falls
            // back to an empty one, like the enabled binding below.
            checkEditor[!BaseEditor.EditorValueProperty] = new Binding(parameters.BindingEditValue ?? "");
            checkEditor[!InputElement.IsEnabledProperty] = new Binding(parameters.BindingIsEnabled ?? "");
            return new TemplateResult<Control>(checkEditor, null);
        };
    }
}
