/*
 * Code-behind for the ArtNet universe list, which also opens the credit-ordering window. The
 * constructor builds the universes view model from four IoC services, exposes it through ViewModel
 * and sets up a live sort on MappedUniverse. When the user clicks that column's header, the grid's
 * default sort is replaced by a comparer on MappedUniverse in the chosen direction. The Order
 * Credits button reads dongle data first and shows only an information message when that data is
 * unavailable.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Torverex.Base;
using Torverex.Base.Protection;
using Sympholight.Hasp;
using ActiproSoftware.Windows.Themes;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Sympholight.EDmx;
using Sympholight.EDmx.ViewModel;
using Sympholight.MessageBoxThemed;

namespace Sympholight.EDmx.View
{
    /// <summary>
    /// Interaction logic for ArtNetUniverseView.xaml
    /// </summary>
    public partial class ArtNetUniverseView
    {
        /// <summary>
        /// Created once in the constructor and handed out through ViewModel, so callers such as the
        /// bulk-add dialog can work on the same instance.
        /// </summary>
        private readonly ArtNetUniversesViewModel _ArtNetUniversesViewModel;

        public ArtNetUniverseView()
        {
            _ArtNetUniversesViewModel = new ArtNetUniversesViewModel(IoC.Get<ArtNetUniverseRepositorySympholight>(),
                IoC.Get<ArtNetDeviceRepositorySympholight>(), IoC.Get<ISystemModel>(), IoC.Get<CreditManager>());
            DataContext = ViewModel;
            InitializeComponent();

            // Live sorting lets rows re-sort when MappedUniverse changes after the view is shown,
            // starting in ascending order.
            UniversesDataGrid.Items.IsLiveSorting = true;
            UniversesDataGrid.Items.SortDescriptions.Add(new SortDescription("MappedUniverse", ListSortDirection.Ascending));
        }

        public ArtNetUniversesViewModel ViewModel => _ArtNetUniversesViewModel;

        private void HandleButtonClickOrderCredits(object sender, RoutedEventArgs e)
        {
            var dongleAccess = IoC.Get<IHaspExtendedAccess>();

            // A null dongle id becomes 0, so "no id" and "id 0" both lead to the information
            // message below.
            var dongleId = dongleAccess.GetDongleId() ?? 0;

            // The only values used from GetCurrentInformation are the current and maximum credits;
            // a false return counts as unavailable, the same as a missing dongle.
            if (dongleId == 0 ||
                !dongleAccess.GetCurrentInformation(out _, out _, out _, out _, out var currentCredits, out var maxCredits, out _))
            {
                MessageBoxThemed.MessageBox.Show(Application.Current.MainWindow, Sympholight.Properties.Resources.OrderCreditsNotPossible,
                    Sympholight.Properties.Resources.OrderCreditsWindow_Title, MessageBoxButton.OK, MessageBoxImage.Information);

                return;
            }

            var orderCreditsWindow = new OrderCreditsWindow(dongleId, currentCredits, maxCredits)
            {
                ShowActivated = true,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Gives the new window the same theme as this view, so the dialog matches the screen
            // it was opened from.
            ThemeManager.SetTheme(orderCreditsWindow, ThemeManager.GetTheme(this));

            orderCreditsWindow.ShowDialog();
        }

        private void UniversesDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var sortedColumn = e.Column;
            // Only the MappedUniverse column is handled here; every other column falls through to
            // the DataGrid's default sorting.
            if (sortedColumn.SortMemberPath == "MappedUniverse")
            {
                e.Handled = true;

                // Flips the direction. A column that is unsorted (SortDirection null) or
                // descending becomes ascending, and an ascending column becomes descending.
                var newDirection = sortedColumn.SortDirection == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;

                // The header arrow is set by hand because the default handling is suppressed.
                // Assigning CustomSort on the ListCollectionView replaces its SortDescriptions,
                // including the one added in the constructor.
                sortedColumn.SortDirection = newDirection;
                ((ListCollectionView) CollectionViewSource.GetDefaultView(((DataGrid) sender).ItemsSource)).CustomSort =
                    new GridIpComparer(newDirection);
            }
        }

        /// <summary>
        /// Orders rows by MappedUniverse with StringLogicalComparer. Every item must be an
        /// ArtNetUniverseMappingViewModel, or the casts in Compare throw.
        /// </summary>
        private sealed class GridIpComparer : IComparer
        {
            private readonly ListSortDirection _listSortDirection;

            public GridIpComparer(ListSortDirection listSortDirection)
            {
                _listSortDirection = listSortDirection;
            }

            public int Compare(object x, object y)
            {
                if (_listSortDirection == ListSortDirection.Ascending)
                {
                    return StringLogicalComparer.Compare(((ArtNetUniverseMappingViewModel)x).MappedUniverse, ((ArtNetUniverseMappingViewModel) y).MappedUniverse);
                }

                // Descending order negates the ascending result, so a pair that compares as -1
                // ascending returns 1 here.
                return -1*StringLogicalComparer.Compare(((ArtNetUniverseMappingViewModel) x).MappedUniverse, ((ArtNetUniverseMappingViewModel) y).MappedUniverse);
            }
        }
    }
}
