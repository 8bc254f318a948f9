// Stand-in for the product's renderer (Torverex.OldRenderEngine): merges the universes of its
// sources highest-value-per-slot and hands the frame to the DMX dispatcher on each engine cycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.OldRenderEngine.Engine.Core;

namespace Torverex.OldRenderEngine.Dmx
{
    [SingletonService(typeof(IDmxUniverseMerger))]
    public sealed class DmxUniverseMerger : IDmxUniverseMerger
    {
        private readonly DmxDispatcher _dispatcher;
        private readonly Dictionary<object, IReadOnlyDictionary<int, byte[]>> _sources = new Dictionary<object, IReadOnlyDictionary<int, byte[]>>();

        public DmxUniverseMerger(DmxDispatcher dispatcher, EngineCore engine)
        {
            _dispatcher = dispatcher;
            engine.Cycled += (sender, timestamp) => Merge(timestamp);
        }

        /// <summary>
        /// Raised after each merged frame was handed on.
        /// </summary>
        public event EventHandler Rendered;

        /// <summary>
        /// The universe number a bus's slots carry in a frame: its position among the busses of its
        /// type in its system model, or -1 when the model does not hold it.
        /// </summary>
        public static int GetUniverseNumber(Torverex.Devices.Contracts.Internal.Configuration.IBus bus)
        {
            var number = 0;
            foreach (var other in bus.Model.Busses)
            {
                if (other == bus)
                    return number;
                if (other.Type == bus.Type)
                    number++;
            }

            return -1;
        }

        /// <summary>
        /// The frame merged last (universe number to slot values), as the DMX output view shows it.
        /// </summary>
        public IReadOnlyDictionary<int, byte[]> LastFrame { get; private set; } = new Dictionary<int, byte[]>();

        public void SetSource(object source, IReadOnlyDictionary<int, byte[]> universes)
        {
            lock (_sources)
            {
                if (universes == null || universes.Count == 0)
                {
                    _sources.Remove(source);
                }
                else
                {
                    _sources[source] = universes;
                }
            }
        }

        public IReadOnlyDictionary<int, byte[]> Merge(long timestamp)
        {
            var frame = new Dictionary<int, byte[]>();
            lock (_sources)
            {
                foreach (var universe in _sources.Values.SelectMany(s => s))
                {
                    byte[] slots;
                    if (!frame.TryGetValue(universe.Key, out slots))
                    {
                        frame[universe.Key] = slots = new byte[512];
                    }
                    for (int i = 0; i < Math.Min(universe.Value.Length, slots.Length); i++)
                    {
                        slots[i] = Math.Max(slots[i], universe.Value[i]);
                    }
                }
            }
            _dispatcher?.Dispatch(frame, timestamp);
            LastFrame = frame;
            Rendered?.Invoke(this, EventArgs.Empty);
            return frame;
        }
    }
}
