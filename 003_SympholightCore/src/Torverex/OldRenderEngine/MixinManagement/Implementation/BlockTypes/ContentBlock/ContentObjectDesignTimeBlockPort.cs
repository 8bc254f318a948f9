using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock
{
    /// <summary>
    /// Design-time data port of a value data type.
    /// </summary>
    internal sealed class ContentObjectDesignTimeBlockPort : DesignTimeDataPort
    {
        public ContentObjectDesignTimeBlockPort(DataPortDescriptor descriptor, IDesignTimeBlock owner)
            : base(descriptor, owner)
        {
        }
    }
}
