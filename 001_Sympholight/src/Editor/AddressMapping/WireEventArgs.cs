using System.Collections.Generic;

namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// Event data for a change to wires: the wires made and the wires taken away, or (with
    /// <see cref="WireAction.ValueUpdated"/>) the wires whose devices got new addresses.
    /// </summary>
    public class WireEventArgs : System.EventArgs
    {
        public IList<Wire> NewWires;
        public IList<Wire> OldWires;
        public WireAction Action;

        public WireEventArgs(IList<Wire> newWires, IList<Wire> oldWires, WireAction action = WireAction.Changed)
        {
            NewWires = newWires;
            OldWires = oldWires;
            Action = action;
        }
    }
}
