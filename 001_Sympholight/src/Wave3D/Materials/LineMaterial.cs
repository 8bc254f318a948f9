// Plain stand-in: the line material of the 3D layout view (grid and wire lines). Its shaders belong
// to the WaveEngine host, which is compile-only here (the authoring tool is never run); it keeps
// its layer and draws nothing.
using System;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// The material lines (the grid, the wires) are drawn with, in the given layer.
    /// </summary>
    public sealed class LineMaterial : Material
    {
        /// <summary>
        /// Creates a line material drawn in the given layer.
        /// </summary>
        public LineMaterial(Type layerType) : base(layerType)
        {
        }

        /// <summary>
        /// The name of the current technique: none, this stand-in has no shaders.
        /// </summary>
        public override string CurrentTechnique => string.Empty;
    }
}
