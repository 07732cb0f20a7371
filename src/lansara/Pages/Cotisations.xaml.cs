/*
 * Shows the connected user's reglements in a grid and loads more of them on demand. The
 * constructor takes the repository's Reglements collection as the bound list and wires a load-more
 * command. Each run of that command hands the current list to the repository, asks it to load
 * more, reads the collection back, rebinds the grid and selects the last row. The command stays
 * executable while its run count is below a count that Reglement_BD returns for the connected
 * user.
 */
using DataAccess;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace lansara.Pages
{
    public partial class Cotisations : ContentPage
    {
        private static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create<Cotisations, LoadMoreDataCommand>(o => o.LoadMoreCommand, null, BindingMode.OneWay);

        public class LoadMoreDataCommand : System.Windows.Input.ICommand
        {
            public event EventHandler CanExecuteChanged;

            readonly Action _execute;
            /// <summary>
            /// Counts executions; CanExecute queries Reglement_BD again on every call and compares
            /// the result with this count.
            /// </summary>
            int _numOfLoadMore = 0;

            public LoadMoreDataCommand(Action execute)
            {
                _execute = execute;
            }

            public bool CanExecute(object parameter)
            {
                // With a database count of 3, the command runs at counts 0, 1 and 2, then reports
                // false.
                return _numOfLoadMore < Reglement_BD.GetCountAnneeGlissante(TerminalUtils.getIdUtilisateurConnecte());
            }

            public void Execute(object parameter)
            {
                // The count rises before the action runs, so a load that throws still uses up one
                // allowed run.
                ++_numOfLoadMore;
                _execute();
            }
        }

        public Cotisations()
        {
            InitializeComponent();
            this.Repository = new ReglementsRepository();
            this.ListeReglements = Repository.Reglements;
            this.LoadMoreCommand = new LoadMoreDataCommand(ExecuteLoadMoreCommand);

            GridListeCotisation.ItemsSource = ListeReglements;

            // The page is its own binding context, so XAML bindings resolve against its
            // properties.
            this.BindingContext = this;
        }

        void ExecuteLoadMoreCommand()
        {
            // The repository loads from the list currently bound rather than from its own earlier
            // copy.
            Repository.Reglements = this.ListeReglements;
            Repository.LoadMoreReglements();
            this.ListeReglements = Repository.Reglements;

            GridListeCotisation.ItemsSource = ListeReglements;

            // With an empty list this sets the handle to -1.
            GridListeCotisation.SelectedRowHandle = ListeReglements.Count - 1;
        }

        private ReglementsRepository Repository { get; set; }
         
        public static readonly BindableProperty ReglementsProperty =
            BindableProperty.Create<Cotisations, ObservableCollection<ReglementVisuel>>(o => o.ListeReglements, default(ObservableCollection<ReglementVisuel>), BindingMode.OneWay);

        public ObservableCollection<ReglementVisuel> ListeReglements
        {
            get { return (ObservableCollection<ReglementVisuel>)GetValue(ReglementsProperty); }
            set { SetValue(ReglementsProperty, value); }
        }
        public LoadMoreDataCommand LoadMoreCommand
        {
            get { return (LoadMoreDataCommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }
    }
}
