/*
 * Undoable command that removes chosen elements from a layout and deletes the devices behind them
 * from the system model. The constructor turns the caller's element indices into element ids and
 * drops out-of-range or null entries. ExecuteCore saves persistent copies of the elements, the
 * member ids of every group, and the removed devices split into DALI and non-DALI sets, then
 * removes the elements and deletes the devices. UnExecuteCore reloads the devices, rebuilds and
 * re-adds the elements, and restores each group's members by id. Both turn DALI group creation off
 * while they work, then call CreateBallastsMemberOfGroups at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Sympholight.Commands;
using Sympholight.Common;
using SympholightCore.DaliSL;
using Sympholight.Editor;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using static Sympholight.Editor.LayoutEditor;
using Utils = Sympholight.Common.Utils;

namespace Sympholight.Commands.Layouts
{
    /// <summary>Ui要素「削除」 Command</summary>
    public sealed class RemoveLayoutElementsFromLayoutCommand : AbstractCommand
    {
        private readonly LayoutModel _layoutModel;
        private readonly IExternalDaliManager _externalDaliManager;
        private readonly Guid _currentLayoutId;
        private readonly IList<Guid> _eliminatedLayoutElementIds;
        private readonly ISystemModel _systemModel;

        /// <summary>
        /// Has the same length and order as _eliminatedLayoutElementIds. A slot stays null when
        /// that id is not found in the layout at execute time.
        /// </summary>
        private IPersistentLayoutElement[] _eliminatedLayoutElementData;
        /// <summary>
        /// Group id to member indices as they were before removal. Undo uses the id-based map below
        /// instead.
        /// </summary>
        private Dictionary<Guid, int[]> _savedItemsGroups;
        private Dictionary<Guid, Guid[]> _savedItemsGroupIds;
        private List<PersistentSystemModelDevice> _eliminatedSystemDeviceData;
        private List<PersistentSystemModelDevice> _eliminatedDaliDeviceData;
        /// <summary>
        /// Filled only for devices that have a DMX slave or DALI slave interface, so these lists
        /// can be shorter than the device lists.
        /// </summary>
        private List<Guid?> _eliminatedSystemDeviceInterfaceBusId;
        private List<Guid?> _eliminatedDaliDevicesInterfaceBusId;
        private int[] _indicesToEliminate;

        /// <summary>
        /// Stays -1 until ExecuteCore runs. Undo finds the layout by this position in Layouts, not
        /// by its id.
        /// </summary>
        private int _currentLayoutIndex = -1;

        public RemoveLayoutElementsFromLayoutCommand(ISystemModel systemModel, IExternalDaliManager externalDaliManager, Layout layout, List<int> items, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _systemModel = systemModel;
            _externalDaliManager = externalDaliManager;
            _currentLayoutId = layout.ID;
            _layoutModel = layout.Model;

            var eliminatedLayoutElementIds = new List<Guid>();
            // Indices are checked against the layout as it is now; for example, items [0, 5, -1]
            // on a three-element layout keep only the id of element 0.
            for (int counter = 0; counter < items.Count; counter++)
            {
                int itemIndex = items[counter];
                if ((itemIndex >= 0) && (itemIndex < layout.Elements.Count))
                {
                    LayoutElement layoutElement = layout.Elements[itemIndex];
                    if (layoutElement != null)
                        eliminatedLayoutElementIds.Add(layoutElement.Id);
                }
            }

            _eliminatedLayoutElementIds = eliminatedLayoutElementIds;
        }
 
        /// <summary>コマンドを実行する(Do)。</summary>
        protected override void ExecuteCore()
        {
            using (new Utils.MouseWaitCursor())
            {
                // DALI group creation is switched off during the changes and turned back on before
                // the one rebuild call at the end.
                _externalDaliManager.DoCreateDaliGroups = false;
                var currentLayout = _layoutModel.GetLayout(_currentLayoutId);
                _currentLayoutIndex = _layoutModel.Layouts.IndexOf(currentLayout);
                // --------------------LayoutElement--------------------

                _savedItemsGroups = new Dictionary<Guid, int[]>();
                _savedItemsGroupIds = new Dictionary<Guid, Guid[]>();
                // Sized by the number of stored ids, so ids that can no longer be resolved leave
                // null entries. Undo skips these.
                _eliminatedLayoutElementData = new IPersistentLayoutElement[_eliminatedLayoutElementIds.Count];
                var eliminatedSystemModelDevices = new List<ISystemDevice>();
                var eliminatedDaliModelDevices = new List<ISystemDevice>();
                _eliminatedSystemDeviceInterfaceBusId = new List<Guid?>();
                _eliminatedDaliDevicesInterfaceBusId = new List<Guid?>();

                List<int> eliminateItemList = new List<int>();
                for (int i = 0; i < _eliminatedLayoutElementIds.Count; i++)
                {
                    // Ids are mapped back to indices at execute time, since positions may have
                    // shifted after the command was built.
                    if (currentLayout.DeviceToIndex.TryGetValue(_eliminatedLayoutElementIds[i], out int itemIndex))
                    {
                        eliminateItemList.Add(itemIndex);

                        var layoutElement = currentLayout.Elements[itemIndex];
                        // Only LayoutItems carry a device. Images and labels are saved, but
                        // nothing is deleted from the system model for them.
                        if (layoutElement is LayoutItem layoutItem)
                        {
                            var device = layoutItem.Device;
                            if (DaliTypes.IsDaliDevice(device))
                                eliminatedDaliModelDevices.Add(device);
                            else
                                eliminatedSystemModelDevices.Add(device);

                            _eliminatedLayoutElementData[i] = PersistentLayoutModelWriter.SaveToPersistentElement(layoutItem);
                        }
                        else
                        {
                            _eliminatedLayoutElementData[i] = PersistentLayoutModelWriter.SaveToPersistentElement(layoutElement);
                        }
                    }
                }

                // Group membership has to be captured before RemoveItems, because the stored
                // indices point to positions before the removal. Each index is also turned into an
                // element id so undo does not rely on positions.
                foreach (var group in currentLayout.Groups)
                {
                    var indexArray = new int[group.Items.Count];
                    group.Items.CopyTo(indexArray, 0);
                    _savedItemsGroups.Add(group.ID, indexArray);
                    _savedItemsGroupIds.Add(group.ID, indexArray.Select(index => currentLayout.Elements[index].Id).ToArray());
                }

                _indicesToEliminate = eliminateItemList.ToArray();
                // The elements leave the layout before their devices are deleted from the system
                // model.
                currentLayout.RemoveItems(_indicesToEliminate);

                if (eliminatedSystemModelDevices.Count > 0)
                {
                    // SystemModelデバイスの場合
                    for (int i = 0; i < eliminatedSystemModelDevices.Count; i++)
                    {
                        // A bus id is added only when the device has a DMX slave interface, and it
                        // can still be null when that interface has no bus connection.
                        var busInterface = eliminatedSystemModelDevices[i].FindSoleInterface(DmxSlaveBusInterface.Type);
                        if (busInterface != null)
                        {
                            _eliminatedSystemDeviceInterfaceBusId.Add(busInterface?.BusConnection?.Bus?.ID);
                        }
                    }

                    var backupEliminatedSystemModelDevices = eliminatedSystemModelDevices.ToArray();
                    // The devices are serialized before they are deleted, so undo can load them
                    // again.
                    _eliminatedSystemDeviceData = PersistentModelWriter.SaveDevices(backupEliminatedSystemModelDevices);

                    // An Internal update block wraps the delete only when more than one non-DALI
                    // device is removed; a single device is deleted without one.
                    if (backupEliminatedSystemModelDevices.Length > 1)
                        _systemModel.BeginUpdate(UpdateCallerType.Internal);

                    _systemModel.Delete(backupEliminatedSystemModelDevices);

                    if (backupEliminatedSystemModelDevices.Length > 1)
                        _systemModel.EndUpdate(UpdateCallerType.Internal);
                }

                // DaliModelデバイスの場合
                if (eliminatedDaliModelDevices.Count > 0)
                {
                    for (int i = 0; i < eliminatedDaliModelDevices.Count; i++)
                    {
                        var busInterface = eliminatedDaliModelDevices[i].FindSoleInterface(DaliLineBus.SlaveRole.InterfaceType);
                        if (busInterface != null)
                        {
                            _eliminatedDaliDevicesInterfaceBusId.Add(busInterface?.BusConnection?.Bus?.ID);
                        }
                    }
                    // DALI devices are saved and deleted in one call, with no update block around
                    // it.
                    var backupEliminatedDaliModelDevices = eliminatedDaliModelDevices.ToArray();
                    _eliminatedDaliDeviceData = PersistentModelWriter.SaveDevices(backupEliminatedDaliModelDevices);
                    _systemModel.Delete(backupEliminatedDaliModelDevices);
                }

                _externalDaliManager.DoCreateDaliGroups = true;

                // Called once after all deletions, with group creation enabled again.
                _externalDaliManager.CreateBallastsMemberOfGroups();
            }
        }

        /// <summary>
        /// Undo loads the devices back into the system model (with their bus interfaces) and
        /// adds the elements to the layout again. They are appended at the end, so every group
        /// gets its members back by the elements' ids.
        /// </summary>
        protected override void UnExecuteCore()
        {
            using (new Utils.MouseWaitCursor())
            {
                _externalDaliManager.DoCreateDaliGroups = false;
                var currentLayout = _layoutModel.Layouts[_currentLayoutIndex];

                // Devices are loaded first, because each recreated LayoutItem looks up its device
                // by id. An item whose device is not found is dropped.
                var reader = new PersistentModelReader(_systemModel);
                if (_eliminatedSystemDeviceData != null)
                    reader.LoadDevicesFromPersistentModel(_eliminatedSystemDeviceData);
                if (_eliminatedDaliDeviceData != null)
                    reader.LoadDevicesFromPersistentModel(_eliminatedDaliDeviceData);

                // Recreates elements in the saved order; null slots and unrecognized data types
                // add nothing.
                var elements = new List<LayoutElement>();
                foreach (var data in _eliminatedLayoutElementData)
                {
                    if (data is PersistentLayoutItem item)
                    {
                        var device = _systemModel.GetDevice(item.Device);
                        if (device != null)
                            elements.Add(new LayoutItem(device, currentLayout, item.PosX, item.PosY, item.PosZ, item.Pan, item.Tilt, item.Roll, item.ScaleX, item.ScaleY, item.ScaleZ));
                    }
                    else if (data is PersistentImage image)
                        elements.Add(PersistentLayoutModelReader.GetLayoutImage(currentLayout, image));
                    else if (data is PersistentLabel label)
                        elements.Add(PersistentLayoutModelReader.GetLayoutLabel(currentLayout, label));
                }
                currentLayout.AddItems(false, elements.ToArray());

                // Each group's saved ids are mapped to the elements' new indices with FindIndices.
                // Groups that are not in the snapshot keep their current members.
                foreach (var group in currentLayout.Groups)
                {
                    if (_savedItemsGroupIds.TryGetValue(group.ID, out var ids))
                        group.Replace(currentLayout.FindIndices(ids).ToArray());
                }

                _externalDaliManager.DoCreateDaliGroups = true;
                _externalDaliManager.CreateBallastsMemberOfGroups();
            }
        }

        /// <summary>
        /// Undo is possible only after ExecuteCore has created both the element snapshot and the
        /// removed-index array.
        /// </summary>
        protected override bool CoreCanUnExecute()
        {
            return _eliminatedLayoutElementData != null && _indicesToEliminate != null;
        }
    }
}
