/*
 * Snaps a time position to the nearest list entry within MagneticDistance, scanning the list in
 * order up to the first entry past the position.
 */
using System.Collections.Generic;

namespace A;

internal static class MagneticHelper
{
	public static double MagneticDistance;

	public static long GetNearest(long position, IList<long> positions)
	{
		if (positions != null)
		{
			long num = A.OF.IQ(42734);
			long num2 = A.OF.IQ(42738);
			foreach (long item in positions)
			{
				if (item > position)
				{
					num2 = item;
					break;
				}
				num = item;
			}
			long num3 = A.OF.iqc(42742);
			if (num > (long)A.OF.IQ(42750))
			{
				num3 = position - num;
			}
			long num4 = A.OF.iqc(42754);
			if (num2 > (long)A.OF.IQ(42762))
			{
				num4 = num2 - position;
			}
			if ((double)num3 > MagneticDistance && (double)num4 > MagneticDistance)
			{
				return A.OF.IQ(42766);
			}
			// A tie goes to the later neighbour, num2.
			if (num3 < num4)
			{
				return num;
			}
			return num2;
		}
		return A.OF.IQ(42770);
	}
}
