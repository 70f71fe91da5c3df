/*
 * A content control that holds a header string and two collapse flags as Avalonia styled
 * properties, so markup, styles and bindings can set them. The CLR properties only forward to
 * GetValue and SetValue, and the constructor loads the paired markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Metadata;

namespace SyvaRa
{
    public partial class HeaderPanelView : ContentControl
    {
        /// <summary>
        /// Registered without a default value, so Header is null until something sets it.
        /// </summary>
        public static readonly StyledProperty<string> HeaderProperty =
        AvaloniaProperty.Register<HeaderPanelView, string>(nameof(Header));

        public static readonly StyledProperty<bool> IsCollapsedProperty =
            AvaloniaProperty.Register<HeaderPanelView, bool>(nameof(IsCollapsed));

        /// <summary>
        /// AllowCollapse starts as true, while IsCollapsed keeps the bool default of false.
        /// </summary>
        public static readonly StyledProperty<bool> AllowCollapseProperty =
            AvaloniaProperty.Register<HeaderPanelView, bool>(nameof(AllowCollapse), defaultValue: true);

        public string Header  // ← ИМЯ СВОЙСТВА ДОЛЖНО СОВПАДАТЬ!
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool IsCollapsed
        {
            get => GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }

        public bool AllowCollapse
        {
            get => GetValue(AllowCollapseProperty);
            set => SetValue(AllowCollapseProperty, value);
        }

        public HeaderPanelView()
        {
            InitializeComponent();
        }
    }
}
