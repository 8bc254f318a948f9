/*
 * A singleton factory that registers the UDP sender type under a fixed hierarchy entry and creates
 * a UdpSenderDesignTimeBlock for each request.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class UdpSenderBlockFactory : DesignTimeBlockFactory
    {
        private UdpSenderBlockFactory()
            : base(UdpSenderBlockDefinition.Type, hierarchyElement)
        {
        }
        /// <summary>
        /// Must be declared above Instance. Static initializers run in textual order, and
        /// Instance's constructor passes this field to the base.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(OPS.K(71954), OPS.K(102865), 110, 6, string.Empty, OPS.K(102882), true, true, false);
        public static UdpSenderBlockFactory Instance = new UdpSenderBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string typeName, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            // typeName is not used; every block is built for the sender type.
            return new UdpSenderDesignTimeBlock(model, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }
    }
}
