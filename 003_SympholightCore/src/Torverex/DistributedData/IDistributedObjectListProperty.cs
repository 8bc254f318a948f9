using System.Collections.Generic;

namespace Torverex.DistributedData
{
	/// <summary>
	/// A named list of a distributed object; setting a new list reports the change to the object.
	/// </summary>
	public interface IDistributedObjectListProperty<TValueType>
	{
		string Name { get; }

		IReadOnlyCollection<TValueType> Value { get; set; }
	}
}
