/*
 * Estimates a per-line height once, on the first size allocation, by dividing the editor's height
 * by its line count.
 */
using System;
using System.Linq;
using Xamarin.Forms;
namespace lansara.Pages
{
    public class MyEditor : Editor
    {
        bool sized;
        public double lineHeight;
        protected override void OnSizeAllocated(double width, double height)

        {
            if (!sized)
            {
                // For example, text "a\nb" at height 60 has one newline, so two lines and a
                // lineHeight of 30; later resizes keep that value.
                int lines = string.IsNullOrEmpty(Text) ? 0 : Text.Count(c => c == '\n');
                lineHeight = height / (lines + 1);
                sized = true;
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
