/*
 * Relays RDM device selection changes. Code holding it calls RaiseRdmDeviceSelectionChanged to
 * pass a list of TopologyElementViewModel to subscribers.
 */
namespace Sympholight.Rdm.ViewModel
{
    using System;
    using System.Collections.Generic;

    using Torverex.Contracts.Internal.Common;

    public class RdmAreaViewModel : ViewModelBase
    {
        public event EventHandler<ValueEventArgs<List<TopologyElementViewModel>>> RdmDeviceSelectionChanged;

        public void RaiseRdmDeviceSelectionChanged(ValueEventArgs<List<TopologyElementViewModel>> e)
        {
            // The null-conditional call turns raising the event with no subscribers into a no-op.
            this.RdmDeviceSelectionChanged?.Invoke(this, e);
        }
    }
}
