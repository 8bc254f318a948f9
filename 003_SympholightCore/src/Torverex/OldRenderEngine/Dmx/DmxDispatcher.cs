using System.Collections.Generic;
using System.Linq;

namespace Torverex.OldRenderEngine.Dmx
{
	/// <summary>
	/// Hands each rendered DMX frame to every registered processor (the DMX outputs).
	/// </summary>
	public class DmxDispatcher
	{
		private IDmxProcessor[] _processors = new IDmxProcessor[0];
		private uint _frameId;

		public void RegisterDmxProcessors(IEnumerable<IDmxProcessor> processors)
		{
			_processors = _processors.Concat(processors).Distinct().ToArray();
		}

		/// <summary>
		/// Dispatches the universes of one frame, numbered in the order of dispatch.
		/// </summary>
		public void Dispatch(IReadOnlyDictionary<int, byte[]> universes, long timestamp)
		{
			var frameId = ++_frameId;
			foreach (var processor in _processors)
				processor.ProcessDmxFrame(universes, timestamp, frameId);
		}
	}
}
