using A;
using WaveEngine.Common.Graphics.VertexFormats;
using WaveEngine.Framework.Graphics;
using Sympholight.Wave3D.Camera;

namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// Este es el material de los planos de selección
    /// </summary>
    public sealed class SelectionPlaneMaterial : Material
    {
        /// <summary>
        /// Las técnicas soportadas por el material
        /// </summary>
        private readonly static ShaderTechnique[] techniques =
        {
            new ShaderTechnique
            (
                MF.IQ(84868),
                MF.IQ(84915),
                MF.IQ(84964),
                VertexPositionNormalTexture.VertexFormat
            )
        };

        /// <summary>
        /// Crea una nueva instancia de la clase SelectionPlaneMaterial
        /// </summary>
        public SelectionPlaneMaterial() : base(ExtendedLayers.Gui3D)
        {
            // The constructor registers the shared static technique array, so every instance uses
            // the same techniques.
            this.InitializeTechniques(techniques);
        }

        /// <summary>
        /// Nombre de la técnica actual del material
        /// </summary>
        public override string CurrentTechnique => techniques[0].Name;
    }
}
