/*
 * Supplies the Android base URL, which points at the app's bundled asset folder.
 */
using Android.Content;
using Xamarin.Forms;
using lansara.Utils;

namespace lansara.Droid
{
    class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
