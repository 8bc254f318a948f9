/*
 * A design-time UDP sender block whose TargetDisplayName shows the target address, port and
 * encoding; the name is set at construction and rebuilt after any of those three properties
 * changes.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Point = System.Windows.Point;

namespace A
{
    internal sealed class UdpSenderDesignTimeBlock : DesignTimeBlock
    {
        public UdpSenderDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, UdpSenderBlockDefinition.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80d)
        {
            this.TargetDisplayName = BuildTargetDisplayName();
        }
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            // LocalPortProperty is left out of this check, in line with BuildTargetDisplayName,
            // which does not show the local port; changes to it go through the base handler only.
            if (property.Descriptor == UdpSenderBlockDefinition.AddressProperty || property.Descriptor == UdpSenderBlockDefinition.PortProperty || property.Descriptor == UdpSenderBlockDefinition.EncodingProperty)
            {
                this.TargetDisplayName = BuildTargetDisplayName();
            }
        }
        private string BuildTargetDisplayName()
        {
            string propertyValue =
                this.GetPropertyValue<string, string>(UdpSenderBlockDefinition.AddressProperty);
            long propertyValue2 =
                this.GetPropertyValue<long, long>(UdpSenderBlockDefinition.PortProperty);
            // The fully qualified enum is the same StringEncoding type that the receiver block
            // imports with a using directive.
            Torverex.Contracts.Internal.Data.StringEncoding propertyValue3 =
                this.GetPropertyValue<Torverex.Contracts.Internal.Data.StringEncoding, Torverex.Contracts.Internal.Data.StringEncoding>(UdpSenderBlockDefinition.EncodingProperty);
            return string.Format(OPS.K(102193), propertyValue, propertyValue2, propertyValue3);
        }
    }
}
