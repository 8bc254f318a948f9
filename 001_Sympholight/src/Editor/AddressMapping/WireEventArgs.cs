using System.Collections.Generic;

namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// Event data for a change to wires: the wires made and the wires taken away.
    /// </summary>
    public class WireEventArgs : System.EventArgs
    {
        public IList<Wire> NewWires;
        public IList<Wire> OldWires;

        public WireEventArgs(IList<Wire> newWires, IList<Wire> oldWires)
        {
            NewWires = newWires;
            OldWires = oldWires;
        }
    }
}
