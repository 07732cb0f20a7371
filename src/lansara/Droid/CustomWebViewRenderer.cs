/*
 * Shows a file inside an Android WebView through the PDF.js viewer page in the app's assets. The
 * element's Uri is passed to the viewer as a file URL in the query string.
 */
using System;
using System.Net;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(lansara.Utils.CustomWebView), typeof(lansara.Droid.CustomWebViewRenderer))]

namespace lansara.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var customWebView = Element as lansara.Utils.CustomWebView;
                Control.Settings.AllowUniversalAccessFromFileURLs = true;

                string url = string.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", 
                                            string.Format("file:///{0}", WebUtility.UrlEncode(customWebView.Uri)));
                Control.LoadUrl(url);
            }
        }
    }
}
