/*
 * Subclass of the Xamarin.Forms Image that adds no members of its own.
 */
using Xamarin.Forms;

namespace lansara.Pages
{
    public class MyImage : Image
    {
    }
}
