/*
 * Removes elements from a layout as an undoable command, together with any system devices no other
 * layout still shows. Execute snapshots the elements, every group's item list and the wires
 * reported by WiresChanged, then removes the elements. Devices left without any layout are saved
 * along with their DMX slave bus IDs and deleted from the system model. Undo reverses these steps
 * in order: it reloads the devices, rebuilds and reinserts the elements, restores the groups,
 * reconnects the wires, and reattaches the bus roles.
 */
using Sympholight.Editor.AddressMapping;
using Sympholight.Undo;
using SympholightCore.Arrangement;
using SympholightCore.Interfaces.DMX.Topology;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using SympholightCore.Topology;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Editor.Undo
{
    public sealed class RemoveLayoutElementsFromLayoutCommand : AbstractCommand
    {
        private readonly LayoutManager layoutManager;
        private readonly LayoutModel layoutModel;
        private readonly Guid layoutID;
        private readonly IList<Guid> items;

        private int oldLayoutIndex = -1;
        private IPersistentLayoutElement[] oldItems;
        private Dictionary<Guid, int[]> oldGroups;
        private readonly SystemModel systemModel;
        private List<PersistentSystemModelDevice> systemDevices;
        private readonly AddressEditor addressEditor;
        private List<Wire> recordedWires;
        private List<Guid?> oldDeviceBusses;
        /// <summary>
        /// Layout indices of the removed elements; undo reinserts the rebuilt elements at these
        /// positions.
        /// </summary>
        private int[] deletedItemsIndexes;
        public RemoveLayoutElementsFromLayoutCommand(LayoutManager layoutManager, SystemModel systemModel, Layout layout, List<int> items, CommandManager.FocusDelegate focus, AddressEditor addressEditor) : base(focus)
        {
            this.layoutManager = layoutManager;
            this.systemModel = systemModel;
            this.layoutID = layout.ID;
            this.layoutModel = layout.Model;
            // The caller's index list is sorted in place. Indices are then turned into element
            // IDs, and out-of-range indices are dropped. For example, [5, 2, 9] in an 8-element
            // layout becomes the IDs of elements 2 and 5.
            items.Sort();
            var tmpList = new List<Guid>();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item < layout.Elements.Count)
                {
                    var element = layout.Elements[item];
                    tmpList.Add(element.Id);
                }
            }
            this.items = tmpList;
            this.addressEditor = addressEditor;
        }

        protected override void ExecuteCore()
        {
            recordedWires = new List<Wire>();
            // Stays subscribed until the end of execute, so wires changed by both element removal
            // and device deletion are recorded.
            addressEditor.WireModel.WiresChanged += RecordWires;

            Layout layout = layoutModel.GetLayout(layoutID);

            oldLayoutIndex = layoutModel.Layouts.IndexOf(layout);
            oldGroups = new Dictionary<Guid, int[]>();

            oldItems = new IPersistentLayoutElement[items.Count];
            var devicesToRemove = new List<SystemDevice>();
            var systemModelDevicesToRemove = new List<SystemDevice>();
            oldDeviceBusses = new List<Guid?>();
            var indices = new List<int>();
            for (int i = 0; i < items.Count; i++)
            {
                int currentIndex;
                // IDs are turned back into current indices. An ID that is no longer found leaves
                // its oldItems slot null.
                if (layout.DeviceToIndex.TryGetValue(items[i], out currentIndex))
                {
                    indices.Add(currentIndex);

                    var element = layout.Elements[currentIndex];
                    oldItems[i] = element.SaveToPersistentElement();
                    var layoutItem = element as LayoutItem;
                    if (layoutItem != null)
                    {
                        devicesToRemove.Add(layoutItem.Device);
                        // For layout items, the snapshot is retaken through the LayoutItem type,
                        // and the item's device becomes a candidate for deletion.
                        oldItems[i] = layoutItem.SaveToPersistentElement();
                    }
                }
            }
            // Every group's full item array is stored by group ID, because removing elements can
            // change group contents.
            foreach (var group in layout.Groups)
            {
                int[] items = new int[group.Items.Count];
                group.Items.CopyTo(items, 0);
                oldGroups.Add(group.ID, items);
            }
            deletedItemsIndexes = indices.ToArray();
            layout.RemoveItems(deletedItemsIndexes);

            //checks the layouts for same devices
            for (int i = 0; i < devicesToRemove.Count; i++)
            {
                // This check runs after removal. A device is kept if any layout, including this
                // one, still has an element with its ID; for example, a device also shown in
                // another layout survives.
                bool exists = false;
                var device = devicesToRemove[i];
                for (int j = 0; j < layoutModel.Layouts.Count; j++)
                {
                    if (layoutModel.Layouts[j].HasElementByGuid(device.ID))
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    systemModelDevicesToRemove.Add(device);
                    // Null when the device has no DMX slave bus interface, no connection or no
                    // bus.
                    Guid? busID = device.FindSoleInterface(DmxSlaveBusInterface.Type)?.BusConnection?.Bus?.ID;
                    oldDeviceBusses.Add(busID);
                }
            }

            //removes the adresses fromthe system model
            if (systemModelDevicesToRemove.Count > 0)
            {
                // Devices are saved before deletion so undo can reload them.
                var devices = systemModelDevicesToRemove.ToArray();
                systemDevices = systemModel.SaveDevicesToPersistentModel(devices);
                systemModel.Delete(devices);
            }
            addressEditor.WireModel.WiresChanged -= RecordWires;
        }

        private void RecordWires(object sender, WireEventArgs e)
        {
            recordedWires.AddRange(e.NewWires);
        }

        protected override void UnExecuteCore()
        {
            // Devices are reloaded first so that layout items below can resolve them through the
            // persistent model loader.
            if (systemDevices != null)
                systemModel.LoadDevicesToPersistentModel(systemDevices);

            // The layout is found by its stored index, not by its ID.
            Layout layout = layoutModel.Layouts[oldLayoutIndex];
            LayoutElement[] newItems = new LayoutElement[oldItems.Length];
            for (int i = 0; i < newItems.Length; i++)
            {
                layout.DeviceToIndex.TryGetValue(items[i], out int index);
                IPersistentLayoutElement persistentLayoutElement = oldItems[i];
                PersistentLayoutItem persistentLayoutItem = persistentLayoutElement as PersistentLayoutItem;
                PersistentImage persistentImage = persistentLayoutElement as PersistentImage;
                PersistentLabel persistentLabel = persistentLayoutElement as PersistentLabel;
                if (persistentLayoutItem != null)
                {
                    SystemDevice device = layoutModel.PersistentModelLoader.GetSystemDevice(persistentLayoutItem.Device);
                    // If the device cannot be resolved, that slot is left null.
                    if (device != null)
                        newItems[i] = new LayoutItem(device,
                                                layout,
                                                persistentLayoutItem.PosX,
                                                persistentLayoutItem.PosY,
                                                persistentLayoutItem.PosZ,
                                                persistentLayoutItem.Pan,
                                                persistentLayoutItem.Tilt,
                                                persistentLayoutItem.Roll,
                                                persistentLayoutItem.ScaleX,
                                                persistentLayoutItem.ScaleY,
                                                persistentLayoutItem.ScaleZ);
                }
                else if (persistentImage != null)
                {
                    newItems[i] = new LayoutImage(layout, persistentImage);
                }
                else if (persistentLabel != null)
                {
                    newItems[i] = new LayoutLabel(layout, persistentLabel);
                }
            }
            // Reinserts the rebuilt elements at the recorded indices.
            layout.InsertItems(layoutManager,deletedItemsIndexes,newItems);
            // Groups are matched by ID, and each matching group's item array is replaced with the
            // stored one.
            foreach (var item in oldGroups)
            {
                for (int i = 0; i < layout.Groups.Count; i++)
                {
                    LayoutGroup group = layout.Groups[i];
                    if (group.ID.Equals(item.Key))
                    {
                        group.Replace(item.Value);
                    }
                }
            }
            // Recorded wires are reconnected in one batch against the restored layout.
            addressEditor.SetBatchUpdate(true);
            for (int i = 0; i < recordedWires.Count; i++)
            {
                var wire = recordedWires[i];
                addressEditor.Connect(wire.SourceID, wire.TargetID, layout);
            }
            addressEditor.SetBatchUpdate();
            // Bus roles are reattached only when devices were deleted during execute.
            if (systemDevices == null) return;
            for (int i = 0; i < oldDeviceBusses.Count; i++)
            {
                Guid? busID = oldDeviceBusses[i];
                if (busID == null) continue;
                // oldDeviceBusses and systemDevices are paired by position. For each non-null bus
                // ID, the reloaded device's DMX slave interface is connected to that bus's slave
                // role.
                Guid deviceID = systemDevices[i].ID;
                SystemDevice device = systemModel.GetDevice(deviceID);
                Bus bus = systemModel.GetBus(busID.Value);
                BusInterface busInterface = device.FindSoleInterface(DmxSlaveBusInterface.Type);
                BusRole role = bus.GetRole(DmxBus.SlaveRole);
                busInterface.BusConnection = role;
            }
        }

        /// <summary>
        /// Undo is allowed once an execute has recorded the layout index.
        /// </summary>
        protected override bool CoreCanUnExecute()
        {
            return oldLayoutIndex > -1;
        }
    }
}
