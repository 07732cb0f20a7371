using DevExpress.Mobile.DataGrid.Localization;
using lansara.Pages;
using lansara.Utils;
using Xamarin.Forms;

namespace lansara
{
    /// <summary>
    /// The Forms application: French grid texts, then the splash screen that updates the
    /// reference data before the sign-in page.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            GridLocalizer.Active = new SolverenGridLocalizer();
            MainPage = new SplashScreen();
        }
    }
}
