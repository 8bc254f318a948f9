/*
 * Four edge values, left, top, right and bottom, as doubles; the parameterless constructor sets
 * all four to zero.
 */
namespace Torverex.Content.ActionPad.Controls.Data
{
	public class ApThickness
	{
		public ApThickness()
		{
			Left = Top = Right = Bottom = 0;
		}
		public ApThickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }
	}
}
