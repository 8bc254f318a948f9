/*
 * A design-time UDP receiver block that keeps TargetDisplayName in step with its address, port and
 * encoding properties. The constructor sets the name from the current values, and
 * OnPropertyChanged rebuilds it after any of those three changes.
 */
using System;
using Torverex.Base.Logging;
using Torverex.Contracts.Internal.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Point = System.Windows.Point;

namespace A
{
    internal sealed class UdpReceiverDesignTimeBlock : DesignTimeBlock
    {
        public UdpReceiverDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, UdpReceiverBlockDefinition.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80d)
        {
            // Setting the name here means it exists from creation, before any property change
            // arrives.
            this.TargetDisplayName = BuildTargetDisplayName();
        }
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            // Only these three descriptors trigger a rebuild; a change to TextProperty goes
            // through the base handler and leaves the name as it is.
            if (property.Descriptor == UdpReceiverBlockDefinition.AddressProperty || property.Descriptor == UdpReceiverBlockDefinition.PortProperty || property.Descriptor == UdpReceiverBlockDefinition.EncodingProperty)
            {
                this.TargetDisplayName = BuildTargetDisplayName();
            }
        }
        private string BuildTargetDisplayName()
        {
            string propertyValue =
                this.GetPropertyValue<string, string>(UdpReceiverBlockDefinition.AddressProperty);
            long propertyValue2 =
                this.GetPropertyValue<long, long>(UdpReceiverBlockDefinition.PortProperty);
            StringEncoding propertyValue3 = this.GetPropertyValue<StringEncoding, StringEncoding>(UdpReceiverBlockDefinition.EncodingProperty);
            return string.Format(OPS.K(102193), propertyValue, propertyValue2, propertyValue3);
        }
    }
}
