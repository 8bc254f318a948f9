/*
 * Turns a screen-space drag rectangle, given as two mouse states, into geometry that joins the
 * camera position to the rectangle's four corners projected into the scene. The constructor first
 * sorts the two corners and then calls Initialize. Initialize reads the static scene camera at
 * that moment, unprojects each corner at its near-plane depth, and adds five vertices and 18
 * indices through the base class.
 */
using Sympholight.Wave3D.Camera;
using WaveEngine.Common.Input;
using WaveEngine.Common.Math;
using WaveEngine.Components.Primitives;

namespace Sympholight.Wave3D.Geometrie
{
	public class SelectionCubeGeometry : Geometric
	{
		private readonly MouseState topLeft;
		private readonly MouseState bottomRight;
		
		private SelectionCubeGeometry(MouseState start, MouseState end)
		{
			MouseState mouseState = start;
			MouseState mouseState2 = end;
			// Each axis is sorted independently, so the drag may start from any corner: start
			// (300, 50) and end (100, 200) give topLeft (100, 50) and bottomRight (300, 200).
			if (mouseState.X > mouseState2.X)
			{
				mouseState.X = end.X;
				mouseState2.X = start.X;
			}
			if (mouseState.Y > mouseState2.Y)
			{
				mouseState.Y = end.Y;
				mouseState2.Y = start.Y;
			}
			this.topLeft = mouseState;
			this.bottomRight = mouseState2;
			
			
			// Must come after both corners are stored, because Initialize reads them.
			this.Initialize();
		}

        public static SelectionCubeGeometry CreateSelectionGeometry(MouseState start, MouseState end) {
			return new SelectionCubeGeometry(start, end);
		}

		
		protected void Initialize()
		{
			Vector3 position = SympholightCamera.CameraScene.Position;
			Vector3 start = new Vector3((float)this.topLeft.X, (float)this.topLeft.Y, SympholightCamera.CameraScene.NearPlane);
			SympholightCamera.CameraScene.Unproject(ref start, out start);
			
			Vector3 end1 = new Vector3((float)this.bottomRight.X, (float)this.topLeft.Y, SympholightCamera.CameraScene.NearPlane);
			SympholightCamera.CameraScene.Unproject(ref end1, out end1);
			
			Vector3 vend = new Vector3((float)this.bottomRight.X, (float)this.bottomRight.Y, SympholightCamera.CameraScene.NearPlane);
			SympholightCamera.CameraScene.Unproject(ref vend, out vend);

            Vector3 end2 = new Vector3((float)this.topLeft.X, (float)this.bottomRight.Y, SympholightCamera.CameraScene.NearPlane);
			SympholightCamera.CameraScene.Unproject(ref end2, out end2);

			// Vertex 0 is the camera position, and vertices 1 to 4 go top-left, top-right,
			// bottom-right, bottom-left; the index constants refer to this order. Normals and
			// texture coordinates are all zero.
			AddVertex(position, Vector3.Zero, Vector2.Zero);
			AddVertex(start, Vector3.Zero, Vector2.Zero);
			AddVertex(end1, Vector3.Zero, Vector2.Zero);
			AddVertex(vend, Vector3.Zero, Vector2.Zero);
			AddVertex(end2, Vector3.Zero, Vector2.Zero);
			AddIndex(A.OF.IQ(36725));
			AddIndex(A.OF.IQ(36729));
			AddIndex(A.OF.IQ(36733));
			AddIndex(A.OF.IQ(36737));
			AddIndex(A.OF.IQ(36741));
			AddIndex(A.OF.IQ(36745));
			AddIndex(A.OF.IQ(36749));
			AddIndex(A.OF.IQ(36753));
			AddIndex(A.OF.IQ(36757));
			AddIndex(A.OF.IQ(36761));
			AddIndex(A.OF.IQ(36765));
			AddIndex(A.OF.IQ(36769));
			AddIndex(A.OF.IQ(36773));
			AddIndex(A.OF.IQ(36777));
			AddIndex(A.OF.IQ(36781));
			AddIndex(A.OF.IQ(36785));
			AddIndex(A.OF.IQ(36789));
			AddIndex(A.OF.IQ(36793));
		}
	}
}
