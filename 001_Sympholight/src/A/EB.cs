using System;
using Sympholight.ShowDeviceTree;

namespace A
{
	/// <summary>
	/// Tree model above the layouts tree builder. The builder hands it each group node that a
	/// layout change has just added (wildcard groups and groups found by a full resync are not
	/// handed on); the model passes it to whoever listens.
	/// </summary>
	internal class EB
	{
		public event Action<GroupShowElement> GroupAdded;

		internal void DQ(GroupShowElement groupElement)
		{
			GroupAdded?.Invoke(groupElement);
		}
	}
}
