using System;
using System.Collections.Generic;
using Torverex.Devices.Arrangement;

namespace Sympholight.Timeline.Control
{
	/// <summary>
	/// The layout elements a scene's visualization shows as selected.
	/// </summary>
	internal sealed partial class TimeLinePersistence
	{
		/// <summary>
		/// The IDs of the layout's elements at the selected rows (element indices), in the
		/// layout's order; rows outside the layout are skipped.
		/// </summary>
		internal IList<Guid> GetSelectedSceneVisualizationGuids(HashSet<int> selectedRows, Layout layout)
		{
			var result = new List<Guid>();
			for (var i = 0; i < layout.Elements.Count; i++)
			{
				if (selectedRows.Contains(i))
				{
					result.Add(layout.Elements[i].Id);
				}
			}
			return result;
		}
	}
}
