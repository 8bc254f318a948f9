using Sympholight.Properties;
using Sympholight.PropertyEditor.RdmModel;
using Sympholight.PropertyEditor.RdmModel.Properties;
using Torverex.Devices.Contracts.Rdm;
using Torverex.Devices.Contracts.Rdm.DataModel;
using Torverex.Devices.Rdm.DataModel;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors 
{
    /// <summary>
    /// Gives the RdmPropertyDescriptorBase behind a property accessor; it is read-only here.
    /// </summary>
    public interface IRdmPropertyDataAccessor 
    {
        RdmPropertyDescriptorBase Descriptor
        {
            get;    
        }
    }
}
