/*
 * End-to-end tests of the reimbursement screens and of the rolling-year queries behind them. The
 * first test signs in, marks one stored reimbursement unread, and opens the list. It then reads
 * the grid rows back as RemboursementVisuel objects to check the order, amounts, month labels and
 * read flags. It then taps rows to open their detail. The second test inserts its own rows with
 * ids 990000 to 990004, checks which ones the rolling-year queries return, and deletes them in a
 * finally block. Database and view access goes through AndroidHost.Run.
 */
using DataAccess;
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Theme;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Visuel = lansara.Pages.Remboursements.RemboursementVisuel;

namespace lansara.Tests
{
    public class RemboursementsTests
    {
        [Fact]
        public void TheReimbursementsOfTheRollingYearAreNumberedByMonthMarkedReadAndARowOpensItsDetail()
        {
            AppDriver.SignIn();
            // Only the newest is unread.
            AndroidHost.Run(() => { foreach (var r in Remboursement_BD.GetListeRemboursementsAnneeGlissante(AppDriver.MarieId)) { r.non_lu = r.id_remboursement == 6101 ? 1 : 0; Remboursement_BD.save(r); } });
            AppDriver.Tap("Mes remboursements");
            var page = AppDriver.WaitFor<Remboursements>();
            var grille = AndroidHost.Run(() => AppDriver.Descendants(page).OfType<GridControl>().Single());
            // Each row's DataObject is cast to the visual model, so `lignes` follows the grid's
            // displayed order.
            var lignes = AndroidHost.Run(() => Enumerable.Range(0, grille.RowCount).Select(i => (Visuel)grille.GetRow(i).DataObject).ToList());

            // 6109, paid 420 days ago, is older than the rolling year.
            Assert.Equal(Enumerable.Range(6101, 8), lignes.Select(l => l.IdRemboursement));
            // string.Format uses the current culture, so the decimal separator matches the app's
            // own formatting of the first row's paid and billed amounts.
            Assert.Equal(string.Format("{0} €|{1} €", 43.4, 13.02), lignes[0].MontantPaye + "|" + lignes[0].MontantFacture);
            // n is the month counter shown in `periode`; it starts at 1 and grows each time a
            // row's month differs from the previous row's. For example, dates 10/05, 02/05 and
            // 28/04 give labels starting "1 - ", "1 - " and "2 - ".
            int n = 1;
            for (int i = 0; i < lignes.Count; i++)
            {
                var date = DateTime.ParseExact(lignes[i].date, "dd/MM/yyyy", null);
                // Only the Month number of the two dates is compared.
                if (i > 0 && date.Month != DateTime.ParseExact(lignes[i - 1].date, "dd/MM/yyyy", null).Month) n++;
                Assert.Equal(n + " - " + date.ToString("MMMM-yyyy"), lignes[i].periode);
            }
            // Shown unread this once, then stored as read.
            Assert.Equal(new[] { false }.Concat(Enumerable.Repeat(true, 7)), lignes.Select(l => l.read));
            // Displaying the list also writes the read state back, so every stored row now has
            // non_lu 0.
            Assert.All(AndroidHost.Run(() => Remboursement_BD.GetListeRemboursementsAnneeGlissante(AppDriver.MarieId)), r => Assert.Equal(0, r.non_lu));
            Assert.Equal(Color.FromHex("#45B4E9"), ThemeManager.Theme.HeaderCustomizer.BackgroundColor);

            // A second tap before the detail is shown opens nothing more.
            int clics = AppDriver.Output().Count(l => l == "click");
            // Both taps run in one call, so the second tap lands before the detail page is pushed;
            // only the first tap (row 1, reimbursement 6102) should open a page.
            AppDriver.On(p => { grille.TapCell(1, "date"); grille.TapCell(0, "date"); });
            var detail = AppDriver.WaitFor<DetailRemboursements>();
            Assert.Equal(clics + 1, AppDriver.Output().Count(l => l == "click"));
            Assert.Single(AppDriver.On(p => p.Navigation.NavigationStack.OfType<DetailRemboursements>().ToList()));
            string s = DateTime.Today.AddDays(-25).ToString("dd/MM/yyyy"), f = "{0} €|{1} €|{2} €";
            // These are the two detail rows of 6102 in the column order used by Detail, with care
            // dates 25 days back and the paid, Rc and Ro amounts.
            Assert.Equal(new[] { $"Monture|PAYET Marie|{s}|{s}|" + string.Format(f, 180, 99.95, 0.05), $"Verres|PAYET Marie|{s}|{s}|" + string.Format(f, 240, 149.91, 0.09) },
                Detail(detail));
            // The stored detail ids for 6102 come back in the same order as the grid rows above.
            Assert.Equal(new[] { 61021, 61022 }, AndroidHost.Run(() => DetailRemboursement_BD.getListeDetailRemboursements(6102).Select(d => d.id_detailremboursement)));

            // Back on the list, a tap opens the tapped row's detail again.
            AppDriver.On(p => p.Navigation.PopAsync(false));
            AppDriver.WaitFor<Remboursements>();
            AppDriver.On(p => grille.TapCell(0, "date"));
            // Row 0 is 6101, whose detail lines all name PAYET Lucas; this shows the detail
            // follows the tapped row after returning to the list.
            Assert.All(Detail(AppDriver.WaitFor<DetailRemboursements>()), l => Assert.StartsWith("PAYET Lucas", l.Split('|')[1]));
        }

