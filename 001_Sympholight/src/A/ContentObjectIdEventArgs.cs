using System;

namespace A
{
	/// <summary>
	/// Event data naming one content object by its ID: the effect whose thumbnail renderer the
	/// renderer pool has removed, or the owner/object the design-time object pool reports changed.
	/// </summary>
	internal sealed class ContentObjectIdEventArgs : EventArgs
	{
		internal ContentObjectIdEventArgs(Guid id)
		{
			ID = id;
		}

		/// <summary>
		/// The ID of the content object the event is about.
		/// </summary>
		public Guid ID { get; }
	}
}
