namespace Torverex.Devices.Rdm.Model
{
	/// <summary>
	/// What happened to an element or attribute of the RDM run-time model.
	/// </summary>
	public enum RdmModelEventType
	{
		Added,
		Changed,
		Removed,

		/// <summary>
		/// A property of an element (not one of its RDM attributes) changed.
		/// </summary>
		PropertyChanged
	}
}
