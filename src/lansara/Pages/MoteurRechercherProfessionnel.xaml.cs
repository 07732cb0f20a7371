/*
 * Lists health professionals in a paged grid, filtered by speciality and commune or ordered by
 * distance from the device. The constructor fills the two pickers from the repository's lists and
 * binds the grid to the bound collection. Each picker change and the "around me" switch run
 * ApplyFilter, which rebuilds the filtered list from ProSante_BD, stores it in the repository and
 * then calls ExecuteLoadMoreCommand to pull the first page into the grid. OnAppearing obtains the
 * device position, and the switch handler reverse-geocodes it into a street and commune. The map
 * button opens a RechercheProfessionnel page with the repository's list, the selected row and that
 * position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using DataAccess;
using DevExpress.Mobile.DataGrid;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using lansara.Utils;
using Position = Xamarin.Forms.Maps.Position;

namespace lansara.Pages
{
    public partial class MoteurRechercherProfessionnel : ContentPage
    {
        /// <summary>
        /// Shared by ApplyFilter and ExecuteLoadMoreCommand: it holds the filtered list
        /// (ListeProSantes), the collection shown in the grid (ProSantes) and the counters read
        /// when paging.
        /// </summary>
        private ProSantesRepository Repository;

        /// <summary>
        /// Backs LoadMoreCommand, the command the constructor builds around ExecuteLoadMoreCommand.
        /// </summary>
        private static readonly BindableProperty loadMoreCommandProperty =
            BindableProperty.Create<MoteurRechercherProfessionnel, LoadMoreDataCommand>
            (o => o.LoadMoreCommand, null);

        public static BindableProperty LoadMoreCommandProperty
        {
            get { return loadMoreCommandProperty; }
        }

        /// <summary>
        /// Bound collection shown in the grid; ApplyFilter and ExecuteLoadMoreCommand replace the
        /// instance rather than clear it, so the grid's ItemsSource is set again after each
        /// replacement.
        /// </summary>
        public static readonly BindableProperty ProSantesProperty =
            BindableProperty.Create<MoteurRechercherProfessionnel, ObservableCollection<ProSanteVisuel>>
            (o => o.ListeProSantes, default(ObservableCollection<ProSanteVisuel>));

        public LoadMoreDataCommand LoadMoreCommand
        {
            get { return (LoadMoreDataCommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }
        public ObservableCollection<ProSanteVisuel> ListeProSantes
        {
            get { return (ObservableCollection<ProSanteVisuel>)GetValue(ProSantesProperty); }
            set { SetValue(ProSantesProperty, value); }
        }

        /// <summary>
        /// Stays at (0, 0) until OnAppearing gets a fix; a latitude of exactly 0 is read as "no
        /// position yet" both there and when enabling the switch.
        /// </summary>
        private Position MyCurrentposition;
        private IGeolocator MyGeolocator;
        private readonly Geocoder _myGeoCoder;
        private AutourDeMoi _autourDeMoi;

        public MoteurRechercherProfessionnel()
        {
            InitializeComponent();
            MyCurrentposition = new Position();
            MyGeolocator = CrossGeolocator.Current;
            // The plugin's desired accuracy, expressed in metres.
            MyGeolocator.DesiredAccuracy = 50;
            _myGeoCoder = new Geocoder();
            Repository = new ProSantesRepository();
            ListeProSantes = Repository.ProSantes;
            foreach (string prof in Repository.ListeProfession)
            {
                PickerSpecialites.Items.Add(prof);
            }
            foreach (string prof in Repository.ListeCommune)
            {
                PickerCommune.Items.Add(prof);
            }
            LoadMoreCommand = new LoadMoreDataCommand(ExecuteLoadMoreCommand);
            GridListeProfessionnel.ItemsSource = ListeProSantes;
            BindingContext = this;



            // In disconnected mode the "around me" area is hidden; ApplyFilter also reads this
            // visibility to decide whether the map button shows.
            PageAutourDeMoi.IsVisible = !DataAccess.TerminalUtils.getTerminal().ModeDeconnecte;

        }
        /// <summary>
        /// Hands the current collection back to the repository, asks it to load more, then takes
        /// back whatever collection the repository now holds and rebinds the grid to it.
        /// </summary>
        private void ExecuteLoadMoreCommand()
        {
            Repository.ProSantes = ListeProSantes;
            Repository.LoadMoreProSantes();
            ListeProSantes = Repository.ProSantes;
            GridListeProfessionnel.ItemsSource = ListeProSantes;
        }

        private void PickerSpecialite_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var modeDeconnecte = DataAccess.TerminalUtils.getTerminal().ModeDeconnecte;
            if (!modeDeconnecte)
            {
                // The lookup runs from the UI thread so the switch can be set after it. A timeout or
                // failure is swallowed, leaving the position at (0, 0).
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {

                        var location = await MyGeolocator.GetPositionAsync(TimeSpan.FromMilliseconds(10000));
                        // A fix is stored only while the latitude is still 0, so the first
                        // successful position is kept on later appearances.
                        if (MyCurrentposition.Latitude.CompareTo(0) == 0)
                        {
                            MyCurrentposition = new Position(location.Latitude, location.Longitude);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Once the position attempt has finished, the switch is enabled only when a
                    // position is known, so "around me" never starts from (0, 0).
                    SwitchAroundMe.IsEnabled = !modeDeconnecte && MyCurrentposition.Latitude.CompareTo(0) != 0;
                });
            }
        }
        /// <summary>
        /// With the switch on, the position is reverse-geocoded, line breaks become commas and the
        /// text is split: part 0 is the street and part 1 the commune, used only when there are at
        /// least three parts. For "street\npostcode town\ncountry" the commune is "postcode town"
        /// on iOS and "postcode-town" on Android.
        /// </summary>
        private async void SwitchAroundMe_OnToggled(object sender, ToggledEventArgs e)
        {
            string address = string.Empty;
            _autourDeMoi = null;
            PageAdresse.IsVisible = SwitchAroundMe.IsToggled;
            if (SwitchAroundMe.IsToggled)
            {
                try
                {
                    var possibleAddresses = await _myGeoCoder.GetAddressesForPositionAsync(MyCurrentposition);
                    var street = possibleAddresses.FirstOrDefault();
                    if (street != null)
                    {
                        address = street.Replace('\n', ',');
                    }
                    // With no address found, the split gives a single empty part, so MaRue is ""
                    // and MaCommune stays null and the filter is not reapplied.
                    String[] maPos1 = address.Split(',');
                    _autourDeMoi = new AutourDeMoi() { MaPosition = MyCurrentposition, MaRue = maPos1[0] };
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            if (maPos1.Length > 2)
                            {
                                _autourDeMoi.MaCommune = maPos1[1].Trim().Replace(" ", "-");
                            }
                            break;

                        case Device.iOS:
                            if (maPos1.Length > 2)
                            {
                                _autourDeMoi.MaCommune = maPos1[1].Trim();
                            }
                            break;
                    }

                    // The list is refiltered only once a commune has been found.
                    if (!string.IsNullOrEmpty(_autourDeMoi.MaCommune))
                    {
                        LabelTextAutourDeMoi.Text = address ?? "";
                        ApplyFilter();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // Turning the switch back off raises Toggled again, so the off branch below
                    // resets the count label and the filter.
                    SwitchAroundMe.IsToggled = false;
                }
            }
            else
            {
                LabelCount.Text = "Nombre de professionnel :";
                // Setting the commune picker to -1 raises PickerCommune_OnSelectedIndexChanged,
                // which runs ApplyFilter on its own.
                if (PickerCommune.SelectedIndex >= 0)
                {
                    PickerCommune.SelectedIndex = -1;
                    if (PickerSpecialites.SelectedIndex >= 0)
                    {
                        ApplyFilter();
                    }
                }
                else
                {
                    ApplyFilter();
                }
            }

            // Also clears the label when the switch is turned off, because address is then still
            // empty.
            LabelTextAutourDeMoi.Text = address ?? "";

        }

        /// <summary>
        /// Keeps only professionals that have both coordinate strings. It parses them with the
        /// invariant culture, so a non-numeric value makes double.Parse throw. It measures each
        /// one's distance from MyCurrentposition and returns the matching records joined on
        /// idprosante, nearest first.
        /// </summary>
        private List<ProSante> GetListProNearest(double longitude, double latitude,
            List<ProSante> listProSantes)
        {
            var t = listProSantes.Where(l => !string.IsNullOrEmpty(l.latitude) && !string.IsNullOrEmpty(l.longitude)).Select(l => new Pros { IdPro = l.idprosante, SLat = l.latitude, SLon = l.longitude, Dist = 0d })
                     .ToList();
            foreach (Pros pros in t)
            {
                var latituderProsant = double.Parse(pros.SLat, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                var longitudeProsant = double.Parse(pros.SLon, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                var positionProsant = new Position(latituderProsant, longitudeProsant);

                pros.Dist = DistanceBetween(MyCurrentposition, positionProsant);
            }
            return
                        (from l in listProSantes
                         join s in t on l.idprosante equals s.IdPro
                         orderby s.Dist
                         select l).ToList();

        }

        /// <summary>
        /// Great-circle distance in metres by the spherical law of cosines, with Earth's radius
        /// taken as 6378137 m. Two equator points one degree of longitude apart give x ≈ 0.0174533
        /// rad, so the distance is about 111319 m.
        /// </summary>
        public static double DistanceBetween(Position a, Position b)
        {
            double lat1 = a.Latitude * Math.PI / 180;
            double lat2 = b.Latitude * Math.PI / 180;
            double deltaLon = (b.Longitude - a.Longitude) * Math.PI / 180;
            double x = Math.Acos(Math.Sin(lat1) * Math.Sin(lat2)
                + Math.Cos(lat1) * Math.Cos(lat2)
                * Math.Cos(deltaLon));

            return 6378137 * x;
        }

        /// <summary>
        /// The selected row is reloaded from ProSante_BD by its id. When nothing is selected, the
        /// page gets null and still receives the whole filtered list.
        /// </summary>
        private async void BtnVisualiserCarte_OnClicked(object sender, EventArgs e)
        {
            var MyCurrentRowPro = (ProSanteVisuel)GridListeProfessionnel.SelectedDataObject;
            Page pageVisualiser;
            if (MyCurrentRowPro != null)
            {
                var currentProSante = ProSante_BD.getById(MyCurrentRowPro.IdProsante.ToString());
                pageVisualiser = new RechercheProfessionnel(Repository.ListeProSantes, currentProSante,
                    SwitchAroundMe.IsToggled, MyCurrentposition)
                {
                    Title = "Visualiser un professionnel"
                };
            }
            else
            {
                pageVisualiser = new RechercheProfessionnel(Repository.ListeProSantes, null,
                    SwitchAroundMe.IsToggled, MyCurrentposition)
                {
                    Title = "Visualiser un professionnel"
                };
            }
            await Navigation.PushAsync(pageVisualiser, false);
        }

        private void PickerCommune_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// Starts from every record sorted by nom, then narrows by exact CleRecherche and, only
        /// while "around me" is off, by commune; proximity ordering replaces the commune filter.
        /// The trie flag records whether any criterion applied. Without one, the repository list
        /// stays empty with a count of 0, so the grid shows nothing and load-more is disabled. With
        /// a speciality matching 12 records, the label reads "Nombre de professionnel
        /// &lt;speciality&gt; : 12".
        /// </summary>
        private void ApplyFilter()
        {
            var trie = false;
            ListeProSantes = new ObservableCollection<ProSanteVisuel>();
            Repository.lastCountProsante = 0;
            var specialite = string.Empty;
            if (PickerSpecialites.SelectedIndex != -1)
            {
                specialite = PickerSpecialites.Items[PickerSpecialites.SelectedIndex];
            }

            var commune = string.Empty;
            if (PickerCommune.SelectedIndex != -1)
            {
                commune = PickerCommune.Items[PickerCommune.SelectedIndex];
            }

            var myListe = ProSante_BD.getList().OrderBy(o => o.nom).ToList();
            if (!string.IsNullOrEmpty(specialite))
            {
                myListe = myListe.Where(l => l.CleRecherche.Equals(specialite)).ToList();
                trie = true;
            }
            if (!string.IsNullOrEmpty(commune) && !SwitchAroundMe.IsToggled)
            {
                // Records with no commune are excluded rather than compared.
                myListe = myListe.Where(l => l.libelle_commune != null && l.libelle_commune.Equals(commune)).ToList();
                trie = true;
            }
            if (SwitchAroundMe.IsToggled)
            {
                myListe = GetListProNearest(MyCurrentposition.Longitude, MyCurrentposition.Latitude, myListe);
                trie = true;
            }
            Repository.ProSantes = new ObservableCollection<ProSanteVisuel>();
            Repository.ListeProSantes = new List<ProSante>();
            Repository.prosanteCount = Repository.ListeProSantes.Count();
            if (trie)
            {
                Repository.ListeProSantes = myListe;
                Repository.prosanteCount = Repository.ListeProSantes.Count();
                LabelCount.Text = $"Nombre de professionnel {specialite} : {Repository.prosanteCount}";
            }
            ExecuteLoadMoreCommand();
            GridListeProfessionnel.IsLoadMoreEnabled = Repository.prosanteCount > 0;
            // The map button needs at least one result and the "around me" area visible, which
            // means connected mode.
            BtnVisualiserCarte.IsVisible = Repository.prosanteCount > 0 && PageAutourDeMoi.IsVisible;
        }

        private void TapGestureRecognizerTelephone_OnTapped(object sender, EventArgs e)
        {
            // The sender must be a Label; its text carries the "Tel :" prefix, which is stripped
            // before dialling.
            DependencyService.Get<ISound>().PlayClickSound();
            string p = (sender as Label).Text.Replace("Tel :", "");
            if (!string.IsNullOrEmpty(p))
            {
                // A double tap dials the label's number, without its "Tel :" prefix, through a tel: URI.
                Device.OpenUri(new Uri($"tel:{p}"));
            }
        }
        /// <summary>
        /// Holds the geocoded position with the street and commune taken from the reverse-geocoded
        /// address.
        /// </summary>
        public class AutourDeMoi
        {
            public Position MaPosition { get; set; }
            public string MaRue { get; set; }
            public string MaCommune { get; set; }
        }

        /// <summary>
        /// Working record for GetListProNearest, pairing a professional's id with its raw
        /// coordinate strings and computed distance.
        /// </summary>
        class Pros
        {
            public int IdPro { get; set; }
            public string SLat { get; set; }
            public string SLon { get; set; }
            public double Dist { get; set; }
        }
    }
}