        [Fact]
        public void TheRollingYearKeepsTheMembersLastTwelveMonthsNewestFirst()
        {
            AppDriver.Start();
            const string m = "annee-glissante";
            // debut is exactly twelve months back and is expected inside the range; debut minus
            // one day is expected outside it.
            DateTime debut = DateTime.Today.AddMonths(-12), jour = DateTime.Today;
            var dates = new[] { debut, debut.AddDays(-1), jour, jour, jour.AddDays(-3) };
            var membres = new[] { m, m, m, "autre-membre", m };
            try
            {
                var (remboursements, reglements, nombre) = AndroidHost.Run(() =>
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Remboursement_BD.save(new Remboursement { id_remboursement = 990000 + i, id_utilisateur = membres[i], date_paiement = dates[i] });
                        // The last payment is inactive.
                        Reglement_BD.save(new Reglement { id_reglement = 990000 + i, id_utilisateur = membres[i], date_reglement = dates[i], Inactif = i / 4 });
                    }
                    return (Remboursement_BD.GetListeRemboursementsAnneeGlissante(m), Reglement_BD.GetListeReglementsAnneeGlissante(m), Reglement_BD.GetCountAnneeGlissante(m));
                });
                // Expected newest first: 990002 (today), 990004 (three days ago), 990000 (the
                // boundary day). 990001 is one day too old and 990003 belongs to another member.
                Assert.Equal(new[] { 990002, 990004, 990000 }, remboursements.Select(r => r.id_remboursement));
                // 990004 is dropped here because it is inactive, and the count below agrees with
                // this list.
                Assert.Equal(new[] { 990002, 990000 }, reglements.Select(r => r.id_reglement));
                Assert.Equal(2, nombre);
            }
            finally
            {
                // The finally block removes the inserted rows even when an assertion fails,
                // holding the lock on Data.Connection while it deletes.
                AndroidHost.Run(() =>
                {
                    lock (Data.Connection)
                        for (int i = 0; i < 5; i++) { Data.Connection.Delete<Remboursement>(990000 + i); Data.Connection.Delete<Reglement>(990000 + i); }
                });
            }
        }

        /// <summary>
        /// Flattens each row of the detail page's single grid into one pipe-joined string, in the
        /// column order LibelleActe, NomPrenomBeneficiaire, DateDebutSoins, DateFinSoins,
        /// MontantPaye, Rc, Ro.
        /// </summary>
        static List<string> Detail(DetailRemboursements page) => AndroidHost.Run(() =>
        {
            var g = AppDriver.Descendants(page).OfType<GridControl>().Single();
            return Enumerable.Range(0, g.RowCount).Select(i => string.Join("|", "LibelleActe NomPrenomBeneficiaire DateDebutSoins DateFinSoins MontantPaye Rc Ro"
                .Split(' ').Select(c => g.GetCellValue(i, c)))).ToList();
        });
    }
}
