using Avalonia.Layout;
using Avalonia.Markup.Xaml.Templates;
using Avalonia;
using Avalonia.Controls;
using SyvaRa.Editors;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Controls.Templates;

namespace SyvaRa.PropertyRows;

/// <summary>
/// Property-grid row whose template builds a new SpinFrequencyEditor each time it is applied, bound
/// to the row's data context.
/// </summary>
public class SpinFrequencyPropertyRow : BasePropertyRow
{
    public struct Parameters
    {
        public string Caption;
        public string? BindingEditValue;
        public string? BindingMinValue;
        public string? BindingMaxValue;
        public string? BindingIsEnabled;
        public double? MinValue;
        public double? MaxValue;
        public double? Increment;

        public Parameters(string caption)
        {
            Caption = caption;
        }
    }

    public SpinFrequencyPropertyRow(Parameters parameters)
    {
        Caption = parameters.Caption;
        DataTemplate = new DataTemplate();
        DataTemplate.Content = (IServiceProvider _) =>
        {
            var spin = new SpinFrequencyEditor
            {
                Margin = new Thickness(DEFAULT_MARGIN),
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            };

            // A missing path becomes an empty binding path, which binds to the whole data context
            // rather than to nothing.
            spin[!SpinFrequencyEditor.ValueProperty] = new Binding(parameters.BindingEditValue ?? "");
            spin[!SpinFrequencyEditor.MinimumProperty] = new Binding(parameters.BindingMinValue ?? "");
            spin[!SpinFrequencyEditor.MaximumProperty] = new Binding(parameters.BindingMaxValue ?? "");
            spin[!InputElement.IsEnabledProperty] = new Binding(parameters.BindingIsEnabled ?? "");

            // Limits are assigned after the bindings; a binding that later delivers a value can
            // override them. Without limits the editor spans the full double range.
            spin.Maximum = parameters.MaxValue ?? double.MaxValue;
            spin.Minimum = parameters.MinValue ?? double.MinValue;
            // Step falls back to 1 when no increment is given.
            spin.Increment = parameters.Increment ?? 1;

            return new TemplateResult<Control>(spin, null);
        };
    }
}
