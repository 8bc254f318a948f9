using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;

namespace SympholightCore.Workflow.Blocks
{
    /// <summary>
    /// The half of the rectangle visibility control block that was in no file: the handler of its
    /// fader's property changes, which the block's outputs follow, and the names under which the
    /// block reads the workflow's double and long data types.
    /// </summary>
    internal sealed partial class RectVisibilityControlBlock
    {
        /// <summary>The data type of the workflow's double ports, under the name the block reads it.</summary>
        private static class DoubleDataType
        {
            public static readonly IBlockDataType Instance = SympholightCore.Content.Workflow.DoubleDataType.Instance;
        }

        /// <summary>The data type of the workflow's long ports, under the name the block reads it.</summary>
        private static class Int64DataType
        {
            public static readonly IBlockDataType Instance = A.Int64BlockDataType.Instance;
        }

        private void OwnerContentObject_PropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            var owner = Content;
            if (owner == null || e.Value.OwnerObject != owner)
            {
                return;
            }

            if (e.Value.Description == ApRect.PropertyVisible)
            {
                GetPort<bool, bool>(A.ActionPadSliderBlockDescriptors.EnableOutput)?.SetValueFromOwner(this, (bool)e.Value.Value);
            }
            else if (e.Value.Description == ApSlider.PropertyFaderValue)
            {
                UpdateOutputPorts();
            }
        }
    }
}
