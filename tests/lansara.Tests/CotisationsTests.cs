/*
 * Checks the payments page of a signed-in member. It opens the payments tile and finds the page's
 * single data grid. It reads the grid's rows as pipe-joined strings and compares them with rows
 * built from offsets to today's date. It then asks the grid for more rows until it stops, checking
 * the row count, the order and the selected row at each stage.
 */
using DataAccess;
using DevExpress.Mobile.DataGrid;
using lansara.Pages;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class CotisationsTests
    {
        [Fact]
        public void ThePaymentsOfTheRollingYearComeTenAtATimeAndLoadingMoreSelectsTheLastRow()
        {
            AppDriver.SignIn();
            AppDriver.Tap("Mes cotisations");
            var page = AppDriver.WaitFor<Cotisations>();
            // Walks the page's visual tree for the grid; Single fails the test if the page holds
            // none or more than one.
            var grille = AndroidHost.Run(() => AppDriver.Descendants(page).OfType<GridControl>().Single());
            var lignes = Lignes(grille);
            // The first load shows only ten rows of the year's payments.
            Assert.Equal(10, lignes.Count);
            Assert.Equal(Ligne(-10, "Prélèvement", "Lansara Santé Confort", 0, 142.6), lignes[0]);
            Assert.Contains(Ligne(-150, "Appel de cotisation", "Lansara Prévoyance Obsèques", 96, 0), lignes);

            // The first request for more must report success before the full year is checked.
            Assert.True(AndroidHost.Run(() => grille.LoadMore()));
            lignes = Lignes(grille);
            // 14 payments in the year: the one of 400 days ago is not listed.
            Assert.Equal(14, lignes.Count);
            // Row handles start at 0, so 13 is the last of the 14 rows.
            Assert.Equal(13, AndroidHost.Run(() => grille.SelectedRowHandle));
            // Each row starts with its date in dd/MM/yyyy, so splitting on '|' and parsing the
            // first part gives the dates in display order.
            var dates = lignes.Select(l => DateTime.ParseExact(l.Split('|')[0], "dd/MM/yyyy", null)).ToList();
            Assert.Equal(dates.OrderByDescending(d => d), dates);
            Assert.Equal(DateTime.Today.AddDays(-315), dates.Last());

            // Once all are shown, the grid stops asking; no row is added meanwhile.
            int demandes = 0;
            while (demandes < 100 && AndroidHost.Run(() => grille.LoadMore())) demandes++;
            Assert.True(demandes < 100, "the grid never stops loading more");
            Assert.Equal(14, AndroidHost.Run(() => grille.RowCount));
            Assert.Equal(13, AndroidHost.Run(() => grille.SelectedRowHandle));
        }

        /// <summary>
        /// Builds an expected row in the same shape Lignes reads: jours is an offset from today
        /// (-10 is ten days ago), and both amounts are formatted with a trailing euro sign.
        /// </summary>
        static string Ligne(int jours, string libelle, string contrat, double debit, double credit) => string.Join("|",
            DateTime.Today.AddDays(jours).ToString("dd/MM/yyyy"), libelle, contrat, string.Format("{0} €", debit), string.Format("{0} €", credit));

        /// <summary>
        /// Reads rows 0 to RowCount-1 as ReglementVisuel; a row of another type gives null, which
        /// throws when its fields are joined.
        /// </summary>
        static List<string> Lignes(GridControl g) => AndroidHost.Run(() => Enumerable.Range(0, g.RowCount)
            .Select(i => g.GetRow(i).DataObject as ReglementVisuel).Select(r => string.Join("|", r.date, r.libelle, r.nom_contrat, r.debit, r.credit)).ToList());
    }
}
