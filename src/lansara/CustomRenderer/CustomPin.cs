using Xamarin.Forms.Maps;

namespace CustomRenderer
{
    /// <summary>
    /// A map pin with its kind (1, 2 or 3, which gives the marker colour), direct billing and professional.
    /// </summary>
    public class CustomPin
    {
        public Pin Pin { get; set; }
        public int type { get; set; }
        public bool tierspayant { get; set; }
        public int IdProSante { get; set; }
    }
}
