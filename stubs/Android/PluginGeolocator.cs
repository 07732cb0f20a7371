// Stands in for Xam.Plugin.Geolocator: the device position, read from the setting LANSARA_POSITION ("lat,lon").
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(string message) : base(message) { }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> current = new Lazy<IGeolocator>(() => new Geolocator());
        public static IGeolocator Current => current.Value;
    }

    class Geolocator : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;

        // With no position set, the device has no fix and the request fails as location off does.
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            // Timeout, token and includeHeading are ignored here, whereas the plugin honours the
            // timeout and the cancellation.
            var setting = Environment.GetEnvironmentVariable("LANSARA_POSITION");
            if (string.IsNullOrWhiteSpace(setting))
                return Task.FromException<Position>(new GeolocationException("Position unavailable"));
            var parts = setting.Split(',');
            return Task.FromResult(new Position
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }
}
