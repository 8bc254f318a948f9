// Stand-in for the product's renderer (Torverex.OldRenderEngine): the show output's DMX source.
// It hands the slot values it holds to the universe merger whenever they change; rendering
// effects into those slots is not rebuilt here.
using System.Collections.Generic;
using System.Linq;

namespace Torverex.OldRenderEngine.Dmx
{
    /// <summary>
    /// The DMX universes of the show's output, as one source of the universe merger.
    /// </summary>
    public class DmxRenderer
    {
        private readonly IDmxUniverseMerger _merger;
        private readonly Dictionary<int, byte[]> _universes = new Dictionary<int, byte[]>();

        public DmxRenderer(IDmxUniverseMerger merger)
        {
            _merger = merger;
        }

        /// <summary>
        /// Sets slot <paramref name="slot"/> (0 to 511) of <paramref name="universe"/>.
        /// </summary>
        public void SetSlot(int universe, int slot, byte value)
        {
            lock (_universes)
            {
                byte[] slots;
                if (!_universes.TryGetValue(universe, out slots))
                {
                    _universes[universe] = slots = new byte[512];
                }
                slots[slot] = value;
            }
            Render();
        }

        /// <summary>
        /// Sets every slot back to 0.
        /// </summary>
        public void Clear()
        {
            lock (_universes)
            {
                _universes.Clear();
            }
            Render();
        }

        /// <summary>
        /// Hands what the renderer holds to the merger.
        /// </summary>
        public void Render()
        {
            Dictionary<int, byte[]> copy;
            lock (_universes)
            {
                copy = _universes.ToDictionary(u => u.Key, u => (byte[])u.Value.Clone());
            }
            _merger.SetSource(this, copy);
        }
    }
}
