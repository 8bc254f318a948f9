/*
 * Describes the pin-container block type. It declares no fixed ports, only a design-time-only
 * port-class property that defaults to data ports and an input-count property that defaults to 2,
 * so DataTypeAnyPinContainerDesignTimeBlock creates all of its ports at design time.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal static class DataTypeAnyPinContainerBlockType
    {
        public static string Title, DataOutputName, EventOutputName;
        public static readonly IBlockType Type;
        public static readonly EnumBlockPropertyDescriptor<PortClass> PortClassProperty = new EnumBlockPropertyDescriptor<PortClass>(EHC.H(77541), EHC.H(77558), PortClass.DataPort, WorkflowPropertyAccess.DesignTimeOnly, EHC.H(105661));
        /// <summary>
        /// The default of 2 matches the lowest count the design-time block accepts.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor InputCountProperty = new Int64BlockPropertyDescriptor(EHC.H(104185), EHC.H(104238), 2, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(104281));

        static DataTypeAnyPinContainerBlockType()
        {
            Type = new BlockType(EHC.H(105762), EHC.H(105762), false, new IPortDescriptor[0], new BlockPropertyDescriptor[] { PortClassProperty, InputCountProperty }, null);
        }
    }
}
