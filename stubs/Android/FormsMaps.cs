// Stands in for Xamarin.Forms.Maps and Xamarin.Forms.Maps.Android: map element, pins, regions, reverse geocoding over
// the towns of La Réunion, and the map renderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// This stub ignores the activity and bundle and only registers the map renderer, while the
        /// real Init also uses them to set up the Google Play services maps.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            Registrar.Registered.Register(typeof(Map), typeof(MapRenderer));
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public double Kilometers => Meters / 1000;
        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        const double MetersPerDegree = 111320;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromMeters(LatitudeDegrees / 2 * MetersPerDegree);

        // The span holds the circle of that radius: twice the radius in degrees each way.
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) =>
            new MapSpan(center, 2 * radius.Meters / MetersPerDegree,
                2 * radius.Meters / (MetersPerDegree * Math.Cos(center.Latitude * Math.PI / 180)));
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Address { get; set; }
        public string Label { get; set; }
        public event EventHandler Clicked;

        // A tap on the pin's marker.
        public void SendMarkerClick() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        MapSpan visibleRegion;

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public MapSpan VisibleRegion
        {
            get => visibleRegion;
            private set { visibleRegion = value; OnPropertyChanged(); }
        }

        // The stand-in map moves at once, so the region shown becomes the one asked for.
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }

    public class Geocoder
    {
        // Towns of La Réunion: name, postcode, latitude, longitude of the town hall.
        static readonly string[] Places =
        {
            "Saint-Denis;97400;-20.8823;55.4504", "Sainte-Marie;97438;-20.8969;55.5494", "Sainte-Suzanne;97441;-20.9062;55.6069",
            "Saint-André;97440;-20.9633;55.6503", "Bras-Panon;97412;-21.0014;55.6772", "Saint-Benoît;97470;-21.0339;55.7128",
            "Sainte-Rose;97439;-21.1289;55.7956", "Saint-Philippe;97442;-21.3586;55.7675", "Saint-Joseph;97480;-21.3778;55.6192",
            "Petite-Île;97429;-21.3539;55.5650", "Saint-Pierre;97410;-21.3393;55.4781", "Le Tampon;97430;-21.2781;55.5175",
            "Entre-Deux;97414;-21.2467;55.4717", "Saint-Louis;97450;-21.2861;55.4111", "L'Étang-Salé;97427;-21.2650;55.3656",
            "Les Avirons;97425;-21.2408;55.3392", "Saint-Leu;97436;-21.1706;55.2886", "Les Trois-Bassins;97426;-21.1044;55.2986",
            "Saint-Paul;97460;-21.0097;55.2697", "Le Port;97420;-20.9372;55.2919", "La Possession;97419;-20.9253;55.3358",
            "Salazie;97433;-21.0275;55.5394", "Cilaos;97413;-21.1353;55.4714", "La Plaine-des-Palmistes;97431;-21.1361;55.6278",
        };

        const double MaxKilometers = 50;

        // The nearest town (within 50 km; further out at sea there is no address) gives the address lines.
        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position) => Task.Run(() =>
        {
            var nearest = Places.Select(p => p.Split(';'))
                .Select(f => (Name: f[0], Postcode: f[1], Km: Kilometers(position, double.Parse(f[2], CultureInfo.InvariantCulture), double.Parse(f[3], CultureInfo.InvariantCulture))))
                .OrderBy(p => p.Km).First();
            return nearest.Km > MaxKilometers ? Enumerable.Empty<string>() : new[] { $"Hôtel de ville\n{nearest.Name}\n{nearest.Postcode} La Réunion" };
        });

        static double Kilometers(Position a, double latitude, double longitude)
        {
            double rad = Math.PI / 180, dLat = (latitude - a.Latitude) * rad, dLon = (longitude - a.Longitude) * rad;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a.Latitude * rad) * Math.Cos(latitude * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(h));
        }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        public MapRenderer(global::Android.Content.Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new MapView(Context));
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap) => OnMapReady(googleMap);

        /// <summary>
        /// Empty here, and this renderer never calls GetMapAsync itself; the real renderer requests
        /// the map when it creates the MapView, and its OnMapReady sets up the map and its pins.
        /// </summary>
        protected virtual void OnMapReady(GoogleMap map) { }
    }
}
