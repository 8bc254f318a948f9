using Torverex.Scripting.Compatibility;

namespace SympholightCore.Workflow.Blocks.Basic
{
    /// <summary>
    /// A colour of the rectangle block (RectBlock) with a flag per component (red, green, blue,
    /// alpha) telling whether that component changed and is still to be sent.
    /// </summary>
    internal struct RectBlockColor
    {
        /// <summary>The colour.</summary>
        public ProPhotoColor Color;

        /// <summary>Red changed.</summary>
        public bool RedChanged;

        /// <summary>Green changed.</summary>
        public bool GreenChanged;

        /// <summary>Blue changed.</summary>
        public bool BlueChanged;

        /// <summary>Alpha changed.</summary>
        public bool AlphaChanged;
    }
}
