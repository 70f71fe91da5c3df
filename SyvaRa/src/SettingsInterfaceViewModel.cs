/*
 * View model for the interface settings page: it builds the lists of fonts, font sizes and themes,
 * and pushes the current choices into application-wide resources that styles read. Each generated
 * property-changed hook updates those resources at once and writes the new value into the
 * "interface" config section. Before SetConfig is called, config is null, so changes only touch
 * resources. SetConfig loads the saved values through the same properties, so their hooks fire and
 * write the values back to the section. Reset asks the user first and then restores the defaults
 * through the same properties.
 */
using System;
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Media;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Controls.Primitives;
using System.Threading.Tasks;
using SyvaRa.MessageBox;
using System.Diagnostics.CodeAnalysis;

namespace SyvaRa
{
    public partial class FontFamilyName : ObservableObject
    {
        /// <summary>
        /// The family used for resources; Name is only the caption shown in lists and saved to
        /// config.
        /// </summary>
        public readonly FontFamily FontFamily;

        [ObservableProperty]
        string _Name;

        public FontFamilyName(FontFamily fontFamily, string newName = "")
        {
            this.FontFamily = fontFamily;
            // An empty display name falls back to the family's own name. For example, (Inter,
            // "Avalonia Inter") shows "Avalonia Inter", while (Arial) shows "Arial".
            this.Name = string.Equals(newName, string.Empty)
                ? this.FontFamily.Name
                : newName;
        }
    }

    public partial class SettingsInterfaceViewModel : ObservableObject
    {
        private SectionMainConfig? config;

        [ObservableProperty]
        ObservableCollection<FontFamilyName> _FontsList;

        [ObservableProperty]
        FontFamilyName _SelectedFont;
        private FontFamilyName DefaultFont;

        [ObservableProperty]
        ObservableCollection<double> _FontSizesList;

        [ObservableProperty]
        double _SelectedFontSize;
        double DefaultFontSize = 12;

        [ObservableProperty]
        ObservableCollection<TypeThemeVariant> _ThemesList;

        [ObservableProperty]
        TypeThemeVariant _SelectedTheme;

        [ObservableProperty]
        bool _IsContrastText = true;

        [ObservableProperty]
        bool _IsSmallEditors;



        public const string nameSection = "interface";
        public const string keySelectTheme = "select_theme";
        public const string keyFont = "font";
        public const string keyFontSize = "fontSize";
        public const string keyIsContrastText = "contrastText";
        public const string keysIsSmallEditors = "smallEditors";

        public SettingsInterfaceViewModel()
        {
            // A placeholder default. It is replaced below by the matching system-font entry, so
            // the default is an item of FontsList that selection can match.
            DefaultFont = new FontFamilyName(new FontFamily("Tahoma"));

            /* Create list of fonts */
            FontsList = new ObservableCollection<FontFamilyName>();
            // Any failure while building the embedded Inter font is ignored, and the list then
            // starts with the system fonts.
            try
            {
                FontFamily? interFont = new FontFamily("avares://Avalonia.Fonts.Inter/Assets#Inter");
                if (interFont != null)
                {
                    FontsList.Add(new FontFamilyName(interFont, "Avalonia Inter"));
                }
            }
            catch
            {

            }
            foreach (var f in FontManager.Current.SystemFonts!)
            {
                FontFamilyName newFontFamily = new FontFamilyName(f);
                // When the system font equals the Tahoma family, that list entry becomes the
                // default, so Reset and fallbacks select an item from the list.
                if (f == DefaultFont.FontFamily)
                {
                    DefaultFont = newFontFamily;
                }
                FontsList.Add(newFontFamily);
            }

            if (SelectedFont == null)
            {
                SelectedFont = DefaultFont;
            }

            /* Create list of font sizes */
            FontSizesList = new ObservableCollection<double>() { 10, 12, 14 };
            SelectedFontSize = DefaultFontSize;
            
            /* Create list of themes */
            ThemesList = new ObservableCollection<TypeThemeVariant>() { TypeThemeVariant.Default, TypeThemeVariant.Light, TypeThemeVariant.Dark };
            SelectedTheme = TypeThemeVariant.Default;

            // Seeds the caption brush and the editor size resources from the initial values.
            UpdateCaptions();
            UpdateEditors();
        }

        [RelayCommand]
        private async Task Reset()
        {
            // Nothing changes unless the user confirms the yes/no question.
            bool reset = await MessageBoxWindow.ShowQuestion("Вы уверены, что хотите сбросить параметры настроек интерфейса?", "");
            if (!reset)
            { return; }

            SelectedFontSize = DefaultFontSize;
            SelectedFont = DefaultFont;
            SelectedTheme = TypeThemeVariant.Default;
            IsContrastText = true;
            IsSmallEditors = false;
        }

