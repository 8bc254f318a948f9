/*
 * A singleton factory that registers the UDP receiver type under a fixed hierarchy entry and
 * creates a UdpReceiverDesignTimeBlock for each request.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class UdpReceiverBlockFactory : DesignTimeBlockFactory
    {
        private UdpReceiverBlockFactory()
            : base(UdpReceiverBlockDefinition.Type, hierarchyElement)
        {
        }
        /// <summary>
        /// Shares its first key and the number 110 with the UDP sender factory's entry and differs
        /// in the next number, 7 against 6. It must stay above Instance, which reads this field
        /// during construction.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(OPS.K(71954), OPS.K(102170), 110, 7, string.Empty, OPS.K(102220), true, true, false);
        public static UdpReceiverBlockFactory Instance = new UdpReceiverBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string typeName, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            // typeName is ignored.
            return new UdpReceiverDesignTimeBlock(model, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }
    }
}
