namespace Sympholight.EDmx.View
{
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Torverex.Base;
    using Torverex.Base.Protection;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Sympholight.EDmx;
    using Sympholight.EDmx.ViewModel;

    /// <summary>
    /// Interaktionslogik für StreamingAcnUniverseView.xaml
    /// </summary>
    public partial class StreamingAcnUniverseView
    {
        /// <summary>
        /// Built once here and exposed through ViewModel; the XAML binds to it as DataContext.
        /// </summary>
        private readonly StreamingAcnUniversesViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamingAcnUniverseView" /> class.
        /// </summary>
        public StreamingAcnUniverseView()
        {
            this.viewModel = new StreamingAcnUniversesViewModel(
                    IoC.Get<StreamingAcnUniverseRepositorySympholight>(),
                    IoC.Get<ISystemModel>(),
                    IoC.Get<CreditManager>());

            // DataContext is set before InitializeComponent so bindings resolve against the view
            // model on first load.
            this.DataContext = this.ViewModel;

            this.InitializeComponent();

            // Live sorting re-sorts rows when MappedUniverse changes on an item, not only when the
            // collection changes.
            this.UniversesDataGrid.Items.IsLiveSorting = true;
            // The initial sort is a plain SortDescription; the custom numeric-aware comparer is
            // only installed once the user clicks the MappedUniverse header.
            this.UniversesDataGrid.Items.SortDescriptions.Add(new SortDescription("MappedUniverse", ListSortDirection.Descending));
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public StreamingAcnUniversesViewModel ViewModel => this.viewModel;

        private void HandleButtonClickOrderCredits(object sender, RoutedEventArgs e)
        {
            var haspAccess = IoC.Get<IHaspExtendedAccess>();
            // A null dongle id is folded into 0, so "no dongle" and "id 0" both take the error
            // path below.
            var dongleId = haspAccess.GetDongleId() ?? 0;
            // The order dialog needs both a dongle id and the current credit information; failure
            // of either shows the same message and opens nothing.
            if (dongleId == 0
                || !haspAccess.GetCurrentInformation(
                    out var co,
                    out var cc,
                    out var ci,
                    out var cm,
                    out var cu,
                    out var cs,
                    out var cw))
            {
                MessageBoxThemed.MessageBox.Show(
                    Application.Current.MainWindow,
                    "No credits dongle found.",
                    Sympholight.Properties.Resources.OrderCreditsWindow_Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // Only cu and cs from the credit information are passed on; the other out values are
            // read but unused here.
            var dialog = new Hasp.OrderCreditsWindow(dongleId, cu, cs)
                             {
                                 ShowActivated = true,
                                 Owner = Application.Current.MainWindow,
                                 WindowStartupLocation = WindowStartupLocation.CenterOwner
                             };
            // The dialog copies this view's Actipro theme, since it is created in code rather than
            // inherited from the visual tree.
            ActiproSoftware.Windows.Themes.ThemeManager.SetTheme(dialog, ActiproSoftware.Windows.Themes.ThemeManager.GetTheme(this));
            dialog.ShowDialog();
        }

        private void UniversesDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var column = e.Column;
            // Other columns keep the DataGrid's default sorting; only MappedUniverse is taken
            // over.
            if (column.SortMemberPath != "MappedUniverse")
            {
                return;
            }

            // Marking the event handled stops the DataGrid from applying its own string sort on
            // top of CustomSort.
            e.Handled = true;
            var sortingDirection = ListSortDirection.Ascending;
            // Toggles direction: ascending becomes descending, and unsorted or descending becomes
            // ascending.
            if (column.SortDirection != null && column.SortDirection.Value == ListSortDirection.Ascending)
            {
                sortingDirection = ListSortDirection.Descending;
            }

            column.SortDirection = sortingDirection;
            var dataView = (ListCollectionView)CollectionViewSource.GetDefaultView(((DataGrid)sender).ItemsSource);
            // Setting CustomSort replaces any SortDescriptions on the view, including the initial
            // descending one.
            dataView.CustomSort = new ArtNetUniversesGridSortNumberSolver(sortingDirection);
        }

        /// <summary>
        /// Compares MappedUniverse with a logical string comparer, so that e.g. "u2" sorts before
        /// "u10". Items are cast without checks and must be StreamingAcnUniverseMappingViewModel.
        /// </summary>
        private sealed class ArtNetUniversesGridSortNumberSolver : IComparer
        {
            private readonly ListSortDirection direction;

            public ArtNetUniversesGridSortNumberSolver(ListSortDirection direction)
            {
                this.direction = direction;
            }

            public int Compare(object x, object y)
            {
                if (this.direction == ListSortDirection.Ascending)
                {
                    return Torverex.Base.Utils.StringLogicalComparer.Compare(
                        ((StreamingAcnUniverseMappingViewModel)x).MappedUniverse,
                        ((StreamingAcnUniverseMappingViewModel)y).MappedUniverse);
                }

                // Descending order is the negated ascending result; equal items stay equal.
                return -Torverex.Base.Utils.StringLogicalComparer.Compare(
                           ((StreamingAcnUniverseMappingViewModel)x).MappedUniverse,
                           ((StreamingAcnUniverseMappingViewModel)y).MappedUniverse);
            }
        }
    }
}
