using System.Collections.Generic;
using Torverex.Controllers.Dmx;
using Torverex.OldRenderEngine.Dmx;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Dmx
{
	/// <summary>
	/// The DMX output to the controllers: each frame is scheduled on every DMX controller, each
	/// of its ports carrying the universe patched to it (unpatched universes stay dark); the
	/// controllers send it when it is due.
	/// </summary>
	[SingletonService(typeof(IDmxProcessor))]
	public sealed unsafe class DmxControllerOutput : IDmxProcessor
	{
		private readonly DmxFunctionRepository _controllers;

		public DmxControllerOutput(DmxFunctionRepository controllers)
		{
			_controllers = controllers;
		}

		public void ProcessDmxFrame(IReadOnlyDictionary<int, byte[]> universes, long timestamp, uint frameId)
		{
			var controllers = _controllers.Objects;
			for (var c = 0; c < controllers.Count; c++)
			{
				var controller = controllers[c];
				var portUniverses = controller.DmxUniverses;
				if (portUniverses.Count == 0)
					continue;

				var offsets    = new int[portUniverses.Count];
				var startBytes = new byte[portUniverses.Count];
				var buffer     = new byte[portUniverses.Count * 512];
				for (var port = 0; port < portUniverses.Count; port++)
				{
					offsets[port] = port * 512;
					if (universes.TryGetValue(portUniverses[port], out var data))
						System.Array.Copy(data, 0, buffer, offsets[port], System.Math.Min(512, data.Length));
				}

				fixed (byte* pointer = buffer)
				{
					controller.ScheduleNextFrame(pointer, offsets, startBytes, timestamp, frameId);
				}
			}
		}
	}
}
