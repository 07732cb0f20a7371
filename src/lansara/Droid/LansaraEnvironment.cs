/*
 * Gives the path of the device's public Downloads directory in two ways. The settable property is
 * captured once when the object is built. The static method reads the path again on every call.
 */
using System;

using Xamarin.Forms;
using Android.OS;

namespace lansara.Droid
{
    public class LansaraEnvironment
    {
        public string ExternalStoragePublicDirectory { get; set;}


        public LansaraEnvironment()
        {
            ExternalStoragePublicDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;
        }

        public static string GetExternalStoragePublicDirectoryPath()
        {
            return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;            
        }
    }
}
