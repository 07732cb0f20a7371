/*
 * Abstracts a platform-specific base location string; the Android version returns its asset
 * folder.
 */
namespace lansara.Utils
{
    public interface IBaseUrl
    {
        string Get();
    }
}
