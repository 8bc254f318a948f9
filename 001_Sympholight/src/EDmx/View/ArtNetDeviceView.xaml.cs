/*
 * Code-behind for the ArtNet device view: its view model wraps the device repository resolved from
 * IoC and is set as DataContext before InitializeComponent, so bindings find it when the XAML
 * loads.
 */
using Torverex.Base;
using Torverex.Sympholight.EDmx;
using Sympholight.EDmx.ViewModel;

namespace Sympholight.EDmx.View
{
    /// <summary>
    /// Interaction logic for ArtNetDeviceView.xaml
    /// </summary>
    public partial class ArtNetDeviceView
    {
        public ArtNetDeviceView()
        {
            DataContext = new ArtNetDeviceViewModel(IoC.Get<ArtNetDeviceRepositorySympholight>());
            InitializeComponent();
        }
    }
}
