/*
 * Non-generic runtime side of a block data type: it builds runtime ports and properties for a
 * block, maps a property descriptor through J, and applies a value through O.
 */
namespace A
{
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;

    internal interface IRuntimeBlockDataType : IBlockDataType
    {
        /// <summary>
        /// DynamicPortDescriptor.E casts an explicitly chosen data type to this interface and calls
        /// this overload to build the runtime port.
        /// </summary>
        RuntimePort K(RuntimeBlock block, IPortDescriptor port, IPortAttribute[] attributes);

        RuntimeBlockProperty K(RuntimeBlock block, BlockPropertyDescriptor descriptor);

        BlockPropertyDescriptor J(BlockPropertyDescriptor descriptor);

        void O(IDesignTimeBlockProperty property, RuntimeBlockProperty runtimeProperty, object value);
    }
}
