using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Components.Primitives;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Geometrie
{
    /// <summary>
    /// The plane class.
    /// </summary>
    public class TextPlane : Geometric
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextPlane" /> class.
        /// </summary>
        public TextPlane()
        {
            // 前后边长
            var normal = new Vector3(0, 0, 1);
            // Half the side length, so the square spans -0.5 to 0.5 on X and Y and has side 1,
            // centred on the origin.
            var width = 0.5f;

            // 几何关键点
            var topLeftPosition = new Vector3(-width, -width, 0);
            var topRightPosition = new Vector3(-width, width, 0);
            var bottomRightPosition = new Vector3(width, width, 0);
            var bottomLeftPosition = new Vector3(width, -width, 0);

            // 添加面index
            this.AddIndex(0);
            // Two triangles sharing the diagonal from vertex 0 to vertex 2; winding order decides
            // which face is front, so reordering may hide the label.
            this.AddIndex(1);
            this.AddIndex(2);
            this.AddIndex(0);
            this.AddIndex(2);
            this.AddIndex(3);

            // 添加顶点
            this.AddVertex(topLeftPosition, normal, new Vector2(0, 1));
            // Texture coordinates map the full texture once across the square; changing them
            // mirrors or rotates the drawn text.
            this.AddVertex(topRightPosition, normal, new Vector2(1, 1));
            this.AddVertex(bottomRightPosition, normal, new Vector2(1, 0));
            this.AddVertex(bottomLeftPosition, normal, new Vector2(0, 0));
        }

        /// <summary>
        /// Creates a plane model that uses the text plane geometry.
        /// </summary>
        /// <returns>Model with the geometry generated.</returns>
        public static Model CreatePlane()
        {
            var result = Model.CreatePlane(texCoordOffset: 0.5f);
            // The stock plane's bones, meshes and pairs are cleared so only the text plane
            // geometry remains when it is loaded below.
            result.InternalModel.Bones.Clear();
            result.InternalModel.Meshes.Clear();
            result.InternalModel.MeshBonePairs.Clear();
            result.InternalModel.FromPrimitive(WaveEngine.Framework.Services.WaveServices.GraphicsDevice, new TextPlane());
            return result;
        }
    }
}
