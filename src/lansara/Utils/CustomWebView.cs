/*
 * WebView subclass that adds a bindable string property, Uri, stored through UriProperty, so
 * bindings and styles in XAML can set it.
 */
using System;
using Xamarin.Forms;
namespace lansara.Utils
{
    public class CustomWebView : WebView
    {
        // Property url

        public static readonly BindableProperty UriProperty = BindableProperty.Create(
              propertyName: "Uri",
              returnType: typeof(string),
              declaringType: typeof(CustomWebView),
              defaultValue: default(string));

        /// <summary>
        /// This CLR wrapper only reads and writes the bindable value, which defaults to null.
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
