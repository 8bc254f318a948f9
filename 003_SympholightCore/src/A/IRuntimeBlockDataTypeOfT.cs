/*
 * Generic counterpart of IRuntimeBlockDataType, parameterised by value and persistent types, that
 * adds only the two K factories for runtime ports and runtime block properties.
 */
namespace A
{
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;

    internal interface IRuntimeBlockDataType<TValue, TPersistent> : IBlockDataType<TValue, TPersistent>
    {
        RuntimePort K(RuntimeBlock block, IPortDescriptor port, IPortAttribute[] attributes);
        RuntimeBlockProperty K(RuntimeBlock block, BlockPropertyDescriptor descriptor);
    }
}
