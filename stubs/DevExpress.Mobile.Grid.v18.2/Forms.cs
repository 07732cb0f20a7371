// Stand-in for DevExpress.Mobile.Forms (the grid's start call) and the namespaces the app names in usings.
namespace DevExpress.Mobile
{
    public static class Forms
    {
        // Called by the Android head before Xamarin.Forms starts; records that the grid library is ready.
        public static void Init()
        {
            Core.Configuration.GridConfiguration.Initialized = true;
        }
    }
}

namespace DevExpress.Mobile.Core.Configuration
{
    internal static class GridConfiguration
    {
        internal static bool Initialized;
    }
}

namespace DevExpress.Utils.Localization
{
    internal static class LocalizerDefaults
    {
        // Text given for an id that no localizer has set: the id's own name.
        internal static string For(System.Enum id) => id.ToString();
    }
}
