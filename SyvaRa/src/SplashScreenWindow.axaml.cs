/*
 * Splash window that exposes name, version, year and theme-flag styled properties for bindings to
 * read. Its constructor replaces the year and version defaults with the current year and the entry
 * assembly's version. It also records whether the actual theme variant is light.
 */
using System;
using System.Reflection;
using Avalonia;
using Avalonia.Styling;
using Eremex.AvaloniaUI.Controls.Common;

namespace SyvaRa;
using Avalonia.Markup.Xaml;

public partial class SplashScreenWindow : MxWindow
{
    public static readonly StyledProperty<string> NameComplexProperty =
        AvaloniaProperty.Register<SplashScreenWindow, string>(nameof(NameComplex), "ПАРНАС");
    
    public string NameComplex
    {
        get => GetValue(NameComplexProperty);
        set => SetValue(NameComplexProperty, value);
    }
    
    public static readonly StyledProperty<string> VersionProperty =
        AvaloniaProperty.Register<SplashScreenWindow, string>(nameof(Version), "1.0");
    
    public string Version
    {
        get => GetValue(VersionProperty);
        set => SetValue(VersionProperty, value);
    }
    
    public static readonly StyledProperty<string> YearProperty =
        AvaloniaProperty.Register<SplashScreenWindow, string>(nameof(Year), "2024");
    
    public string Year
    {
        get => GetValue(YearProperty);
        set => SetValue(YearProperty, value);
    }
    
    public static readonly StyledProperty<bool> IsLightThemeProperty =
        AvaloniaProperty.Register<SplashScreenWindow, bool>(nameof(IsLightTheme));
    
    public bool IsLightTheme
    {
        get => GetValue(IsLightThemeProperty);
        set => SetValue(IsLightThemeProperty, value);
    }

    public SplashScreenWindow()
    {
        InitializeComponent();
        // Overwrites the registered default, so the year shown follows the system clock.
        Year = DateTime.Now.Year.ToString();
        // When no entry assembly is available the Version property keeps its registered default
        // "1.0".
        if (Assembly.GetEntryAssembly() != null && Assembly.GetEntryAssembly().GetName() != null)
        {
            Version = Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
        // Read once during construction, so a later theme change does not update IsLightTheme.
        IsLightTheme = ActualThemeVariant == ThemeVariant.Light;
    }
}
