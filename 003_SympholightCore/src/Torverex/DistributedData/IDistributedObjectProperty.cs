namespace Torverex.DistributedData
{
	/// <summary>
	/// A named value of a distributed object; setting a new value reports the change to the object.
	/// </summary>
	public interface IDistributedObjectProperty<TValueType>
	{
		string Name { get; }

		TValueType Value { get; set; }
	}
}
