/*
 * Plain grid settings, not a data contract: whether the grid shows and snaps, and cell width and
 * height, defaulting to shown, snapping, 20 by 20.
 */
namespace Torverex.Content.ActionPad.Controls.Data
{
	public class ApGrid
	{
		public ApGrid()
		{
			Show = true;
			Snap = true;
			Width = 20;
			Height = 20;
			
		}

		public ApGrid(bool show, bool snap, int width, int height)
		{
			Show = show;
			Snap = snap;
			Width = width;
			Height = height;
		}
		public bool Show { get; set; }
		public bool Snap { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
	}
}
