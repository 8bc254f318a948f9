/*
 * Event data pairing a target object with a flag telling whether read-only state changed; both
 * stay settable after construction.
 */
using System;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public sealed class PropertyNeedsRefreshEventArgs : EventArgs
    {
        internal PropertyNeedsRefreshEventArgs(object target, bool readOnlyStateChanged)
        {
            Target = target;
            ReadOnlyStateChanged = readOnlyStateChanged;
        }

        public object Target { get; set; }

        public bool ReadOnlyStateChanged { get; set; }
    }
}
