/*
 * Design-time data port for dynamic port descriptors. It hands the descriptor to the base port and
 * also keeps it typed as DynamicPortDescriptor, so PortDescriptor exposes the dynamic-specific
 * members without a cast.
 */
namespace A
{
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    internal sealed class DesignTimeDynamicDataPort : DesignTimeDataPort, IDesignTimeDataPort, IDesignTimePort, IInterchangeableInputContent, IDesignTimeDataTypeChangable
    {
        private readonly DynamicPortDescriptor descriptor;

        public DesignTimeDynamicDataPort(DynamicPortDescriptor descriptor, IDesignTimeBlock owner)
            : base(descriptor, owner)
        {
            this.descriptor = descriptor;
        }

        public DynamicPortDescriptor PortDescriptor
        {
            get
            {
                return this.descriptor;
            }
        }
    }
}
