using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Materials;

namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// Hands out the materials of the textured elements of the 3D layout view (the labels): each
    /// entity gets its own material map, drawing the given texture in the given layer.
    /// </summary>
    public sealed class LedMaterialManager
    {
        public MaterialsMap AllocateMaterial(Texture texture, Type layerType)
        {
            return new MaterialsMap(new StandardMaterial(layerType) { Diffuse = texture });
        }
    }
}
