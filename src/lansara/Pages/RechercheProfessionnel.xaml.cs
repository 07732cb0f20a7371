/*
 * Shows health professionals as pins on a map and lists the ones at a tapped spot. Each time the
 * page appears, SetupMap centres the map, then AffichePoints reloads all professionals from
 * ProSante_BD on a background task. It keeps those whose id is in ProSantes and groups them by
 * exact latitude and longitude in the shared coordinates dictionary. It builds one pin per
 * distinct position and adds the pins on the main thread. Tapping a pin calls
 * AfficheInfosCoordonnees, which reads the same grouping under lock to fill the list bound to
 * SelectedView, where tapping a phone label dials it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using lansara.Utils;
using CustomRenderer;
using DataAccess;
using RestSharp.Deserializers;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Device = Xamarin.Forms.Device;

namespace lansara.Pages
{
    public partial class RechercheProfessionnel : ContentPage
    {
        /// <summary>
        /// Source of SelectedView; AfficheInfosCoordonnees swaps in a new collection and rebinds
        /// it, so a reference taken to the old collection no longer follows what is shown.
        /// </summary>
        public  ObservableCollection<ListItem> SelectedItem = new ObservableCollection<ListItem>();
        public  List<ProSante> ProSantes { get; set; }

        /// <summary>
        /// Latitude, then longitude, then the professionals at that exact point. Keys are parsed
        /// doubles compared exactly, so two entries share a pin only when both coordinates parse to
        /// identical values. The rebuild and the tap handler lock on this object.
        /// </summary>
        private Dictionary<double,Dictionary<double,List<ProSante>>> coordinates;
        public Position MyCurrentposition;

        public ProSante SelectedProsante { get; set; }
        public bool AutourDeMoi { get; set; }
        private List<CustomPin> PinToAdd { get; set; }

        /// <summary>
        /// Prepares only the grouping and the list binding; ProSantes and PinToAdd stay unset, and
        /// both are used when AffichePoints builds the map.
        /// </summary>
        public RechercheProfessionnel()
        {
            InitializeComponent();
            coordinates = new Dictionary<double, Dictionary<double, List<ProSante>>>();
            SelectedView.ItemsSource = SelectedItem;
        }


        /// <summary>
        /// proSantes selects which professionals are shown; myCurrentPosition is used to centre the
        /// map when no professional is selected or in "around me" mode.
        /// </summary>
        public RechercheProfessionnel(List<ProSante> proSantes, ProSante selectedProSante, Boolean autourDeMoi, Position myCurrentPosition)
        {
            InitializeComponent();

            AutourDeMoi = autourDeMoi;
            SelectedProsante = selectedProSante;
            ProSantes = proSantes;
            MyCurrentposition = myCurrentPosition;
            coordinates = new Dictionary<double, Dictionary<double, List<ProSante>>>();
            // Holds the pins built on the background task until they can be added on the main
            // thread.
            PinToAdd = new List<CustomPin>();
            SelectedView.ItemsSource = SelectedItem;
        }

        /// <summary>
        /// Runs on every appearance, so coming back to the page repeats the centring and the pin
        /// rebuild.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await SetupMap(ProSantes);
        }



        /// <summary>
        /// Nothing here is awaited; the work is queued on the main thread and the task completes at
        /// once, before the map is centred or any pin exists.
        /// </summary>
        public async Task SetupMap(List<ProSante> listProSantes)
        {
            
            Device.BeginInvokeOnMainThread(() =>
                                           {
                                               RechercheMap.IsVisible = false;
                                               // A selected professional is centred only outside
                                               // "around me" mode; otherwise the 1 km view is
                                               // centred on MyCurrentposition.
                                               if (SelectedProsante != null && !AutourDeMoi)
                                               {
                                                   double latitude = 0;
                                                   try
                                                   {
                                                       // An empty, null or non-numeric latitude falls back to 0.
                                                       latitude =  !String.IsNullOrEmpty(SelectedProsante.latitude)?double.Parse(SelectedProsante.latitude, CultureInfo.InvariantCulture):0;
                                                   }
                                                   catch (FormatException)
                                                   {
                                                   }

                                                   double longitude = 0;
                                                   try
                                                   {
                                                       // Longitude follows the same fallback as latitude,
                                                       // so each coordinate can fall back to 0 on its own.
                                                       longitude =  !String.IsNullOrEmpty(SelectedProsante.longitude) ?double.Parse(SelectedProsante.longitude,CultureInfo.InvariantCulture):0;
                                                   }
                                                   catch (FormatException)
                                                   {
                                                   }
                                                   
                                                   // For example, latitude "48.85" with an empty
                                                   // longitude centres on (48.85, 0).
                                                   MapSpan span = MapSpan.FromCenterAndRadius(new Position(latitude,longitude),Distance.FromKilometers(1));
                                                   RechercheMap.MoveToRegion(span);
                                               }
                                               else
                                               {
                                                   RechercheMap.MoveToRegion(
                                                       MapSpan.FromCenterAndRadius(MyCurrentposition, Distance.FromKilometers(1)));
                                               }
                                               RechercheMap.IsVisible = true;
                                               // AffichePoints is async void, so this callback
                                               // returns while the pins are still being built.
                                               AffichePoints(RechercheMap, listProSantes);
                                           });
        }

        /// <summary>
        /// listProSantes is not read here. The pins come from ProSante_BD.getList(), narrowed by
        /// AddCoordinates to the ids in ProSantes.
        /// </summary>
        private async void AffichePoints(CustomMap rechercheMap, List<ProSante> listProSantes)
        {
            await Task.Run(() =>
                           {
                               // Empties the pending list and the grouping before rebuilding, so
                               // appearing again does not queue or group the previous pins a
                               // second time; a pin tapped meanwhile waits for the grouping.
                               PinToAdd.Clear();
                               List<ProSante> proSantes = ProSante_BD.getList();
                               lock (coordinates)
                               {
                                   coordinates.Clear();
                                   foreach (ProSante proSante in proSantes)
                                   {
                                       AddCoordinates(proSante);
                                   }
                               }

                               CustomPin buffPin;
                               Position buffPosition;
                               foreach (KeyValuePair<double, Dictionary<double, List<ProSante>>> pair in coordinates)
                               {
                                   double latitude = pair.Key;
                                   foreach (KeyValuePair<double, List<ProSante>> keyValuePair in pair.Value)
                                   {
                                       double longitude = keyValuePair.Key;
                                       buffPosition = new Position(latitude, longitude);

                                       buffPin = new CustomPin();
                                       buffPin.Pin = new Pin { Type = PinType.SearchResult, Position = buffPosition };
                                       // The first professional at a spot supplies the pin's id
                                       // and address, even when several share that spot.
                                       ProSante buffPs = keyValuePair.Value[0];
                                       buffPin.IdProSante = buffPs.idprosante;
                                       buffPin.Pin.Address = GetAdresseString(buffPs);
                                       // The type code is 1 for a lone professional whose
                                       // tierspayant is not "1", 2 for a lone one whose
                                       // tierspayant is "1", and 3 for a shared spot. For example,
                                       // three professionals at one point give the label
                                       // "Plusieurs professionnels de santé (3)" with type 3.
                                       if (keyValuePair.Value.Count() == 1)
                                       {
                                           buffPin.tierspayant = buffPs.tierspayant == "1";
                                           if (buffPs.tierspayant == "1")
                                           {
                                               buffPin.type = 2;

                                           }
                                           else
                                           {
                                               buffPin.type = 1;

                                           }

                                           buffPin.Pin.Label = GetLabelString(buffPs);
                                       }
                                       else
                                       {
                                           buffPin.Pin.Label =
                                               "Plusieurs professionnels de santé (" + keyValuePair.Value.Count() +
                                               ")";
                                           buffPin.type = 3;
                                       }

                                       // The tap looks the group up by the pin's position, which
                                       // was built from the same dictionary keys, so it finds the
                                       // list as long as the grouping still holds that point.
                                       buffPin.Pin.Clicked += (sender, e) =>
                                                              {
                                                                  Pin thePin = (Pin) sender;
                                                                  AfficheInfosCoordonnees(thePin.Position.Latitude,
                                                                      thePin.Position.Longitude);
                                                              };
                                       PinToAdd.Add(buffPin);
                                   }
                               }

                               // Pins are added here because the surrounding lambda runs on a
                               // thread-pool thread, and map changes are made on the main thread.
                               Device.BeginInvokeOnMainThread(() =>
                                                              {
                                                                  // A place that already has its pin from an
                                                                  // earlier showing does not get a second one.
                                                                  foreach (CustomPin pin in PinToAdd)
                                                                  {
                                                                      if (!RechercheMap.CustomPins.Any(c => c.Pin.Position.Equals(pin.Pin.Position)))
                                                                          RechercheMap.AddCustomPin(pin);
                                                                  }


                                                                  RechercheMap.IsVisible = false;
                                                                  RechercheMap.IsVisible = true;

                                                              });
                           });
        }

        /// <summary>
        /// Null parts become empty, the parts are joined by single spaces, and only the outer
        /// whitespace is trimmed. For example, num_voie "12" and libelle_commune "Lyon" with the
        /// rest null give "12", five spaces, then "Lyon".
        /// </summary>
        static string GetAdresseString(ProSante buffPs)
        {
            return
                ((buffPs.num_voie != null ? buffPs.num_voie : "") + " " +
                (buffPs.indice_repetition_voie != null ? buffPs.indice_repetition_voie : "") + " " +
                (buffPs.libelle_type_voie != null ? buffPs.libelle_type_voie : "") + " " +
                (buffPs.libelle_voie != null ? buffPs.libelle_voie : "") + " " +
                (buffPs.code_postal != null ? buffPs.code_postal : "") + " " +
                (buffPs.libelle_commune != null ? buffPs.libelle_commune : "") + "  ").Trim();
        }

        /// <summary>
        /// Unlike the address, this label is not trimmed and always has ". " before CleRecherche.
        /// With all three name parts null, it reads "  . " followed by the key.
        /// </summary>
        static string GetLabelString(ProSante buffPs)
        {
            return (buffPs.civilite != null ? buffPs.civilite : "") + " " +
                (buffPs.nom != null ? buffPs.nom : "") + " " +
                (buffPs.prenom != null ? buffPs.prenom : "") + ". " + buffPs.CleRecherche;
        }

        /// <summary>
        /// The position must exist in coordinates; the dictionary indexers throw
        /// KeyNotFoundException for a point that is not grouped.
        /// </summary>
        public void AfficheInfosCoordonnees(double latitude, double longitude)
        {
            
            SelectedItem=new ObservableCollection<ListItem>();
            lock (coordinates)
            {
                foreach (ProSante buffPs in coordinates[latitude][longitude])
                {
                    // The optikali icon is set only when optikali is "1". A blank phone becomes
                    // "", and any other phone gets the "Tel :" prefix that the tap handler later
                    // strips.
                    ListItem buffItem = new ListItem {
                                                         display = GetLabelString(buffPs),
                                                         detail = GetAdresseString(buffPs),
                                                         OptikalImageSource = buffPs.optikali == "1"?ImageSource.FromFile("oeil_optikali_40.png"):null,
                                                         Telephone1 =string.IsNullOrWhiteSpace(buffPs.telephone)?"": "Tel :"+ buffPs.telephone,
                                                         Telephone2 =string.IsNullOrWhiteSpace(buffPs.telephone2)?"": "Tel :"+ buffPs.telephone2
                                                     };
                    SelectedItem.Add(buffItem);
                }
            }
            // Rebinding is needed because SelectedItem was replaced, not cleared; the view would
            // otherwise still show the old collection.
            SelectedView.ItemsSource = SelectedItem;

        }
        /// <summary>
        /// Called only inside the lock in AffichePoints. Each call appends, so the same
        /// professional returned twice by the database is listed twice at its spot.
        /// </summary>
        private void AddCoordinates(ProSante ps)
        {
            // Only ids present in ProSantes get grouped, which is how the caller's list limits the
            // pins.
            if (ProSantes.Exists(p => p.idprosante == ps.idprosante))
            {
                // Entries missing either coordinate, or with one that is not a number, are
                // skipped, so they never get a pin and can never be listed by a tap. Invariant
                // culture so "48.85" parses the same whatever the device locale; a comma decimal
                // would otherwise be read differently.
                if (double.TryParse(ps.latitude, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double latitude)
                    && double.TryParse(ps.longitude, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double longitude))
                {

                    // Inner dictionaries and lists are created on first use of a latitude or
                    // longitude.
                    if (!coordinates.ContainsKey(latitude))
                    {
                        coordinates.Add(latitude, new Dictionary<double, List<ProSante>>());
                    }

                    if (!coordinates[latitude].ContainsKey(longitude))
                    {
                        coordinates[latitude].Add(longitude, new List<ProSante>());
                    }
                    coordinates[latitude][longitude].Add(ps);
                }
            }
        }


        /// <summary>
        /// Plays the click sound first, then dials the number shown in the tapped label.
        /// </summary>
        private void TapGestureRecognizerTelephone_OnTapped(object sender, EventArgs e)
        {
            DependencyService.Get<ISound>().PlayClickSound();
            // The sender is taken to be a Label. Removing the "Tel :" prefix leaves the number,
            // and a blank phone, shown as "", leaves nothing to dial.
            string telephone = (sender as Label).Text.Replace("Tel :","");
            if (!String.IsNullOrEmpty(telephone))
            {
                // The number is handed to the platform as a tel: URI.
                Device.OpenUri(new Uri("tel:" + telephone));
            }
        }
    }
}
