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
            // rather than to nothing. Limits are bound only when a path is given, so the fixed
            // limits below are not overridden.
            spin[!SpinFrequencyEditor.ValueProperty] = new Binding(parameters.BindingEditValue ?? "");
            if (parameters.BindingMinValue != null)
                spin[!SpinFrequencyEditor.MinimumProperty] = new Binding(parameters.BindingMinValue);
            if (parameters.BindingMaxValue != null)
                spin[!SpinFrequencyEditor.MaximumProperty] = new Binding(parameters.BindingMaxValue);
            spin[!InputElement.IsEnabledProperty] = new Binding(parameters.BindingIsEnabled ?? "");

            // Without limits the editor spans the full double range.
            spin.Maximum = parameters.MaxValue ?? double.MaxValue;
            spin.Minimum = parameters.MinValue ?? double.MinValue;
            // Step falls back to 1 when no increment is given.
            spin.Increment = parameters.Increment ?? 1;

            return new TemplateResult<Control>(spin, null);
        };
    }
}
