// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the data of a theme
// (colors, gradients, brushes, fonts, images, default values, device profiles).
using System;
using DecisionsFramework.Data.DataTypes;

namespace DecisionsFramework.ServiceLayer.Services.Theme
{
    public partial class ThemeData
    {
        public ThemeColor[] Colors { get; set; }
        public ThemeGradient[] Gradients { get; set; }
        public ThemeBrush[] Brushes { get; set; }
        public ThemeFont[] Fonts { get; set; }
        public ThemeImage[] Images { get; set; }
        public ThemeDefault[] Defaults { get; set; }
        public ThemeDeviceProfile DesktopDefaults { get; set; }
        public ThemeDeviceProfile MobileDefaults { get; set; }
        public ThemeDeviceProfile SlateDefaults { get; set; }
    }

    public partial class ThemeColor
    {
        public string Name { get; set; }
        public string Color { get; set; }
    }

    public enum ThemeGradientType
    {
        Solid,
        Linear,
        Color,
        LinearGradient,
        RadialGradient,
        ScriptBrush
    }

    public partial class ThemeGradientBreak
    {
        public double Offset { get; set; }
        public string Color { get; set; }
    }

    public partial class ThemeGradient
    {
        public string Name { get; set; }
        public ThemeGradientType GradientType { get; set; }
        public string Color { get; set; }
        public string StartPoint { get; set; }
        public string EndPoint { get; set; }
        public ThemeGradientBreak[] Gradients { get; set; }
    }

    /// <summary>A themed property of a control (Category.Control.Property) set to a color or a gradient.</summary>
    public partial class ThemeBrush
    {
        public string Category { get; set; }
        public string Control { get; set; }
        public string Property { get; set; }
        public string Color { get; set; }
        public string Gradient { get; set; }
    }

    public partial class ThemeFont
    {
        public string Name { get; set; }
        public string FontName { get; set; }
        public int Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public string Stretch { get; set; }
    }

    /// <summary>A font that also lays out a text block.</summary>
    public partial class ThemeLabel : ThemeFont
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public string Visibility { get; set; }
        public double Opacity { get; set; }
        public string Cursor { get; set; }
        public string Foreground { get; set; }
        public double LineHeight { get; set; }
        public string Text { get; set; }
        public bool Underlined { get; set; }
        public string TextWrapping { get; set; }
        public string TextAlignment { get; set; }
        public string TextTrimming { get; set; }
        public string VerticalAlignment { get; set; }
        public string HorizontalAlignment { get; set; }
    }

    public partial class ThemeImage
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }

    public partial class ThemeDefault
    {
        public string Name { get; set; }
        public double Value { get; set; }
    }

    public enum ThemeDefaultAction
    {
    }

    /// <summary>Portal defaults of one kind of device.</summary>
    public partial class ThemeDeviceProfile
    {
        public UISize PortalSize { get; set; }
        public bool UsePortalSizeDefault { get; set; }
        public bool ShowFolderTreeAtStartup { get; set; }
        public bool UseShowFolderTreeAtStartupDefault { get; set; }
        public string TopBarView { get; set; }
        public string HeaderView { get; set; }
        public string TreeView { get; set; }
        public double MenuSize { get; set; }
        public bool UseMenuSizeDefault { get; set; }
        public bool ShowMenuOnHover { get; set; }
        public bool UseShowMenuOnHoverDefault { get; set; }
        public ThemeDefaultAction ShowFolderByDefault { get; set; }
        public bool UseShowFolderByDefaultDefault { get; set; }
    }
}
