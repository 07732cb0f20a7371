// Stands in for Google Play services maps (Android.Gms.Maps): a map that keeps and prints its markers.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Platform.Android;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoContents(Marker marker);
            Android.Views.View GetInfoWindow(Marker marker);
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }
            public bool Handled { get; set; }
            public Marker Marker { get; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        internal GoogleMap() { }

        /// <summary>
        /// The real GoogleMap has no public marker list; this stub keeps each added marker here
        /// until Clear.
        /// </summary>
        public List<Marker> Markers { get; } = new List<Marker>();
        IInfoWindowAdapter infoWindowAdapter;

        /// <summary>
        /// The adapter is stored but never called, so no info window is built, unlike on the real
        /// map.
        /// </summary>
        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => infoWindowAdapter = adapter;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options.Position, options.Title, options.Snippet, options.Icon?.Hue ?? BitmapDescriptorFactory.HueRed);
            Markers.Add(marker);
            // The printed line is output of this stub only; the real map draws the marker instead.
            AndroidHost.Print(string.Format(CultureInfo.InvariantCulture, "Marker {0},{1} {2} | {3} hue={4}",
                marker.Position.Latitude, marker.Position.Longitude, marker.Title, marker.Snippet, marker.Hue));
            return marker;
        }

        public void Clear() => Markers.Clear();
    }

    public class MapView : Android.Views.View
    {
        GoogleMap map;

        public MapView(Android.Content.Context context) : base(context) { }

        // The map is handed over later on the UI thread, as Google Play services does.
        public void GetMapAsync(IOnMapReadyCallback callback) => AndroidHost.Post(() => callback.OnMapReady(map ??= new GoogleMap()));
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(float hue) { Hue = hue; }
        public float Hue { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueRed = 0f, HueGreen = 120f, HueAzure = 210f, HueBlue = 240f;
        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor(hue);
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(LatLng position, string title, string snippet, float hue) { Position = position; Title = title; Snippet = snippet; Hue = hue; }
        public LatLng Position { get; }
        public string Title { get; }
        public string Snippet { get; }
        public float Hue { get; }
    }
}
