/*
 * Descriptor with ValueType fixed to RdmSetEventAttribute, the type RdmSetEventProperty reports.
 * Other arguments pass unchanged to the base, so two such descriptors are equal when their
 * identifier and access class match.
 */
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public class RdmSetEventPropertyDescriptor : RdmPropertyDescriptorBase
    {
        public RdmSetEventPropertyDescriptor(
           string identifier,
           RdmAccessibilityClass propertyAccess,
           string description,
            string displayName,
           string category,
           TypeConverter converter=null)  : base(identifier, typeof(RdmSetEventAttribute),propertyAccess, description, displayName, category,converter)
        {
        }


    }
}
