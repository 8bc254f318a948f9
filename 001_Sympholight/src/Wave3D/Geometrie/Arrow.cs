using WaveEngine.Common.Math;
using WaveEngine.Components.Primitives;

namespace Sympholight.Wave3D.Geometrie
{
    /// <summary>
    /// A flat arrow in the XY plane pointing along +X from the origin: a line (shaft) of the given
    /// length and width, followed by a triangular head of the given length and width.
    /// </summary>
    public class Arrow : Geometric
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Arrow" /> class.
        /// </summary>
        /// <param name="headLength">Length of the head.</param>
        /// <param name="headWidth">Width of the head at its base.</param>
        /// <param name="lineLength">Length of the line.</param>
        /// <param name="lineWidth">Width of the line.</param>
        public Arrow(float headLength, float headWidth, float lineLength, float lineWidth)
        {
            var normal = new Vector3(0, 0, 1);
            var halfLine = lineWidth / 2;
            var halfHead = headWidth / 2;
            var tip = lineLength + headLength;

            // The line: two triangles over the rectangle from the origin to the base of the head.
            var first = this.CurrentVertex;
            this.AddIndex(first);
            this.AddIndex(first + 1);
            this.AddIndex(first + 2);
            this.AddIndex(first);
            this.AddIndex(first + 2);
            this.AddIndex(first + 3);
            this.AddVertex(new Vector3(0, -halfLine, 0), normal, new Vector2(0, 0));
            this.AddVertex(new Vector3(lineLength, -halfLine, 0), normal, new Vector2(lineLength / tip, 0));
            this.AddVertex(new Vector3(lineLength, halfLine, 0), normal, new Vector2(lineLength / tip, 1));
            this.AddVertex(new Vector3(0, halfLine, 0), normal, new Vector2(0, 1));

            // The head: one triangle from its base to the tip.
            first = this.CurrentVertex;
            this.AddIndex(first);
            this.AddIndex(first + 1);
            this.AddIndex(first + 2);
            this.AddVertex(new Vector3(lineLength, -halfHead, 0), normal, new Vector2(lineLength / tip, 0));
            this.AddVertex(new Vector3(tip, 0, 0), normal, new Vector2(1, 0.5f));
            this.AddVertex(new Vector3(lineLength, halfHead, 0), normal, new Vector2(lineLength / tip, 1));
        }
    }
}
