/*
 * Plain data holder for one list entry: display and detail text, an image source and two telephone
 * strings.
 */
using Java.Interop;

namespace lansara.Pages
{
    public class ListItem
    {
        public string display { get; set; }
        public string detail { get; set; }
        public Xamarin.Forms.ImageSource OptikalImageSource { get; set; }
        public string Telephone1 { get; set; }
        public string Telephone2 { get; set; }
    }
}
