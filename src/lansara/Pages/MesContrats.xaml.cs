/*
 * Holds one contract's display data, mostly as strings. The read flag and the guarantee image are
 * the exceptions, and readcolor derives a colour string from the flag.
 */
using lansara.Utils;
using System.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DataAccess;

namespace lansara.Pages
{
    internal class ContratVisuel
    {
        public string id_adhesion { get; set; }
        public string subtitle { get; set; }
        public bool read { get; set; }
        public string date { get; set; }
        /// <summary>
        /// Returns white when read is true and the other colour otherwise, recomputed on each get.
        /// </summary>
        public string readcolor { get { if (read) return "#FFFFFF"; else return "#45B4E9"; } }
        public string contrat_code { get; set; }
        public string contrat_libelle { get; set; }
        public string contrat_type { get; set; }
        public string contrat_date_ouverture { get; set; }
        public string contrat_date_fin { get; set; }
        public string contrat_suspension { get; set; }
        public string beneficiaires { get; set; }
        public ImageSource image_garantie { get; set; }
    }
}
