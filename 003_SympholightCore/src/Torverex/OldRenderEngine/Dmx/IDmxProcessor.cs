using System.Collections.Generic;

namespace Torverex.OldRenderEngine.Dmx
{
	/// <summary>
	/// Takes the DMX universes rendered for one engine frame (universe number to slot values).
	/// </summary>
	public interface IDmxProcessor
	{
		/// <summary>
		/// The frame is due at timestamp (microseconds of the high resolution counter).
		/// </summary>
		void ProcessDmxFrame(IReadOnlyDictionary<int, byte[]> universes, long timestamp, uint frameId);
	}
}
