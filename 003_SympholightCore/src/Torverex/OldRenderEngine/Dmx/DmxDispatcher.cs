using System;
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
		private readonly HashSet<IDmxProcessor> _failing = new HashSet<IDmxProcessor>();
		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(DmxDispatcher));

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
			{
				// A failing output keeps neither the others nor the engine's cycle from running; it
				// is logged once until it works again.
				try
				{
					processor.ProcessDmxFrame(universes, timestamp, frameId);
					_failing.Remove(processor);
				}
				catch (Exception ex)
				{
					if (_failing.Add(processor))
						Log.Error("DMX output " + processor.GetType().Name + " failed", ex);
				}
			}
		}
	}
}
