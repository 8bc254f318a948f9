using Torverex.Scripting.Compatibility;

namespace SympholightCore.Workflow.Blocks.Basic
{
    /// <summary>
    /// A colour of the rectangle block (RectBlock) with a flag per component (red, green, blue,
    /// alpha) telling whether that component changed and is still to be sent.
    /// </summary>
    internal struct UFS
    {
        /// <summary>The colour.</summary>
        public ProPhotoColor bln;

        /// <summary>Red changed.</summary>
        public bool blo;

        /// <summary>Green changed.</summary>
        public bool blp;

        /// <summary>Blue changed.</summary>
        public bool M;

        /// <summary>Alpha changed.</summary>
        public bool S;
    }
}
