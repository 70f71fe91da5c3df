/*
 * Describes one property row as a caption plus an Avalonia DataTemplate; the constructors either
 * take a ready template, wrap a factory function as the template's Content, or start with an empty
 * template and caption that subclasses then replace.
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

public class BasePropertyRow
{
    public static int DEFAULT_MARGIN = 2;
    public DataTemplate DataTemplate { get; set; }
    public string Caption { get; set; }

    public BasePropertyRow()
    {
        this.DataTemplate = new DataTemplate();
        this.Caption = "";
    }

    public BasePropertyRow(string caption, DataTemplate dataTemplate)
    {
        this.DataTemplate = dataTemplate;
        this.Caption = caption;
    }

    public BasePropertyRow(string caption, Func<IServiceProvider, object> func)
    {
        // The factory is called each time the template builds, so every built row gets fresh
        // controls.
        this.DataTemplate = new DataTemplate() { Content = func };
        this.Caption = caption;
    }
}
