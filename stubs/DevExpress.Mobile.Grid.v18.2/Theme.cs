// Stand-in for DevExpress.Mobile.DataGrid.Theme: the grid's theme settings, kept as set.
using System;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Theme
{
    public static class ThemeManager
    {
        public static string ThemeName { get; set; } = "Light";
        public static GridTheme Theme { get; } = new GridTheme();

        // Counts the refreshes asked for; the stand-in draws nothing, so the values set are read as they are.
        public static int RefreshCount { get; private set; }

        public static void RefreshTheme() => RefreshCount++;
    }

    public class GridTheme
    {
        public HeaderCustomizer HeaderCustomizer { get; } = new HeaderCustomizer();
        public CellCustomizer CellCustomizer { get; } = new CellCustomizer();
        public TotalSummaryCustomizer TotalSummaryCustomizer { get; } = new TotalSummaryCustomizer();
        public NewItemRowCustomizer NewItemRowCustomizer { get; } = new NewItemRowCustomizer();
    }

    public class HeaderCustomizer
    {
        public Color BackgroundColor { get; set; }
        public ThemeFontAttributes Font { get; set; }
    }

    public class CellCustomizer
    {
        public Color SelectionColor { get; set; }
        public ThemeFontAttributes Font { get; set; }
    }

    public class TotalSummaryCustomizer
    {
        public ThemeFontAttributes Font { get; set; }
    }

    public class NewItemRowCustomizer
    {
        public ThemeFontAttributes Font { get; set; }
    }

    public class ThemeFontAttributes
    {
        public ThemeFontAttributes(string fontFamily, double fontSize, FontAttributes fontAttributes, Color color)
        {
            FontFamily = fontFamily;
            FontSize = fontSize;
            FontAttributes = fontAttributes;
            Color = color;
        }

        public string FontFamily { get; }
        public double FontSize { get; }
        public FontAttributes FontAttributes { get; }
        public Color Color { get; }

        // The platform's size for a label when Xamarin.Forms is started, else Android's usual sizes.
        public static double FontSizeFromNamedSize(NamedSize size)
        {
            try
            {
                return Device.GetNamedSize(size, typeof(Label));
            }
            catch (InvalidOperationException)
            {
                // Device.PlatformServices is not set yet (Xamarin.Forms not started).
            }
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }
    }
}
