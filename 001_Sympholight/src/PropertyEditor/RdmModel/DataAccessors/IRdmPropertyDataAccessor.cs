/*
 * Extends the Actipro property-grid data accessor with the RDM property descriptor that backs it.
 */
using Sympholight.Properties;
using Sympholight.PropertyEditor.RdmModel;
using Sympholight.PropertyEditor.RdmModel.Properties;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors 
{
    public interface IRdmPropertyDataAccessor : ActiproSoftware.Windows.Controls.PropertyGrid.Primitives.IPropertyDataAccessor
    {
        RdmPropertyDescriptorBase Descriptor
        {
            get;    
        }
    }
}
