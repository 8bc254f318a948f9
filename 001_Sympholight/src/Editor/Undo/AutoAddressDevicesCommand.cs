/*
 * Wires each device in a sorted list to the next one through the editor and has the accessors of
 * the first and last device prepare auto-addressing, while recording enough state to undo it.
 * ExecuteCore first snapshots, for each device, the wires touching it, its start address and its
 * bus. It then runs the connection inside a BeginUpdate/EndUpdate pair of the wire model, and
 * sorts chain events raised during EndUpdate into chains to delete and chains to rebuild on undo.
 * UnExecuteCore clears the devices' wires, deletes the recorded buses, recreates the saved chains
 * and wires, and puts back each device's address and bus by index.
 */
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Sympholight.Commands;
using Torverex.Devices.Arrangement;
using SympholightCore.ShowManagement.Persistence.WireModel;
using Torverex.Devices.Contracts.Internal.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Commands.Wires
{
    public class AutoAddressDevicesCommand : AbstractCommand
    {
        private readonly AddressEditor _editor;
        /// <summary>
        /// Copied from the caller's sequence in the constructor; its order decides the connection
        /// order, and index i here matches index i of _oldStartAddresses and _deviceOldBuses.
        /// </summary>
        private readonly List<Guid> _sortedDevices;
        private readonly ISystemModel _systemModel;
        private readonly bool _lookForGap;

        private readonly WireModel _wireModel;
        private readonly LayoutModel _layoutModel;
        /// <summary>
        /// Only the layout's ID is kept; ExecuteCore fetches the layout from the layout model again
        /// on every run.
        /// </summary>
        private readonly Guid _layoutId;

        /// <summary>
        /// Filled from Added chain events; on undo each entry's ID is used to look up a bus in the
        /// system model, which is then deleted.
        /// </summary>
        private IList<PersistentChain> _oldChains;
        /// <summary>
        /// Filled from Updated and Removed chain events; on undo these chains are handed to
        /// RecreatePersistentWires together with _wires.
        /// </summary>
        private IList<PersistentChain> _newChains;
        private IList<PersistentWire> _wires;

        private readonly int? _startAddress;

        /// <summary>
        /// Wire IDs already snapshotted during the current execute, so a wire reached from both of
        /// its ends or from two devices is stored once; null outside ExecuteCore.
        /// </summary>
        private List<Guid> _revisionMemory;

        private int[] _oldStartAddresses;
        private Guid[] _deviceOldBuses;

        public AutoAddressDevicesCommand(IEnumerable<Guid> sortedDevices, AddressEditor editor, ISystemModel systemModel, Layout layout, CommandManager.FocusDelegate focus, bool lookForGap = false, int? startAddress = null)
            : base(focus)
        {
            _sortedDevices = new List<Guid>(sortedDevices);
            _editor = editor;
            _layoutModel = _editor.LayoutModel;
            _systemModel = systemModel;
            _lookForGap = lookForGap;
            _startAddress = startAddress;

            _wireModel = _editor.WireModel;
            _layoutId = layout.ID;
        }

        protected override void ExecuteCore()
        {
            Layout layout = _layoutModel.GetLayout(_layoutId);

            _revisionMemory = new List<Guid>();
            _oldChains = new List<PersistentChain>();
            _newChains = new List<PersistentChain>();
            _wires = new List<PersistentWire>();

            // Every list and array is rebuilt here, so a redo records the state as it is at that
            // moment rather than reusing the earlier snapshot.
            _oldStartAddresses = new int[_sortedDevices.Count];
            _deviceOldBuses = new Guid[_sortedDevices.Count];

            for (int i = 0; i < _sortedDevices.Count; i += 1)
            {
                Guid deviceId = _sortedDevices[i];

                // Both the wire ending at this device and the one leaving it are saved before
                // anything changes; a null wire is ignored.
                AddCurrentWireState(_wireModel.GetWireFromTarget(deviceId));
                AddCurrentWireState(_wireModel.GetWireFromSource(deviceId));

                SystemDeviceAccessor accessor = _editor.GetAccessor(deviceId);
                _oldStartAddresses[i] = accessor.StartAddress;
                // Guid.Empty stands for a device that had no bus.
                _deviceOldBuses[i] = accessor.Bus != null ? accessor.Bus.ID : Guid.Empty;
            }

            _wireModel.BeginUpdate();
            // _oldChains was just replaced by an empty list, so previousGuids is empty here.
            AutoAddressFixturesExecute(_sortedDevices, new List<Guid>(_oldChains.Select(a => a.ID)), layout);
            // The handler is attached only across EndUpdate and detached right after, so only
            // chain events raised while EndUpdate runs are recorded.
            _wireModel.ChainsChanged += AddCurrentWireState;
            _wireModel.EndUpdate();
            _wireModel.ChainsChanged -= AddCurrentWireState;

            _revisionMemory = null;
        }

        public void AutoAddressFixturesExecute(List<Guid> sortedDeviceList, List<Guid> previousGuids, Layout layout)
        {
            // With zero or one device nothing is connected or addressed, although CoreCanExecute
            // accepts a single device.
            if (sortedDeviceList.Count <= 1)
            {
                return;
            }

            // Prep the firstDevice for being connected, then iterate all the devices, connecting each to the next!
            _editor.GetAccessor(sortedDeviceList[0]).PrepareAutoAddress(sortedDeviceList, previousGuids, _lookForGap, _startAddress);

            Guid firstDevice = sortedDeviceList[0];

            // For devices A, B, C this runs Connect(A, B) then Connect(B, C), so each device is
            // wired to its successor in list order.
            for (int i = 1; i < sortedDeviceList.Count; i++)
            {
                Guid secondDevice = sortedDeviceList[i];
                _editor.Connect(firstDevice, secondDevice, layout);
                firstDevice = secondDevice;  //Set up the next iteration
            }

            // Finalize by calling auto-address on the last Device.
            _editor.GetAccessor(sortedDeviceList[sortedDeviceList.Count - 1]).PrepareAutoAddress(null, null, false, null);
        }

        /// <summary>
        /// Snapshots one wire as a PersistentWire with its ID, chain, source and target, skipping
        /// null and IDs already in _revisionMemory; it may only run while _revisionMemory is
        /// non-null.
        /// </summary>
        private void AddCurrentWireState(Wire wire)
        {
            if (wire != null && !_revisionMemory.Contains(wire.ID))
            {
                _revisionMemory.Add(wire.ID);
                PersistentWire connection = new PersistentWire
                                                {
                                                    ID = wire.ID,
                                                    Chain = wire.ChainID,
                                                    Source = wire.SourceID,
                                                    Target = wire.TargetID
                                                };
                _wires.Add(connection);
            }
        }

        private void AddCurrentWireState(object sender, ChainEventArgs e)
        {
            // Added chains go to _oldChains because undo deletes them; the new form of Updated
            // chains and the old form of Removed chains go to _newChains to be rebuilt. Any other
            // action is ignored.
            switch (e.Action)
            {
                case ChainAction.Updated:
                    RecordChains(e.NewChains, _newChains);
                    break;
                case ChainAction.Removed:
                    RecordChains(e.OldChains, _newChains);
                    break;
                case ChainAction.Added:
                    RecordChains(e.NewChains, _oldChains);
                    break;
            }
        }

        /// <summary>
        /// Copies each chain's ID, layout ID and start-wire ID into target; an empty list adds
        /// nothing.
        /// </summary>
        private static void RecordChains(IList<IChain> chains, IList<PersistentChain> target)
        {
            for (int i = 0; i < chains.Count; i += 1)
            {
                IChain chain = chains[i];
                PersistentChain toAdd = new PersistentChain
                {
                    ID = chain.ID,
                    Layout = chain.Layout.ID,
                    StartWire = chain.StartWire.ID
                };
                target.Add(toAdd);
            }
        }

        protected override void UnExecuteCore()
        {
            // Nothing is restored if ExecuteCore never ran.
            if (_wires == null || _oldChains == null || _newChains == null)
            {
                return;
            }

            // Order inside this update: device wires are cleared and the recorded buses deleted
            // before the saved chains and wires are recreated, and addresses and buses are put
            // back last.
            _wireModel.BeginUpdate();

            for (int i = 0; i < _sortedDevices.Count; i += 1)
            {
                Guid deviceId = _sortedDevices[i];
                _wireModel.ClearAllWireConnections(deviceId);
            }

            for (int i = 0; i < _oldChains.Count; i += 1)
            {
                PersistentChain oldChain = _oldChains[i];
                _systemModel.Delete(_systemModel.GetBus(oldChain.ID));
            }

            _wireModel.RecreatePersistentWires(_newChains, _wires);

            // Index i restores the values captured for _sortedDevices[i] in ExecuteCore, so the
            // list and both arrays must keep the same order.
            for (int i = 0; i < _sortedDevices.Count; i += 1)
            {
                Guid deviceId = _sortedDevices[i];
                SystemDeviceAccessor accessor = _editor.GetAccessor(deviceId);
                accessor.StartAddress = _oldStartAddresses[i];
                accessor.Bus = _systemModel.GetBus(_deviceOldBuses[i]);
            }
            _wireModel.EndUpdate();
        }

        protected override bool CoreCanExecute()
        {
            // True for a single device, which then snapshots its state but is not connected or
            // addressed.
            return _sortedDevices != null && _sortedDevices.Count > 0;
        }

        protected override bool CoreCanUnExecute()
        {
            return _wires != null && _oldChains != null && _newChains != null;
        }
    }
}
