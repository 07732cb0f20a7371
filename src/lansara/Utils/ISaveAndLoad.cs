/*
 * Platform contract for storing text and image bytes by file name and resolving an image's path.
 */
namespace lansara.Utils
{
    public interface ISaveAndLoad
    {
        void SaveText(string filename, string text);
        string LoadText(string filename);
        void SaveImage(string filename, byte[] buffer);
        string GetImagePath(string filename);
    }
}
