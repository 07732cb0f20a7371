/*
 * Platform contract for playing a click sound, reporting the outcome as a bool.
 */
namespace lansara.Utils
{
    public interface ISound
    {
        bool PlayClickSound();
    }
}
