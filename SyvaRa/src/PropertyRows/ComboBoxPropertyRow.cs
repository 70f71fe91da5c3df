/*
 * Builds a property row whose template creates a combo box bound to a value path and an items
 * path. It can optionally show or hide a null choice, either fixed through AllowNull or bound
 * through BindingAllowNull. It can also swap in placeholder text while the value is null, and
 * report a validation error for a null value. Each feature is wired only when its parameter is
 * set.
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

//ComboBox
public class ComboBoxPropertyRow : BasePropertyRow
{
    public struct Parameters
    {
        public string Caption;
        public string? BindingEditValue = null;
        public string? BindingItemSource = null;
        public string? BindingIsEnabled = null;
        /// <summary>
        /// The default format puts a leading space before the item text; TextNull handling below
        /// keeps the same leading space.
        /// </summary>
        public string DisplayFormatString = " {0}";
        public string DisplayMember = "Name";
        /// <summary>
        /// Null leaves the predefined select item at the editor's own default, while true or false
        /// sets it explicitly.
        /// </summary>
        public bool? AllowNull = null;
        public string? BindingAllowNull = null;
        public string? TextErrorNull = null;
        public string? TextNull = null;

        public Parameters(string caption)
        {
            Caption = caption;
        }
    }

    public ComboBoxPropertyRow(Parameters parameters)
    {
        Caption = parameters.Caption;
        DataTemplate = new DataTemplate();
        DataTemplate.Content = (IServiceProvider _) =>
        {
            // Компонент выбора
            ComboBoxEditor comboBox = new ComboBoxEditor()
            {
                DisplayFormatString = parameters.DisplayFormatString,
                DisplayMember = parameters.DisplayMember,
                Margin = new Thickness(BasePropertyRow.DEFAULT_MARGIN),
                ShowPredefinedSelectItem = parameters.AllowNull
            };

            comboBox[!BaseEditor.EditorValueProperty] = new Binding(parameters.BindingEditValue ?? "");
            comboBox[!ComboBoxEditor.ItemsSourceProperty] = new Binding(parameters.BindingItemSource ?? "");
            if (parameters.BindingAllowNull != null)
                comboBox[!ComboBoxEditor.ShowPredefinedSelectItemProperty] =
                    new Binding(parameters.BindingAllowNull);
            // Unlike the value and items bindings, the enabled binding is skipped entirely when no
            // path is given.
            if (parameters.BindingIsEnabled != null)
                comboBox[!InputElement.IsEnabledProperty] = new Binding(parameters.BindingIsEnabled);

            // Re-runs validation when the bound null-choice flag changes, so the null error
            // appears or clears without the value being edited.
            if (parameters.BindingAllowNull != null)
                comboBox.PropertyChanged += (_, args) =>
                {
                    if (args.Property == ComboBoxEditor.ShowPredefinedSelectItemProperty)
                        comboBox.DoValidate();
                };

            if (parameters.TextNull != null)
            {
                // With TextNull "None" the format starts as " None{0}"; the handler switches back
                // to the normal format once a value is chosen and restores the placeholder when
                // the value returns to null.
                comboBox.DisplayFormatString = " " + parameters.TextNull + "{0}";
                comboBox.EditorValueChanged += (_, args) =>
                {
                    if (args.NewValue != null)
                        comboBox.DisplayFormatString = parameters.DisplayFormatString;
                    else
                        comboBox.DisplayFormatString = " " + parameters.TextNull + "{0}";
                };
            }

            // The error handler is attached only when AllowNull is explicitly false and an error
            // text exists; it still checks the live flag, so a binding that turns the null choice
            // on suppresses the error.
            if (parameters.AllowNull.HasValue && parameters.TextErrorNull != null)
                if (!parameters.AllowNull.Value)
                {
                    comboBox.Validate += (_, args) =>
                    {
                        if (args.Value == null)
                            if (comboBox.ShowPredefinedSelectItem == false)
                                args.ErrorContent = parameters.TextErrorNull;
                    };
                }

            return new TemplateResult<Control>(comboBox, null);
        };
    }
}
