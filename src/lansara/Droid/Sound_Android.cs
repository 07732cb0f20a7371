using Android.Content;
using Android.Media;
using Xamarin.Forms;
using lansara.Utils;

[assembly: Dependency(typeof(lansara.Droid.Sound_Android))]
namespace lansara.Droid
{
    class Sound_Android : ISound
    {
        public bool PlayClickSound()
        {
            // The system key click, played through the audio service of the Forms context.
            var audio = (AudioManager)Forms.Context.GetSystemService(Context.AudioService);
            audio.PlaySoundEffect(SoundEffect.KeyClick);
            return true;
        }
    }
}
