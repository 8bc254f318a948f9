using System.Windows.Controls;

namespace Sympholight
{
    public partial class DistributedLightingSystemConfiguration : UserControl
    {
        public DistributedLightingSystemConfiguration()
        {
            InitializeComponent();

            // The view model is set only for the new engine; otherwise the control keeps whatever
            // DataContext it inherits.
            if (Torverex.Base.IoC.Get<Torverex.Contracts.Internal.ISympholightConfigurationInternal>().UsesNewEngine)
            {
                // update model object with underlying object
                DataContext = new DistributedLightingSystemConfigurationViewModel(Torverex.Base.IoC.Get<Torverex.Contracts.Internal.IDistributedLightingSystem>());
            }
        }
    }
}
