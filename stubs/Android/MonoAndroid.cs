// Stands in for Mono.Android (the Android.* and Java.* bindings): the members the app calls, doing plain work.
using System;
using Xamarin.Forms.Platform.Android;

namespace Java.Lang
{
    public class Object { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }
}

namespace Java.Util { static class Namespace { } }
namespace Java.Interop { static class Namespace { } }
namespace Android.Telephony { static class Namespace { } }
namespace Android.Provider { static class Namespace { } }
namespace Android.Preferences { static class Namespace { } }
namespace Android.Widget { static class Namespace { } }
namespace Android.Content.Res { static class Namespace { } }

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        // No library resources are merged here, so the app's resource ids need no renumbering.
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        // External storage is the folder HOME/sdcard.
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "sdcard", type);
            // Android leaves this public directory possibly absent, but this stub always creates
            // it.
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        Android.Media.AudioManager audio;

        /// <summary>
        /// Only the audio service is known; any other name gives null here, while Android returns
        /// its system services.
        /// </summary>
        public virtual object GetSystemService(string name) => name == AudioService ? audio ??= new Android.Media.AudioManager() : null;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        internal void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}

namespace Android.Media
{
    public enum SoundEffect { KeyClick = 0 }

    public class AudioManager : Java.Lang.Object
    {
        internal AudioManager() { }
        /// <summary>
        /// This prints instead of playing a sound, and it ignores the effect type.
        /// </summary>
        public void PlaySoundEffect(SoundEffect effectType) => AndroidHost.Print("click");
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { Context = context; }
        public Android.Content.Context Context { get; }
        protected virtual void OnVisibilityChanged(View changedView, [Android.Runtime.GeneratedEnum] ViewStates visibility) { }
        internal void DispatchVisibilityChanged(View changedView, ViewStates visibility) => OnVisibilityChanged(changedView, visibility);
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }

        /// <summary>
        /// This only records the URL and prints it with the file checks; nothing is fetched or
        /// rendered as a real WebView would.
        /// </summary>
        public virtual void LoadUrl(string url)
        {
            Url = url;
            AndroidHost.Print("LoadUrl " + url + Fichiers(url));
        }

        // As on Android, file:///android_asset/<path> is <path> in the app's Assets folder (here the one beside the
        // app's assembly); the page's file= parameter names the document it opens. Says whether each exists.
        static string Fichiers(string url)
        {
            const string assets = "file:///android_asset/";
            string texte = "", requete = url.Contains('?') ? url.Substring(url.IndexOf('?') + 1) : "";
            if (url.StartsWith(assets))
            {
                string page = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Xamarin.Forms.Application.Current.GetType().Assembly.Location),
                    "Assets", System.Net.WebUtility.UrlDecode(url.Split('?')[0].Substring(assets.Length)));
                texte += " | page " + (System.IO.File.Exists(page) ? "found: " : "missing: ") + page;
            }
            foreach (string parametre in requete.Split('&'))
                if (parametre.StartsWith("file="))
                {
                    string fichier = System.Net.WebUtility.UrlDecode(parametre.Substring("file=".Length));
                    if (fichier.StartsWith("file://")) fichier = System.IO.Path.GetFullPath(fichier.Substring("file://".Length));
                    texte += " | file " + (System.IO.File.Exists(fichier) ? "found: " : "missing: ") + fichier;
                }
            return texte;
        }
    }
}
