// Stand-in for the product's renderer (Torverex.OldRenderEngine): which DMX universe of the show
// goes out on which interface port; the renderer's offline preparation is not rebuilt here.
using System;
using System.Collections.Generic;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.OldRenderEngine.Dmx
{
    [SingletonService(typeof(DmxInterfaceMap))]
    public sealed class DmxInterfaceMap
    {
        private readonly Dictionary<int, Guid> _universes = new Dictionary<int, Guid>();

        /// <summary>
        /// Raised when the DMX data of the interfaces was prepared for offline use.
        /// </summary>
        public event EventHandler DmxOfflineDataPrepared;

        /// <summary>
        /// Sends <paramref name="universe"/> out on the interface <paramref name="interfaceId"/>.
        /// </summary>
        public void Map(int universe, Guid interfaceId)
        {
            lock (_universes)
            {
                _universes[universe] = interfaceId;
            }
        }

        /// <summary>
        /// The interface <paramref name="universe"/> goes out on, or null.
        /// </summary>
        public Guid? GetInterface(int universe)
        {
            lock (_universes)
            {
                Guid id;
                return _universes.TryGetValue(universe, out id) ? id : (Guid?)null;
            }
        }
    }
}
