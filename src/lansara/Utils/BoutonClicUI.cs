/*
 * Greys out and disables a button while an action runs, and can also swap its text. The
 * constructor saves the original colour and text, and restore puts them back and re-enables the
 * button.
 */
using Xamarin.Forms;

namespace lansara.Utils
{
    class BoutonClicUI
    {
        Button mybutton;
        Color original_color;
        string original_text;

        /// <summary>
        /// This chains to the one-argument constructor first, so the button is already disabled
        /// before its text is saved and replaced.
        /// </summary>
        public BoutonClicUI(Button b, string changeText) : this(b)
        {
            original_text = mybutton.Text;
            mybutton.Text = changeText;
        }

        public BoutonClicUI(Button b)
        {
            mybutton = b;
            original_color = mybutton.BackgroundColor;
            mybutton.BackgroundColor = Color.FromRgb(200, 200, 200);
            mybutton.IsEnabled = false;
        }

        public void restore()
        {
            // original_text stays null when the one-argument constructor was used, so the text is
            // left unchanged.
            if (original_text != null)
                mybutton.Text = original_text;
            mybutton.BackgroundColor = original_color;
            mybutton.IsEnabled = true;
        }
    }
}
