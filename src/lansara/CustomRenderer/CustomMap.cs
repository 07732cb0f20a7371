using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace CustomRenderer
{
    /// <summary>
    /// Map whose pins are drawn by CustomMapRenderer; pins added since the map was last shown wait in NotYetAddedPins.
    /// </summary>
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; } = new List<CustomPin>();
        public List<CustomPin> NotYetAddedPins { get; } = new List<CustomPin>();

        public void AddCustomPin(CustomPin pin)
        {
            CustomPins.Add(pin);
            NotYetAddedPins.Add(pin);
        }
    }
}
