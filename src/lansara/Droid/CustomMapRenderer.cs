/*
 * Draws custom pins as Google Maps markers for the CustomMap element on Android. When the element
 * is attached, the renderer keeps the element and its CustomPins list and asks the native map view
 * for its GoogleMap asynchronously. OnMapReady stores that map and registers this class as its
 * info window adapter. On the first VisibleRegion property change the map is cleared and every
 * custom pin is drawn. Pins queued in the element's NotYetAddedPins are drawn and the queue is
 * emptied on each visibility change. addMarker builds the marker for one pin, and its colour
 * depends on the pin type.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System;
using System.ComponentModel;
using Android.Views;

[assembly: ExportRenderer(typeof(CustomRenderer.CustomMap), typeof(lansara.Droid.CustomMapRenderer))]

namespace lansara.Droid
{
    public class CustomMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter
    {
        GoogleMap _map;
        /// <summary>
        /// Holds the element's own list rather than a copy, so pins added to CustomPins before the
        /// first draw are still drawn.
        /// </summary>
        List<CustomRenderer.CustomPin> _customPins;
        CustomRenderer.CustomMap _myMap;
        /// <summary>
        /// Set after the first full draw so that later VisibleRegion changes do not clear the map
        /// and redraw every pin.
        /// </summary>
        bool _isDrawn;

        public CustomMapRenderer(Context context) : base(context)
        {           
        }    

        protected override void OnVisibilityChanged(Android.Views.View changedView, [Android.Runtime.GeneratedEnum] ViewStates visibility)
        {
            // Each queued pin goes through addMarker. If the GoogleMap is not ready yet, addMarker
            // drops each pin, and the Clear below still empties the queue.
            foreach (var pin in _myMap.NotYetAddedPins)
            {
                this.addMarker(pin);
            }
            // Clearing the queue stops the same pins from being added again on the next visibility
            // change.
            _myMap.NotYetAddedPins.Clear();
            base.OnVisibilityChanged(changedView, visibility);
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // The cast relies on the ExportRenderer attribute, which pairs this renderer only
                // with CustomRenderer.CustomMap elements.
                _myMap = ((CustomRenderer.CustomMap)e.NewElement);
                _customPins = _myMap.CustomPins;
                // The map arrives later through OnMapReady. Until then _map is null, so addMarker
                // and Clear do nothing.
                Control.GetMapAsync(this);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only the first VisibleRegion change gets past this check. Clearing first makes sure
            // no marker is shown twice before all custom pins are drawn.
            if (e.PropertyName.Equals("VisibleRegion") && !_isDrawn)
            {
                _map?.Clear();
                foreach (var pin in _customPins)
                {
                    this.addMarker(pin);
                }
                _isDrawn = true;
            }
        }

        public void addMarker(CustomRenderer.CustomPin pin)
        {
            var marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Pin.Position.Latitude, pin.Pin.Position.Longitude));
            marker.SetTitle(pin.Pin.Label);
            marker.SetSnippet(pin.Pin.Address);
            // Type 1 gives an azure marker, 2 green and 3 blue. Any other value, such as 0 or 5,
            // falls to the default red.
            switch (pin.type)
            {
                case 1:
                    marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueAzure));
                    break;
                case 2:
                    marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueGreen));
                    break;
                case 3:
                    marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueBlue));
                    break;
                default:
                    marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueRed));
                    break;
            }           
            // With no map yet, the built options are thrown away and no marker is recorded for
            // later.
            _map?.AddMarker(marker);
        }

        protected override void OnMapReady(GoogleMap googleMap)
        {
            base.OnMapReady(googleMap);
            _map = googleMap;
            // Both adapter methods return null, so Google Maps falls back to its default info
            // window, which shows the marker title (pin label) and snippet (pin address).
            _map.SetInfoWindowAdapter(this);
        }

        void Map_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // Writes only the sender's type to the console.
            System.Console.WriteLine("Map_MarkerClick : " + sender.GetType() + " / " );
        }

        Android.Views.View GoogleMap.IInfoWindowAdapter.GetInfoContents(Marker marker)
        {
            return null;
        }

        Android.Views.View GoogleMap.IInfoWindowAdapter.GetInfoWindow(Marker marker)
        {
            return null;

        }

        void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            System.Console.WriteLine("OnInfoWindowClick " + sender.GetType());
        }
    }
}
