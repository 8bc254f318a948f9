/*
 * Minimal IBlockType that stores whatever the constructor receives and returns it unchanged
 * through read-only members. It does no validation or copying. Null lists, such as the ports and
 * interchangeable inputs passed by SmartPulseRuntimeBlockType, reach callers as null, and changes
 * made to a passed-in array show through.
 */
using System.Collections.Generic;
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    class SmartPulseRuntimeType:SympholightCore.Workflow.Model.IBlockType
    {
        /// <summary>
        /// These three lists hold the caller's references directly; readonly fixes only the
        /// reference, not the list contents.
        /// </summary>
        private readonly System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor> interchangeableInputs;
        private readonly System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor> properties;
        private readonly System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.IPortDescriptor> ports;

        public System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor> InterchangeableInputDescriptors
        {
            get
            {
                return interchangeableInputs;
            }
        }

        /// <summary>
        /// Get-only auto-properties like this one can be set only in the constructor.
        /// </summary>
        public bool IsInstanceBased
        {
            get;
        }

        public System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor> PropertyDescriptors
        {
            get
            {
                return properties;
            }
        }

        public System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.IPortDescriptor> PortDescriptors
        {
            get
            {
                return ports;
            }
        }

        /// <summary>
        /// Set from supportsDevices; SmartPulseRuntimeBlockType passes true.
        /// </summary>
        public bool SupportsDevices
        {
            get;
        }

        public string Id
        {
            get;

        }

        public string Name
        {
            get;

        }

        public string TargetGroupName
        {
            get;

        }

        /// <summary>
        /// The parameters map one to one onto members, and nothing is checked, so an empty id or
        /// name is accepted.
        /// </summary>
        public  SmartPulseRuntimeType(
            string id,
            string name,
            bool isInstanceBased,
            bool supportsDevices,
            System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.IPortDescriptor> ports,
            System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor> properties,
            System.Collections.Generic.IList<SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor> interchangeableInputs
            )
        {
            Id = id;
            Name = name;
            IsInstanceBased = isInstanceBased;
            SupportsDevices = supportsDevices;
            // Assigned through this. because the parameters shadow the field names.
            this.ports = ports;
            this.properties = properties;
            this.interchangeableInputs = interchangeableInputs;
        }

    }
}
