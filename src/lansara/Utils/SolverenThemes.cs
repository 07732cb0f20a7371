/*
 * Applies a light DevExpress grid theme: a blue header with white Verdana text, a pale blue
 * selection colour, and black Verdana in cells, total summary and new-item rows. Fonts are Small
 * on phones and Default on every other idiom. RefreshTheme runs last so that all the settings made
 * on the theme take effect together.
 */
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;

namespace lansara.Utils
{
    class SolverenThemes
    {
        public static void SetTheme()
        {
            NamedSize sizeFont = (Device.Idiom == TargetIdiom.Phone) ? NamedSize.Small : NamedSize.Default;
            ThemeManager.ThemeName = "Light";
            ThemeManager.Theme.HeaderCustomizer.BackgroundColor = Color.FromHex("#45B4E9");
            ThemeFontAttributes fontHeaderAttribute = new ThemeFontAttributes("Verdana", ThemeFontAttributes.FontSizeFromNamedSize(sizeFont), FontAttributes.None, Color.White);
            ThemeManager.Theme.HeaderCustomizer.Font = fontHeaderAttribute;
            ThemeManager.Theme.CellCustomizer.SelectionColor = Color.FromRgb(186, 220, 225);
            ThemeFontAttributes fontItemsAttribute = new ThemeFontAttributes("Verdana", ThemeFontAttributes.FontSizeFromNamedSize(sizeFont), FontAttributes.None, Color.Black);
            ThemeManager.Theme.CellCustomizer.Font = fontItemsAttribute;
            ThemeFontAttributes totalSummaryFontAttribute = new ThemeFontAttributes("Verdana", ThemeFontAttributes.FontSizeFromNamedSize(sizeFont), FontAttributes.None, Color.Black);
            ThemeManager.Theme.TotalSummaryCustomizer.Font = totalSummaryFontAttribute;
            // The new-item row shares the total-summary font object.
            ThemeManager.Theme.NewItemRowCustomizer.Font = totalSummaryFontAttribute;
            ThemeManager.RefreshTheme();

        }
    }
}
