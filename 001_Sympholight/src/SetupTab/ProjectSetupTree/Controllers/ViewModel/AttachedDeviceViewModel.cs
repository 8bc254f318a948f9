/*
 * View model for an endpoint device shown under a controller or a device group in the project
 * tree. When the endpoint's live device appears, it locates the endpoint's controller through the
 * configured bus topology and moves the endpoint there if it currently sits elsewhere. It also
 * handles drag and drop, where dropping a device of the same type onto this one merges the two:
 * the device carrying a live device is replaced by the one without.
 */
using System.Linq;
using System.Windows;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Sympholight.Common;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public sealed class AttachedDeviceViewModel : NetworkDeviceViewModel
    {
        private ILiveDevice _liveDevice;

        public AttachedDeviceViewModel(IManagedDevice endpoint, NetworkDeviceViewModel parent, ControllersInProjectTreeVm parentTree, IDispatcherWrapper dispatcherWrapper = null) : base(endpoint, parent, dispatcherWrapper)
        {
            ParentViewModel = parentTree;
            IsEditable = true;
            // Activation happens after ParentViewModel is set.
            Activate();
        }

        /// <summary>
        /// Runs the base update first, then caches the live device and checks whether the endpoint
        /// sits under the right parent.
        /// </summary>
        protected override void UpdateLiveDevice()
        {
            base.UpdateLiveDevice();

            _liveDevice = ManagedDevice.LiveDevice;

            if (_liveDevice != null)
            {
                // The controller is found over the show's bus topology (the live devices carry none).
                var controllerLiveDevice = ParentViewModel?.DevicesManager?.GetManagedDevice(GetControllerDevice(ManagedDevice.SystemDevice))?.LiveDevice;

                // A move is queued when the endpoint sits in a device group, or when its parent
                // controller's live device differs from the controller found through the topology.
                // Any parent that is not a DeviceGroupViewModel is cast to ControllerViewModel.
                if (controllerLiveDevice != null && (Parent is DeviceGroupViewModel || controllerLiveDevice != ((ControllerViewModel)Parent).ManagedDevice.LiveDevice))
                {
                    // The move is posted asynchronously through the dispatcher instead of changing
                    // the tree during this update.
                    DispatcherWrapper.InvokeAsync(
                        () => { ParentViewModel.MoveEndpointToNewParent(this, controllerLiveDevice); });
                }
            }
        }

        /// <summary>
        /// Walks endpoint → its only bus interface → connected bus → the other role → that role's
        /// first device interface, and returns the owning device. Devices with a bus interface
        /// count other than 1, an unconnected interface, or a bus without exactly two roles give
        /// null.
        /// </summary>
        private static ISystemDevice GetControllerDevice(ISystemDevice liveDevice)
        {
            if (liveDevice != null && liveDevice.BusInterfaces.Count == 1)
            {
                var busInterface = liveDevice.BusInterfaces[0]; //0 to n busconnections
                var busConnection = busInterface?.BusConnection;

                if (busConnection != null) //Only 0 or 1 bus connections possible
                {
                    IBusRole controllerBusRole = null;
                    var roles = busConnection.Bus.Roles; //0 to n roles, 

                    if (roles.Count == 2) //ENet master / endpoint roles
                    {
                        // Of the two roles, the one that does not equal the endpoint's bus
                        // connection is taken as the controller's role.
                        controllerBusRole = roles[0] == busInterface.BusConnection ? roles[1] : roles[0];
                    }

                    var controllerInterface = controllerBusRole?.Devices.FirstOrDefault(); //Get the parent of the endpoint
                    if (controllerInterface != null)
                    {
                        return controllerInterface.Device;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only updates CanMerge for the view and never allows a drop effect. A merge is possible
        /// for another in-show device of the identical device type instance, or for an
        /// available-tree drag of exactly one item of that type.
        /// </summary>
        public override DragDropEffects GetDropEffects(System.Windows.IDataObject data)
        {
            var dragData = data.GetData(DragData.InShowItemData) as DragData;
            //Only enable Merge here
            if ((dragData != null) && (dragData.AvailableDevice != null) && (!ReferenceEquals(dragData.AvailableDevice, this))
                && (ReferenceEquals(dragData.AvailableDevice.DeviceType, DeviceType)))
            {
                CanMerge = true;
            }
            else
            {
                var dragData2 = data.GetData(DragData.AvailableItemData) as DragData;
                if ((dragData2 != null) && (dragData2.AvailableDevice != null) && dragData2.SelectedItems != null &&
                    dragData2.SelectedItems.Count == 1 &&
                    ReferenceEquals(dragData2.AvailableDevice.DeviceType, DeviceType))
                {
                    CanMerge = true;
                }
                else
                {
                    CanMerge = false;
                }
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// CanMerge is cleared first so the merge indicator disappears whatever the outcome.
        /// </summary>
        public override bool Drop(System.Windows.IDataObject data)
        {
            this.CanMerge = null;

            var dragData = data.GetData(DragData.InShowItemData) as DragData;

            if ((dragData != null) && (dragData.AvailableDevice != null) && (!ReferenceEquals(dragData.AvailableDevice, this))
                && (ReferenceEquals(dragData.AvailableDevice.DeviceType, DeviceType)))
            {
                //Do  merge here: New endpoint moves to a new parent
                //Replace this device on the available item tree       
                NetworkDeviceViewModel mergedDeviceViewModel;
                NetworkDeviceViewModel keptDeviceViewModel;

                // The side carrying a live device is the one merged away, and the other side is
                // kept. If neither side has a live device, nothing is merged and false is
                // returned; drags that are not merges go to the base handling.
                if (dragData.AvailableDevice?.ManagedDevice?.LiveDevice != null)
                {
                    //Drop from ShowTree to ShowTree Merge
                    mergedDeviceViewModel = dragData.AvailableDevice;
                    keptDeviceViewModel = this;
                }
                else
                {
                    if (ManagedDevice?.LiveDevice != null)
                    {
                        //Drag from AvailableTree to ShowTree Merge
                        mergedDeviceViewModel = this;
                        keptDeviceViewModel = dragData.AvailableDevice;
                    }
                    else
                    {
                        return false;
                    }
                }

                ParentViewModel?.ReplaceDevice(mergedDeviceViewModel, keptDeviceViewModel);
                return true;
            }
            else
            {
                return base.Drop(data);
            }
        }

    }
}
