using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Filtering
{
    /// <summary>
    /// The inputs of a filtering data block: the sample value and the trigger that takes it.
    /// Blocks that rebuild their own ports from saved ones (the switch/case block) skip these.
    /// </summary>
    public static class DesignTimeFilteringDataBlock
    {
        public static readonly IPortDescriptor SampleInput = new DoublePortDescriptor("SampleInput", "Sample", PortDirection.In, AllowedPortModes.Passive);

        public static readonly IPortDescriptor TriggerInput = new EventInPortDescriptor("TriggerInput", "Trigger");
    }
}
