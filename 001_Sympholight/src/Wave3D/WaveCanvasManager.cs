namespace Sympholight.Wave3D
{
    /// <summary>
    /// Plain stand-in for the manager of the 3D layout canvas: the 3D engine is not part of this
    /// tree and the authoring tool is compiled only. It holds which scene tools the canvas allows.
    /// </summary>
    public class WaveCanvasManager
    {
        public bool MoveToolAllowed { get; set; }

        public bool RotateToolAllowed { get; set; }

        public bool ResizeToolAllowed { get; set; }

        public bool DrawWireToolAllowed { get; set; }

        public bool DeleteWireToolAllowed { get; set; }

        public bool AddFixtureToolAllowed { get; set; }

        public bool MatrixCreateToolAllowed { get; set; }
    }
}
