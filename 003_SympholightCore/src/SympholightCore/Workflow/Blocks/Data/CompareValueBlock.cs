/*
 * Declares the static descriptors of the block that compares a value of any data type: its value
 * type and operator properties, its boolean result port and its block type.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Data
{
    /// <summary>
    /// Descriptors of the block that compares a value of any data type.
    /// </summary>
    internal static class CompareValueBlock
    {
        #region Labels
        /// <summary>
        /// Mutable static text with no initializer, so each stays null until assigned elsewhere.
        /// </summary>
        public static string ValueLabel;
        public static string OperatorLabel;
        public static string ResultLabel;
        #endregion

        #region Workflow properties
        public static readonly DataTypePropertyDescriptor PropertyValueType = new DataTypePropertyDescriptor("CompareValueType", "CompareValueType",
            BlockDataTypes.UnfilteredType, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "CompareValueTypeName", "CompareDescription");

        /// <summary>
        /// Defaults to Equals when no operator is set at design time.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<CompareOperator> PropertyOperator = new EnumBlockPropertyDescriptor<CompareOperator>("CompareOperator", "CompareOperator",
            CompareOperator.Equals, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "CompareOperatorName", "CompareDescription");
        #endregion

        #region Workflow chart ports
        public static readonly BoolPortDescriptor PortResult = new BoolPortDescriptor("CompareResult", "CompareResultId", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
        #endregion

        #region Block descriptors
        /// <summary>
        /// The block type lists the result port and the value type property as its port and
        /// property descriptors.
        /// </summary>
        public static readonly IBlockType RealBlockType = new BlockTypeModel("CompareValue", "CompareValueId", true,
            new IPortDescriptor[] { PortResult }, new BlockPropertyDescriptor[] { PropertyValueType }, null);
        #endregion
    }
}
