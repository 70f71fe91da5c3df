/*
 * A reusable Avalonia control that lists GeneratorInfo entries and exposes two width values for
 * its XAML layout to use. The constructor gives each instance its own empty list, builds the
 * visual tree, and then keeps the inner items control pointed at whichever collection
 * GeneratorsInfo holds.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using System.Collections.ObjectModel;

namespace SyvaRa;

public partial class SelectEnableGenerators : UserControl
{
    public static readonly StyledProperty<double> WidthSetValueProperty =
      AvaloniaProperty.Register<SelectEnableGenerators, double>(nameof(WidthSetValue), defaultValue: 200);

    public double WidthSetValue
    {
        get => GetValue(WidthSetValueProperty);
        set => SetValue(WidthSetValueProperty, value);
    }

    public static readonly StyledProperty<double> WidthLabelProperty =
      AvaloniaProperty.Register<SelectEnableGenerators, double>(nameof(WidthLabel), defaultValue: 60);

    public double WidthLabel
    {
        get => GetValue(WidthLabelProperty);
        set => SetValue(WidthLabelProperty, value);
    }

    public static readonly StyledProperty<ObservableCollection<GeneratorInfo>> GeneratorsInfoProperty =
      AvaloniaProperty.Register<SelectEnableGenerators, ObservableCollection<GeneratorInfo>>(nameof(GeneratorsInfo), defaultValue: new ObservableCollection<GeneratorInfo>());

    public ObservableCollection<GeneratorInfo> GeneratorsInfo
    {
        get => GetValue(GeneratorsInfoProperty);
        set => SetValue(GeneratorsInfoProperty, value);
    }

    public SelectEnableGenerators()
    {
        // Replaces the registered default, which is one collection instance shared by every
        // control that never sets the property.
        this.GeneratorsInfo = new ObservableCollection<GeneratorInfo>();
        // Must run before the next line because it creates the named itemsControl field.
        InitializeComponent();
        itemsControl.ItemsSource = this.GeneratorsInfo;
        // Whenever GeneratorsInfo is reassigned, the list switches to the new collection rather
        // than copying its items.
        this.GetObservable(GeneratorsInfoProperty).Subscribe(value => { itemsControl.ItemsSource = value; });
    }
}