        /// <summary>
        /// Copies either the normal text brush or the watermark brush of the current theme into
        /// DefaultForegroundCaption. It must run again after a theme change, because the looked-up
        /// brush depends on ActualThemeVariant.
        /// </summary>
        void UpdateCaptions()
        {
            if (Application.Current?.Resources != null)
            {
                if (Application.Current.TryFindResource(
                    (this.IsContrastText ? "TextBoxForeground" : "TextBoxWatermarkBrush"),
                    Application.Current.ActualThemeVariant,
                    out object? res))
                {
                    var brush = res as SolidColorBrush;
                    if (brush != null)
                    {
                        Application.Current.Resources["DefaultForegroundCaption"] = brush;
                    }
                }
            }
        }

        void UpdateEditors()
        {
            if (Application.Current?.Resources != null)
            {
                // Editor height follows the font size. For example, size 12 gives 27 normally, or
                // 22 with small editors.
                Application.Current.Resources["DefaultHeightEditors"] = this.SelectedFontSize + (this.IsSmallEditors ? 10.0 : 15.0);
                Application.Current.Resources["DefaultMarginEditor"] = new Thickness(this.IsSmallEditors ? 1 : 2);

                Application.Current.Resources["DefaultPaddingPanel"] = this.IsSmallEditors
                    ? new Thickness(2)
                    : new Thickness(8, 6);
            }
        }

        public void SetConfig(MainConfig mainConfig)
        {
            // The section is kept, so later property changes are saved into it.
            this.config = mainConfig.AddSection(nameSection);

            var strTheme = config?.GetValue(keySelectTheme) ?? "";
            // Unknown or missing theme text leaves the current theme unchanged.
            switch (strTheme)
            {
                case "Default": SelectedTheme = TypeThemeVariant.Default; break;
                case "Light": SelectedTheme = TypeThemeVariant.Light; break;
                case "Dark": SelectedTheme = TypeThemeVariant.Dark; break;
                default: break;
            }

            // Cleared first so a failed lookup can be detected. The null fires
            // OnSelectedFontChanged, which sets the default family resource but saves nothing.
            SelectedFont = null;
            var fontName = config?.GetValue(keyFont) ?? "";
            if (keyFont != string.Empty)
            {
                foreach (var fo in this.FontsList)
                {
                    // Fonts are matched by display name; if names repeat, the last match wins.
                    if (fo.Name == fontName)
                    {
                        SelectedFont = fo;
                    }
                }
            }
            if (SelectedFont == null)
            {
                SelectedFont = DefaultFont;
            }

            var strFontSize = config?.GetValue(keyFontSize);
            // A missing or unparsable size falls back to 12. A missing or unparsable bool below
            // keeps its current value instead.
            if (double.TryParse(strFontSize, out double fontSize))
            {
                this.SelectedFontSize = fontSize;
            }
            else
            {
                SelectedFontSize = DefaultFontSize;
            }

            if (bool.TryParse(config?.GetValue(keyIsContrastText), out bool isContrast))
            {
                IsContrastText = isContrast;
            }

            if (bool.TryParse(config?.GetValue(keysIsSmallEditors), out bool isSmallEditors))
            {
                this.IsSmallEditors = isSmallEditors;
            }

            // Run again because properties set to unchanged values raise no change hooks.
            UpdateCaptions();
            UpdateEditors();
        }

        partial void OnSelectedFontChanged(FontFamilyName? value)
        {
            if (Application.Current?.Resources != null)
            {
                // A null selection still leaves a usable font resource by falling back to the
                // default family.
                Application.Current.Resources["DefaultFontFamily"] = value?.FontFamily ?? this.DefaultFont.FontFamily;
                if (value != null)
                {
                    config?.SetValue(keyFont, value.Name);
                }
            }
        }

        partial void OnSelectedFontSizeChanged(double value)
        {
            if (Application.Current?.Resources != null)
            {
                Application.Current.Resources["DefaultFontSize"] = value;
                // The icon size tracks the font size one to one.
                Application.Current.Resources["DefaultSizeIcon"] = this.SelectedFontSize;
                // The editor height depends on the font size, so it is recomputed here.
                UpdateEditors();
                config?.SetValue(keyFontSize, value.ToString());
            }
        }

        partial void OnSelectedThemeChanged(TypeThemeVariant value)
        {
            if (Application.Current != null)
            {
                // The theme is applied to the whole application. Its value is saved as text that
                // SetConfig matches by name.
                Application.Current.RequestedThemeVariant = value.Value;
            }

            var strTheme = value.Value?.ToString() ?? "";
            config?.SetValue(keySelectTheme, strTheme);

            // The caption brush is looked up again for the newly active theme.
            UpdateCaptions();
        }

        partial void OnIsContrastTextChanged(bool value)
        {
            UpdateCaptions();
            config?.SetValue(keyIsContrastText, value.ToString());
        }

        partial void OnIsSmallEditorsChanged(bool value)
        {
            this.UpdateEditors();
            // Saved as "True" or "False", which bool.TryParse in SetConfig reads back.
            config?.SetValue(keysIsSmallEditors, value.ToString());
        }
    }
}
