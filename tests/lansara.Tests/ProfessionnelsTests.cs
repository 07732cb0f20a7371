/*
 * Drives the search for health professionals. Tests pick a specialty and a town, switch around-me
 * on and off, and read the grid's rows. The device position comes from an environment variable set
 * by WithPosition. Phone labels are built from the list and grid templates and tapped, and the map
 * is checked through logged "Marker" lines and its pins. Helpers run their work on the app's
 * current page through AppDriver.On.
 */
using CustomRenderer;
using DataAccess;
using DevExpress.Mobile.DataGrid;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class ProfessionnelsTests
    {
        // Near Saint-Denis town hall.
        const string SaintDenis = "-20.8800,55.4500";

        [Fact]
        public void AMemberFindsADoctorAroundHimDialsHimAndSeesHimOnTheMap()
        {
            WithPosition(SaintDenis, () =>
            {
                Open();
                Pick("PickerSpecialites", "Médecin généraliste");
                Assert.Equal("Nombre de professionnel Médecin généraliste : 5", Text("LabelCount"));
                // Switching around-me on turns the position into an address and filters by
                // distance.
                AroundMe(true);
                Assert.Equal("Hôtel de ville,Saint-Denis,97400 La Réunion", Text("LabelTextAutourDeMoi"));
                Assert.Equal(new[] { "RIVIÈRE", "DIJOUX", "NATIVEL", "PAYET", "HOAREAU" }, Rows().Select(r => r.Nom));
                // Taps the phone label of row 0; the last two log lines must be the tap and the
                // dial URI.
                AppDriver.Tap(AppDriver.On(p => PhoneLabel(Grid(p), 0)));
                Assert.Equal(new[] { "click", "OpenUri tel:0262201010" }, AppDriver.Output().TakeLast(2));
                // Selecting row 1 by its address cell, then opening the map, which logs one marker
                // per place.
                AppDriver.On(p => { Grid(p).TapCell(1, "Adresse"); AppDriver.Tap(p.FindByName<Button>("BtnVisualiserCarte")); });
                AppDriver.WaitFor<RechercheProfessionnel>();
                Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Count(l => l.StartsWith("Marker ")) == 5));
                // A marker line reads: coordinates, label, a " | " separator, address, then the
                // hue.
                Assert.Contains("Marker -20.879,55.4632 Dr RIVIÈRE Annick. Médecin généraliste | 12  rue du Butor 97400 Saint-Denis hue=120", AppDriver.Output());
                AppDriver.On(p =>
                {
                    var map = p.FindByName<CustomMap>("RechercheMap");
                    // Around me, the map is centred on the member's position.
                    Assert.Equal((-20.88, 55.45), (map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude));
                    // Clicking a single professional's pin lists only that professional below the
                    // map.
                    map.CustomPins.Single(c => c.Pin.Label.Contains("RIVIÈRE")).Pin.SendMarkerClick();
                    var item = Assert.Single(Listed(p));
                    Assert.Equal(("Dr RIVIÈRE Annick. Médecin généraliste", "12  rue du Butor 97400 Saint-Denis"), (item.display, item.detail));
                    AppDriver.Tap(PhoneLabel(p.FindByName<ListView>("SelectedView"), item));
                });
                Assert.Equal(new[] { "click", "OpenUri tel:0262201010" }, AppDriver.Output().TakeLast(2));
            });
        }

        [Fact]
        public void FiltersCombineAroundMeSortsByDistanceIgnoringTheTownAndPagesByTen()
        {
            WithPosition("-21.3400,55.4780", () =>
            {
                Open();
                // Before any filter the grid has nothing more to load.
                Assert.False(AppDriver.On(p => Grid(p).LoadMore()));
                Pick("PickerCommune", "Saint-Denis");
                // The town filter alone lists six professionals in this order.
                Assert.Equal(new[] { 104, 105, 102, 106, 103, 101 }, Ids());
                // With no specialty chosen, the count label has an empty name between two spaces.
                Assert.Equal("Nombre de professionnel  : 6", Text("LabelCount"));
                Pick("PickerSpecialites", "Infirmier");
                Assert.Equal(new[] { 102 }, Ids());
                AroundMe(true);
                Assert.Equal("Hôtel de ville,Saint-Pierre,97410 La Réunion", Text("LabelTextAutourDeMoi"));
                // Around-me ignores the town filter: 117, outside the town but nearer, comes
                // before 102.
                Assert.Equal(new[] { 117, 102 }, Ids());
                Pick("PickerSpecialites", null);
                Assert.Equal("Nombre de professionnel  : 22", Text("LabelCount"));
                var nearest = new[] { 107, 108, 110, 109, 114, 113, 117, 122, 121, 119, 111, 112, 116, 115, 118, 120, 105, 102, 103, 101, 106, 104 };
                // Rows come ten at a time: 10, then 20, then all 22 after two more requests.
                Assert.Equal(nearest.Take(10), Ids());
                Assert.True(AppDriver.On(p => Grid(p).LoadMore()));
                Assert.Equal(nearest.Take(20), Ids());
                // && asks a second time only if the first request succeeded.
                AppDriver.On(p => Grid(p).LoadMore() && Grid(p).LoadMore());
                Assert.Equal(nearest, Ids());
                Pick("PickerSpecialites", "Infirmier");
                AroundMe(false);
                // Switching around-me off clears the town picker (-1) and the address label, and
                // the count follows the specialty alone.
                Assert.Equal((-1, "", "Nombre de professionnel Infirmier : 2"), AppDriver.On(p => (p.FindByName<Picker>("PickerCommune").SelectedIndex, Text("LabelTextAutourDeMoi"), Text("LabelCount"))));
                // Without around-me the order no longer follows distance: 102 comes before 117.
                Assert.Equal(new[] { 102, 117 }, Ids());
                Pick("PickerSpecialites", null);
                // With no filter at all the grid is empty and the map button is hidden.
                Assert.Equal((0, false), AppDriver.On(p => (Grid(p).RowCount, p.FindByName<Button>("BtnVisualiserCarte").IsVisible)));
            });
        }

        [Fact]
        public void WithoutAPositionAroundMeCannotBeSwitchedOnAndDisconnectedItIsHidden()
        {
            WithPosition(null, () =>
            {
                Open();
                Pick("PickerSpecialites", "Opticien");
                // With no fix, around-me cannot be switched on.
                Assert.False(AppDriver.On(p => p.FindByName<Switch>("SwitchAroundMe").IsEnabled));
                Assert.Equal(new[] { 104, 110, 114, 121 }, Ids());
                // Connected, the around-me section and the map button stay visible even without a
                // position.
                Assert.True(AppDriver.On(p => p.FindByName<StackLayout>("PageAutourDeMoi").IsVisible && p.FindByName<Button>("BtnVisualiserCarte").IsVisible));
                AppDriver.On(p => p.Navigation.PopAsync(false));
                AppDriver.WaitFor<MenuAccueil>();
                // The service out of reach puts the terminal in disconnected mode.
                AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte = true);
                try
                {
                    AppDriver.Tap("Professionnels de santé");
                    AppDriver.WaitFor<MoteurRechercherProfessionnel>();
                    Pick("PickerSpecialites", "Opticien");
                    // Disconnected, the rows are still listed, but around-me and the map are
                    // hidden.
                    Assert.Equal((4, false, false), AppDriver.On(p => (Grid(p).RowCount, p.FindByName<StackLayout>("PageAutourDeMoi").IsVisible, p.FindByName<Button>("BtnVisualiserCarte").IsVisible)));
                }
                finally { AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte = false); }
            });
        }

        [Fact]
        public void PinsGroupProfessionalsByPlaceAndTakeTheColourOfTheirKind()
        {
            WithPosition(SaintDenis, () =>
            {
                Open();
                Pick("PickerCommune", "Saint-Denis");
                // Row 3 is selected before the map opens, so the map is centred on that
                // professional.
                AppDriver.On(p => { Grid(p).TapCell(3, "Adresse"); AppDriver.Tap(p.FindByName<Button>("BtnVisualiserCarte")); });
                AppDriver.WaitFor<RechercheProfessionnel>();
                Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Count(l => l.StartsWith("Marker ")) == 4));
                // Keeps "Marker lat,lon " and the last word: "Marker " is 7 characters, so
                // IndexOf(' ', 7) finds the space after the coordinates. "Marker -20.879,55.4632
                // Dr X | addr hue=240" becomes "Marker -20.879,55.4632 hue=240".
                var markers = AppDriver.Output().Where(l => l.StartsWith("Marker ")).Select(l => l.Substring(0, l.IndexOf(' ', 7) + 1) + l.Substring(l.LastIndexOf(' ') + 1));
                Assert.Equal(new[] { "Marker -20.879,55.4632 hue=240", "Marker -20.8768,55.4476 hue=120", "Marker -20.8869,55.4853 hue=120", "Marker -20.8795,55.4489 hue=210" }, markers);
                AppDriver.On(p =>
                {
                    var map = p.FindByName<CustomMap>("RechercheMap");
                    // Centred on the selected professional (Dr FONTAINE).
                    Assert.Equal((-20.8795, 55.4489), (map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude));
                    // Professionals at one place share a single pin of type 3, whose label gives
                    // their count.
                    var group = map.CustomPins.Single(c => c.type == 3);
                    Assert.Equal("Plusieurs professionnels de santé (3)", group.Pin.Label);
                    group.Pin.SendMarkerClick();
                    Assert.Equal(new[] { "Tel :0262201010", "Tel :0262201011", "Tel :0262201012" }, Listed(p).Select(i => i.Telephone1));
                    // The selected professional's place has a pin of its own and lists one entry.
                    map.CustomPins.Single(c => c.Pin.Position.Latitude == -20.8795).Pin.SendMarkerClick();
                    Assert.Equal("Dr FONTAINE Gérard. Chirurgien-dentiste", Assert.Single(Listed(p)).display);
                });

                // Shown again (back from a page above it), the map is redrawn (hidden and shown twice) with
                // each place's pin once and each professional grouped once.
                var carte = AppDriver.On(p => p.FindByName<CustomMap>("RechercheMap"));
                int vues = 0;
                // Counts changes of the map's visibility while a blank page is pushed and popped
                // above it.
                AppDriver.On(p => carte.PropertyChanged += (s, e) => { if (e.PropertyName == "IsVisible") vues++; });
                AppDriver.On(p => p.Navigation.PushAsync(new ContentPage(), false));
                AppDriver.On(p => p.Navigation.PopAsync(false));
                Assert.True(AndroidHost.WaitUntil(() => vues == 4));
                AppDriver.On(p =>
                {
                    // After the redraw there are still four pins, the group still lists three, and
                    // the log holds only the first four marker lines.
                    Assert.Equal(4, carte.CustomPins.Count);
                    carte.CustomPins.Single(c => c.type == 3).Pin.SendMarkerClick();
                    Assert.Equal(3, Listed(p).Count);
                });
                Assert.Equal(4, AppDriver.Output().Count(l => l.StartsWith("Marker ")));
            });
        }

        [Fact]
        public void AProfessionalWithANonNumericLatitudeGetsNoPinAndCentresTheMapOnLatitudeZero()
        {
            var fontaine = AndroidHost.Run(() => ProSante_BD.getList().Single(ps => ps.nom == "FONTAINE"));
            string latitude = fontaine.latitude;
            // Stores a latitude that is not a number; the finally block restores it.
            AndroidHost.Run(() => { fontaine.latitude = "n/a"; ProSante_BD.save(fontaine); });
            try
            {
                WithPosition(SaintDenis, () =>
                {
                    Open();
                    Pick("PickerCommune", "Saint-Denis");
                    AppDriver.On(p => { Grid(p).TapCell(3, "Adresse"); AppDriver.Tap(p.FindByName<Button>("BtnVisualiserCarte")); });
                    var carte = AppDriver.WaitFor<RechercheProfessionnel>().FindByName<CustomMap>("RechercheMap");
                    // The professional without a numeric latitude gets no marker, leaving three.
                    Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Count(l => l.StartsWith("Marker ")) == 3));
                    // Centred on that professional, the map uses 0 for the latitude it cannot read
                    // and keeps the longitude.
                    Assert.Equal((0, 55.4489), AndroidHost.Run(() => (carte.VisibleRegion.Center.Latitude, carte.VisibleRegion.Center.Longitude)));
                    Assert.DoesNotContain(AppDriver.Output(), l => l.StartsWith("Exception"));
                });
            }
            finally { AndroidHost.Run(() => { fontaine.latitude = latitude; ProSante_BD.save(fontaine); }); }
        }

        static void Open()
        {
            AppDriver.SignIn();
            AppDriver.Tap("Professionnels de santé");
            AppDriver.WaitFor<MoteurRechercherProfessionnel>();
            // The page asks the position as it appears (posted to the UI loop); one more turn of the loop lets it finish.
            Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Contains("Page MoteurRechercherProfessionnel Professionnels de santé")));
            // Runs an empty job through the driver to give the page's posted work its turn.
            AppDriver.On(p => 0);
        }

        // The device position the geolocator stand-in reads when asked (unset: no fix).
        static void WithPosition(string position, Action job)
        {
            // Keeps the previous value so it is restored afterwards, unset again if it was unset.
            var old = Environment.GetEnvironmentVariable("LANSARA_POSITION");
            Environment.SetEnvironmentVariable("LANSARA_POSITION", position);
            try { job(); }
            finally { Environment.SetEnvironmentVariable("LANSARA_POSITION", old); }
        }

        /// <summary>
        /// A null item sets index -1, which clears the picker; an item not in the list gives -1 as
        /// well.
        /// </summary>
        static void Pick(string picker, string item) => AppDriver.On(p => { var k = p.FindByName<Picker>(picker); k.SelectedIndex = item == null ? -1 : k.Items.IndexOf(item); });

        // The switch looks the address up in the background and always rewrites the address label when done: cleared first to see it.
        static void AroundMe(bool on)
        {
            AppDriver.On(p => { p.FindByName<Label>("LabelTextAutourDeMoi").Text = null; p.FindByName<Switch>("SwitchAroundMe").IsToggled = on; });
            // Waits until the background lookup writes the label again.
            Assert.True(AndroidHost.WaitUntil(() => Text("LabelTextAutourDeMoi") != null));
        }

        static int[] Ids() => Rows().Select(r => r.IdProsante).ToArray();
        static string Text(string label) => AppDriver.On(p => p.FindByName<Label>(label).Text);
        static GridControl Grid(Page p) => p.FindByName<GridControl>("GridListeProfessionnel");
        /// <summary>
        /// Casts each row's data to ProSanteVisuel; Grid(p) is looked up again for each row.
        /// </summary>
        static List<ProSanteVisuel> Rows() => AppDriver.On(p => Enumerable.Range(0, Grid(p).RowCount).Select(i => (ProSanteVisuel)Grid(p).GetRow(i).DataObject).ToList());

        static List<ListItem> Listed(Page p) => ((IEnumerable<ListItem>)p.FindByName<ListView>("SelectedView").ItemsSource).ToList();

        // The phone label of a listed professional, as the list view draws it from its item template.
        static Label PhoneLabel(ListView list, ListItem item)
        {
            // A fresh cell from the template, bound to the item; the phone label is its only label
            // with a gesture recognizer, and Single throws otherwise.
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return AppDriver.Descendants(cell.View).OfType<Label>().Single(l => l.GestureRecognizers.Count > 0);
        }

        // The phone label of a row's "Adresse" cell, as the grid draws it from the column's template.
        static Label PhoneLabel(GridControl grid, int row)
        {
            var cell = (View)((TemplateColumn)grid.Columns.First(c => c.FieldName == "Adresse")).DisplayTemplate.CreateContent();
            // The wrapper gives the template a binding context with the row's data under Source;
            // it is not kept after that.
            new ContentView { Content = cell, BindingContext = new { Source = grid.GetRow(row).DataObject } };
            return AppDriver.Descendants(cell).OfType<Label>().Single(l => l.GestureRecognizers.Count > 0);
        }
    }
}
