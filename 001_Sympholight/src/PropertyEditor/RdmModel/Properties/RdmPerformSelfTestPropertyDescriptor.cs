/*
 * Descriptor whose ValueType is fixed to RdmPerformSelfTestVM; all other arguments pass unchanged
 * to the base.
 */
using Torverex.Devices.Rdm.Enum;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public class RdmPerformSelfTestPropertyDescriptor : RdmPropertyDescriptorBase
    {
        public RdmPerformSelfTestPropertyDescriptor(
           string identifier,
           RdmAccessibilityClass propertyAccess,
           string description,
            string displayName,
           string category,
           TypeConverter converter=null)  : base(identifier, typeof(RdmPerformSelfTestVM),propertyAccess, description, displayName, category,converter)
        {
        }


    }
}
