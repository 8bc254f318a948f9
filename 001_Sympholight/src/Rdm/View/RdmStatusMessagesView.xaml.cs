/*
 * Code-behind for the RDM status messages view. It only keeps its view model in a property and
 * raises PropertyChanged when that property is assigned, so bindings against the view itself pick
 * up the new instance.
 */
namespace Sympholight.Rdm.View
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Sympholight.Rdm.ViewModel;

    /// <summary>
    /// Interaction logic for RdmStatusMessagesView.xaml
    /// </summary>
    public partial class RdmStatusMessagesView : INotifyPropertyChanged
    {        
        private RdmStatusMessagesViewModel _rdmDiagnosticsViewModel;

        public RdmStatusMessagesView()
        {
            this.InitializeComponent();
        }

        public RdmStatusMessagesViewModel RdmStatusMessagesViewModel
        {
            get
            {
                return this._rdmDiagnosticsViewModel;
            }
            set
            {
                // There is no equality check, so assigning the same instance again still raises
                // PropertyChanged.
                this._rdmDiagnosticsViewModel = value;
                this.OnPropertyChanged(nameof(RdmStatusMessagesViewModel));
            }
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region protected

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
