/*
 * Shows health professionals as map pins, one pin per distinct parsed latitude/longitude pair, and
 * lists the professionals at a pin when it is tapped. Each time the page appears, SetupMap centres
 * the map and starts AffichePoints. On a worker thread, AffichePoints rebuilds the shared
 * coordinates dictionary from DataAccess.ProSante_BD.getList() through addCoordinates, builds the
 * pins, and adds them on the main thread. A pin tap calls afficheInfosCoordonnees, which uses the
 * pin's position as keys into the same dictionary and refills the collection shown by
 * SelectedView. Both the fill and the lookup lock the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

using CustomRenderer;
using Newtonsoft.Json;

namespace lansara.Pages
{
    /// <summary>
    /// One row of SelectedView: display gets the label string and detail gets the address string,
    /// both filled by afficheInfosCoordonnees.
    /// </summary>
    class listItem
    {
        public string display
        {
            get;
            set;
        }
        public string detail
        {
            get;
            set;
        }
    }

    public partial class RechercheProfessionnel2 : ContentPage
    {
        private Random myRandom;
        /// <summary>
        /// Keyed by latitude, then longitude, as exact parsed doubles. Each list holds every
        /// professional at that exact point, in getList order. A pin's lookup only succeeds when
        /// its position values equal these keys.
        /// </summary>
        private Dictionary<double, Dictionary<double, List<DataAccess.ProSante>>> coordinates;
        /// <summary>
        /// Bound as SelectedView's ItemsSource in the constructor, so clearing it or adding to it
        /// updates the visible list.
        /// </summary>
        private ObservableCollection<listItem> selected;

        public RechercheProfessionnel2()
        {
            InitializeComponent();
            myRandom = new Random();
            coordinates = new Dictionary<double, Dictionary<double,List<DataAccess.ProSante>>>();
            selected = new ObservableCollection<listItem>();
            SelectedView.ItemsSource = selected;
        }

        /// <summary>
        /// Runs on every appearance, so the map is recentred and the dictionary is rebuilt each
        /// time the page is shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await SetupMap();
        }

        /// <summary>
        /// Each offset is uniform in [-0.2, 0.2): NextDouble's [0,1) is scaled by 0.4 and shifted
        /// by -0.2. For example, a draw of 0.75 gives 0.1, so the latitude becomes -21.017648.
        /// </summary>
        private Position randomPosition()
        {
            double a = 0.2;
            double b = -0.2;

            double r1 = b + myRandom.NextDouble() * (a - b);
            double r2 = b + myRandom.NextDouble() * (a - b);

            double lati = -21.117648 + r1;
            double long_ = 55.514083 + r2;
            return new Position(lati, long_);
        }

        /// <summary>
        /// Holds no await and does not wait for AffichePoints, which is async void. It returns once
        /// the worker is started, so "Après random" can print before any pin exists.
        /// </summary>
        private async Task SetupMap()
        {
            RechercheMap.IsVisible = false;
            Position center = new Position(-20.901762, 55.500382);
            RechercheMap.MoveToRegion(MapSpan.FromCenterAndRadius(center, Distance.FromKilometers(50)));
            RechercheMap.IsVisible = true;

            Console.WriteLine("MAPS : Avant random");

            AffichePoints(RechercheMap);

            Console.WriteLine("MAPS : Après random");
            return;
        }

        /// <summary>
        /// Works on the map passed in rather than the field of the same name.
        /// </summary>
        private async void AffichePoints(CustomMap RechercheMap)
        {
            await Task.Run(() =>
            {
                Console.WriteLine("MAPS RANDOM : IN");
                // Reseeding with a fixed value makes randomPosition repeat the same sequence on
                // every load.
                myRandom = new Random(516321);

                List<CustomRenderer.CustomPin> toAdd = new List<CustomRenderer.CustomPin>();

                // Runs on a worker thread and again on every appearance: the dictionary is emptied
                // first, so repeat visits do not append the same pros again, and a pin tapped
                // meanwhile waits for the grouping.
                lock (coordinates)
                {
                    coordinates.Clear();
                    foreach (DataAccess.ProSante buff_ps in DataAccess.ProSante_BD.getList())
                    {
                        addCoordinates(buff_ps);
                    }
                }

                CustomPin buff;
                Position pos;
                double lat, long_;
                DataAccess.ProSante buffPs;
                // Walks each latitude, then each longitude, so professionals sharing an exact pair
                // get a single pin.
                foreach (KeyValuePair<double, Dictionary<double, List<DataAccess.ProSante>>> latInLong in coordinates)
                {
                    lat = latInLong.Key;
                    foreach (KeyValuePair<double, List<DataAccess.ProSante>> SetOfPS in latInLong.Value)
                    {
                        long_ = SetOfPS.Key;
                        pos = new Position(lat, long_);
                        buff = new CustomRenderer.CustomPin();
                        buff.Pin = new Pin()
                        {
                            Type = PinType.SearchResult,
                            Position = pos
                        };

                        // The address always comes from the first professional in the list, even
                        // when the pin stands for several.
                        buffPs = SetOfPS.Value[0];
                        buff.Pin.Address = getAdresseString(buffPs);

                        // A single professional gets type 2 when tierspayant is exactly "1", and
                        // type 1 for any other value, null included. Groups get type 3.
                        if (SetOfPS.Value.Count() == 1)
                        {
                            buff.tierspayant = (buffPs.tierspayant == "1");

                            if (buffPs.tierspayant == "1")
                                buff.type = 2;
                            else
                                buff.type = 1;

                            
                            buff.Pin.Label = getLabelString(buffPs);
                        }
                        else
                        {
                            // For example, three professionals at one point give the label
                            // "Plusieurs professionnels de santé (3)".
                            buff.Pin.Label = "Plusieurs professionnels de santé (" + SetOfPS.Value.Count().ToString() + ")";
                            buff.type = 3;
                        }

                        Console.WriteLine("Nouveau POINT " + buff.Pin.Position.Longitude.ToString() + " ( " + pos.Longitude.ToString() + ") / " + buff.Pin.Position.Latitude.ToString() + " ( " + pos.Latitude.ToString() + ")");
                        Console.WriteLine("Add CLicked event : Label : " + buff.Pin.Label);
                        // The handler passes the tapped pin's own latitude and longitude back as
                        // dictionary keys. These were taken from the keys when the pin was built.
                        buff.Pin.Clicked += (sender, e) =>
                        {
                            Pin p = (Pin)sender;
                            Console.WriteLine("Label : " + p.Label + " @ " + p.Position.Latitude.ToString() + " / " + p.Position.Longitude.ToString());
                            afficheInfosCoordonnees(p.Position.Latitude, p.Position.Longitude);
                        };
                        toAdd.Add(buff);
                    }
                }

                // Map pins may only be changed on the UI thread, so the finished list is handed
                // over here.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A place that already has its pin from an earlier showing does not get a second
                    // one.
                    foreach (CustomPin pin in toAdd)
                    {
                        if (!RechercheMap.CustomPins.Any(c => c.Pin.Position.Equals(pin.Pin.Position)))
                            RechercheMap.AddCustomPin(pin);
                    }

                    RechercheMap.IsVisible = false;
                    RechercheMap.IsVisible = true;
                });

                Console.WriteLine("MAPS RANDOM : OUT");
            });
        }

        /// <summary>
        /// Joins the parts with single spaces. An empty or null part, such as a missing repetition
        /// index, leaves two spaces in a row.
        /// </summary>
        private static string getAdresseString(DataAccess.ProSante buff_ps)
        {
            return buff_ps.num_voie + " "
                               + buff_ps.indice_repetition_voie + " "
                               + buff_ps.libelle_type_voie + " "
                               + buff_ps.libelle_voie + " "
                               + buff_ps.code_postal + " "
                               + buff_ps.libelle_commune;
        }

        /// <summary>
        /// Gives "civility name firstname. profession", with a period after the first name.
        /// </summary>
        private static string getLabelString(DataAccess.ProSante buff_ps)
        {
            return buff_ps.civilite  + " "
                 + buff_ps.nom + " "
                + buff_ps.prenom + ". "
                 + buff_ps.libelle_profession;
        }

        /// <summary>
        /// Clears first, so only the tapped point's professionals are shown. The dictionary indexer
        /// throws KeyNotFoundException when the pair is not present.
        /// </summary>
        public void afficheInfosCoordonnees(double latitude, double longitude)
        {
            this.selected.Clear();
            lock (coordinates)
            {
                foreach(DataAccess.ProSante buff_ps in coordinates[latitude][longitude])
                {
                    selected.Add(new listItem() { display = getLabelString(buff_ps), detail = getAdresseString(buff_ps) });
                }
            }
        }

        /// <summary>
        /// Called only inside AffichePoints' lock. Two professionals whose strings both parse to
        /// -21.1 and 55.5 end up in one list under coordinates[-21.1][55.5].
        /// </summary>
        private void addCoordinates(DataAccess.ProSante ps)
        {
            // Pros without both coordinates, or with one that is not a number, get no marker.
            // Parsing with the invariant culture reads a '.' decimal separator whatever the device
            // locale.
            double lat, long_;
            if (!Double.TryParse(ps.latitude, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out lat)
                || !Double.TryParse(ps.longitude, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out long_))
                return;

            // The inner dictionary and the list are created the first time their key is seen.
            if (!coordinates.ContainsKey(lat))
                coordinates.Add(lat, new Dictionary<double, List<DataAccess.ProSante>>());
            if(!coordinates[lat].ContainsKey(long_))
                coordinates[lat].Add(long_, new List<DataAccess.ProSante>());

            coordinates[lat][long_].Add(ps);
        }
    }
}
