/*
 * Launcher activity that starts the Forms app. It initialises DevExpress, Xamarin.Forms and Forms
 * Maps, then loads lansara.App. Because ConfigurationChanges lists screen size and orientation,
 * rotating the device does not recreate the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Auth;

using DevExpress.Mobile.Core.Configuration;

namespace lansara.Droid
{
    [Activity(Label = "LANSARA Espace client", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The libraries are set up before LoadApplication so that the App's pages and map
            // renderers find them ready.
            DevExpress.Mobile.Forms.Init();

            Forms.Init(this, bundle);
            global::Xamarin.FormsMaps.Init(this, bundle);

            LoadApplication(new lansara.App());
        }
    }
}
