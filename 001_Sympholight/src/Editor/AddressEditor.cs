using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using Sympholight.Editor.AddressMapping;
using SympholightCore.ShowManagement.Persistence.WireModel;

namespace Sympholight.Editor
{
    /// <summary>
    /// Assigns DMX addresses to the devices wired in the layouts: a device wired after another
    /// starts in the same universe right after the channels of the one before it. Changes meant
    /// to be undone go through <see cref="UndoRedoManager"/>.
    /// </summary>
    public sealed class AddressEditor
    {
        private readonly ISettingsContainer settings;

        public AddressEditor(ISystemModel systemModel, LayoutModel layoutModel, ICommandManager undoRedoManager, LayoutEditor layoutEditor,
            CommandManager.FocusDelegate setFocus, WireModel wireModel, ISettingsContainer settings)
        {
            Model = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            LayoutModel = layoutModel;
            UndoRedoManager = undoRedoManager;
            LayoutEditor = layoutEditor;
            SetFocus = setFocus;
            WireModel = wireModel ?? throw new ArgumentNullException(nameof(wireModel));
            this.settings = settings;
        }

        /// <summary>
        /// Raised after the addresses of wired devices were updated; NewWires are the wires whose
        /// devices got new addresses.
        /// </summary>
        public event EventHandler<WireEventArgs> AddressesChanged;

        public ISystemModel Model { get; }

        public LayoutModel LayoutModel { get; }

        public ICommandManager UndoRedoManager { get; }

        public LayoutEditor LayoutEditor { get; }

        public CommandManager.FocusDelegate SetFocus { get; }

        public WireModel WireModel { get; }

        /// <summary>
        /// The 3D view's renderer of the wires; it names itself here when it is made.
        /// </summary>
        public Sympholight.Wave3D.Drawables.IWireRenderer WireRenderer { get; set; }

        public Sympholight.Wave3D.LayoutLayers.ILayoutLayerManager LayoutLayerManager { get; set; }

        public SystemDeviceAccessor GetAccessor(Guid deviceId)
        {
            return WireModel.GetSystemDeviceFromId(deviceId);
        }

        /// <summary>
        /// With true, wire changes are collected until the call with false.
        /// </summary>
        public void SetBatchUpdate(bool batch = false)
        {
            if (batch)
            {
                WireModel.BeginUpdate();
            }
            else
            {
                WireModel.EndUpdate();
            }
        }

        /// <summary>
        /// Wires the source to the target and addresses the target and the devices after it.
        /// </summary>
        public Wire Connect(Guid sourceId, Guid targetId, Layout layout)
        {
            var wire = WireModel.Connect(sourceId, targetId, layout);
            UpdateConnectedAddresses(wire, out _, out _);
            return wire;
        }

        /// <summary>
        /// Wires again what a persistent wire describes; with <paramref name="keepAddresses"/> the
        /// devices keep the addresses they have.
        /// </summary>
        public Wire Connect(PersistentWire persistentWire, Layout layout, bool keepAddresses)
        {
            if (keepAddresses)
            {
                return WireModel.Connect(persistentWire.Source, persistentWire.Target, layout);
            }

            return Connect(persistentWire.Source, persistentWire.Target, layout);
        }

        public void ClearIncomingConnections(Guid deviceId)
        {
            WireModel.ClearIncomingConnections(deviceId);
        }

        /// <summary>
        /// The first wire (lowest start address) whose source device is in the universe.
        /// </summary>
        public Wire GetWireOnBus(IBus bus)
        {
            return WiresOnBus(bus).FirstOrDefault();
        }

        /// <summary>
        /// The first wire of a chain that starts in the universe.
        /// </summary>
        public Wire GetStartingWireOnBus(IBus bus)
        {
            return WiresOnBus(bus).FirstOrDefault(w => WireModel.GetWireFromTarget(w.SourceID) == null);
        }

        /// <summary>
        /// The devices after the source of the wire, in wiring order.
        /// </summary>
        public List<Guid> GetNextDeviceIDs(Wire wire)
        {
            var ids = new List<Guid>();
            for (var w = wire; w != null; w = w.Next)
            {
                ids.Add(w.TargetID);
            }

            return ids;
        }

        /// <summary>
        /// All devices of the chain, in wiring order.
        /// </summary>
        public List<Guid> GetChainsDeviceIDs(IChain chain)
        {
            var ids = new List<Guid>();
            if (chain?.StartWire != null)
            {
                ids.Add(chain.StartWire.SourceID);
                ids.AddRange(GetNextDeviceIDs(chain.StartWire));
            }

            return ids;
        }

        /// <summary>
        /// The universes the devices are connected to, each once.
        /// </summary>
        public List<IBus> GetBusList(IEnumerable<Guid> deviceIds)
        {
            return deviceIds.Select(id => GetAccessor(id)?.Bus).Where(b => b != null).Distinct().ToList();
        }

        /// <summary>
        /// The universes of all devices wired in one chain with the device.
        /// </summary>
        public List<IBus> GetAllBussesConnectedWithDeviceThroughWires(Guid deviceId)
        {
            var wire = WireModel.GetWireFromSource(deviceId) ?? WireModel.GetWireFromTarget(deviceId);
            return wire?.Chain == null ? GetBusList(new[] { deviceId }) : GetBusList(GetChainsDeviceIDs(wire.Chain));
        }

        /// <summary>
        /// The current address and universe of the source of <paramref name="firstWire"/> and of
        /// each device after it.
        /// </summary>
        public void GetUndoInformation(Wire firstWire, out List<int> addresses, out List<IBus> busses)
        {
            addresses = new List<int>();
            busses = new List<IBus>();
            if (firstWire == null)
            {
                return;
            }

            Add(firstWire.SourceAccessor, addresses, busses);
            for (var wire = firstWire; wire != null; wire = wire.Next)
            {
                Add(wire.TargetAccessor, addresses, busses);
            }
        }

        /// <summary>
        /// Addresses each device after the source of <paramref name="firstWire"/> right after the
        /// one before it, and gives the new addresses and universes.
        /// </summary>
        public void UpdateConnectedAddresses(Wire firstWire, out List<int> addresses, out List<IBus> busses)
        {
            addresses = new List<int>();
            busses = new List<IBus>();
            if (firstWire == null)
            {
                return;
            }

            var previous = firstWire.SourceAccessor;
            Add(previous, addresses, busses);
            var changed = new List<Wire>();
            for (var wire = firstWire; wire != null; wire = wire.Next)
            {
                if (wire.TargetAccessor != null)
                {
                    wire.TargetAccessor.AutoAddress(previous);
                    changed.Add(wire);
                }

                Add(wire.TargetAccessor, addresses, busses);
                previous = wire.TargetAccessor;
            }

            AddressesChanged?.Invoke(this, new WireEventArgs(changed, new List<Wire>(), WireAction.ValueUpdated));
        }

        private static void Add(SystemDeviceAccessor accessor, List<int> addresses, List<IBus> busses)
        {
            addresses.Add(accessor?.StartAddress ?? 0);
            busses.Add(accessor?.Bus);
        }

        private IEnumerable<Wire> WiresOnBus(IBus bus)
        {
            return WireModel.Chains
                .SelectMany(c => Follow(c.StartWire))
                .Where(w => w.SourceAccessor != null && w.SourceAccessor.Bus == bus)
                .OrderBy(w => w.SourceAccessor.StartAddress);
        }

        private static IEnumerable<Wire> Follow(Wire start)
        {
            for (var wire = start; wire != null; wire = wire.Next)
            {
                yield return wire;
            }
        }
    }
}
