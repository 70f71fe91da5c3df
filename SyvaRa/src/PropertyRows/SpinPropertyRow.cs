/*
 * Builds a property-grid row whose template creates a numeric SpinEditor, bound to the paths named
 * in Parameters. Fixed limits, step, prefix and suffix come from the same struct. An optional
 * Validate handler flags one exact value with an error text. The struct is copied into the
 * constructor, and the template lambda captures that copy, so each editor it builds uses the
 * values passed at construction.
 */
using Eremex.AvaloniaUI.Controls.Editors;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Templates;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Controls.Templates;

namespace SyvaRa.PropertyRows;

public class SpinPropertyRow : BasePropertyRow
{
    /// <summary>
    /// Only Caption is set by the constructor, and every other field stays null until assigned. The
    /// template treats null as a request for its default.
    /// </summary>
    public struct Parameters
    {
        public string Caption;
        public string? Suffix;
        public string? Prefix;
        public string? BindingEditValue;
        public string? BindingMinValue;
        public string? BindingMaxValue;
        public string? BindingIsEnabled;
        public double? MinValue;
        public double? MaxValue;
        public double? Increment;
        /// <summary>
        /// Used only together with ErrorText. Setting just one of the two attaches no check.
        /// </summary>
        public double? ErrorValue;
        public string? ErrorText;

        public Parameters(string caption)
        {
            Caption = caption;
        }
    }

    public SpinPropertyRow(Parameters parameters)
    {
        Caption = parameters.Caption;
        DataTemplate = new DataTemplate();
        DataTemplate.Content = (IServiceProvider _) =>
        {
            var spin = new SpinEditor
            {
                Margin = new Thickness(DEFAULT_MARGIN),
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
 
            // An absent path yields an empty path, which binds to the data context itself. Limits are
            // bound only when a path is given, so the fixed limits below are not overridden.
            spin[!SpinEditor.EditorValueProperty] = new Binding(parameters.BindingEditValue ?? "");
            if (parameters.BindingMinValue != null)
                spin[!SpinEditor.MinimumProperty] = new Binding(parameters.BindingMinValue);
            if (parameters.BindingMaxValue != null)
                spin[!SpinEditor.MaximumProperty] = new Binding(parameters.BindingMaxValue);
            spin[!InputElement.IsEnabledProperty] = new Binding(parameters.BindingIsEnabled ?? "");

            // The nullable casts keep null as null, so the fallbacks still apply. With no limits
            // the range is the whole decimal range, and with no increment each step is 1.
            spin.Maximum = (decimal?)parameters.MaxValue ?? decimal.MaxValue;
            spin.Minimum = (decimal?)parameters.MinValue ?? decimal.MinValue;
            spin.Increment = (decimal?)parameters.Increment ?? 1; 
            spin.Suffix = parameters.Suffix ?? "";
            spin.Prefix = parameters.Prefix ?? "";

            if(parameters.ErrorText != null)
            {
                if(parameters.ErrorValue != null)
                {
                    spin.Validate += (s, e) =>
                    {
                        // A value that does not convert to double raises no error. The comparison
                        // is exact, so ErrorValue 0 flags an entered 0 but not 0.001.
                        if(Tools.ValueToDouble(e.Value, out var value))
                        {
                            if (value == parameters.ErrorValue)
                            {
                                e.ErrorContent = parameters.ErrorText;
                            }
                        }
                    };
                }    
            }

            return new TemplateResult<Control>(spin, null);
        };
    }
}
