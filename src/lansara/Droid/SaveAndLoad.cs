/*
 * Android implementation of ISaveAndLoad, registered with the Xamarin.Forms DependencyService so
 * shared code can resolve it. Every method joins the given file name onto the app's Personal
 * folder, so data saved here is read back from the same place by name alone.
 */
using lansara.Utils;
using System;
using System.IO;
using Environment = System.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(lansara.Droid.SaveAndLoad))]

namespace lansara.Droid
{
    public class SaveAndLoad : ISaveAndLoad
    {
        public void SaveText(string filename, string text)
        {
            var documentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename);

            // Replaces any existing file of the same name; nothing is appended.
            File.WriteAllText(filePath, text);
        }

        public string LoadText(string filename)
        {
            var documentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename);

            // Throws if nothing was saved under this name yet, so callers must handle a missing
            // file.
            return File.ReadAllText(filePath);
        }

        public void SaveImage(string filename, byte[] buffer)
        {
            var documentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename);

            File.WriteAllBytes(filePath, buffer);
        }
        /// <summary>
        /// Not declared on ISaveAndLoad, so callers holding only the interface cannot reach it.
        /// </summary>
        public byte[] LoadImage(string filename)
        {
            var documentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename);

            return File.ReadAllBytes(filePath);
        }

        public string GetImagePath(string filename)
        {
            var documentsPath = System.Environment.GetFolderPath(
                Environment.SpecialFolder.Personal);

            return Path.Combine(documentsPath, filename);
        }
    }
}
