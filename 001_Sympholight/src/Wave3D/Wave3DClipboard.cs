/*
 * Copies a selection of 3D layout elements (fixtures, labels and images) into in-memory persistent
 * snapshots and pastes them back into the current layout as new elements through undoable
 * commands. Copy stores, for each selected fixture, its device snapshot and transform, plus the
 * labels and images. For wire chains leaving selected fixtures, it also stores each run of
 * consecutive selected devices with the start address of the run's first device. Paste gives
 * devices fresh IDs, shifts positions by the paste offset and records device creation, layout
 * insertion, re-addressing, label and image creation and selection inside one transaction. The
 * thread-safe wrappers run both on the UI dispatcher captured at construction, and Paste only acts
 * after a Copy has filled the state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Torverex.DistributedData;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine;
using Torverex.Devices.Contracts.Internal.Configuration;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Commands.Layouts;
using Sympholight.Commands.Wires;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using SympholightCore.Arrangement;
using WaveEngine.Common.Math;
using Sympholight.Interfaces.Wave3D.Config;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// Holds copied layout state between a Copy and any number of later Paste calls.
    /// </summary>
    public class Wave3DClipboard
    {
        private readonly ICommandManager m_undoRedoManager;
        private readonly LayoutEditor m_layoutEditor;
        private readonly ISystemModel m_systemModel;
        private readonly WireModel m_wireModel;
        private readonly AddressEditor m_addressEditor;
        private readonly LayoutManager _layoutManager;
        private readonly SelectionManager _selectionManager;
        private readonly IWaveCanvasConfiguration _currentConfiguration;

        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Fixture items and device snapshots are paired by index. Paste only pastes fixtures when
        /// both lists have the same length.
        /// </summary>
        private List<PersistentLayoutItem> m_persistentItemList;
        private List<PersistentSystemModelDevice> m_persistentSystemModelDeviceList;
        private List<PersistentLabel> m_persistentLabelList;
        private List<PersistentImage> m_persistentImageList;
        /// <summary>
        /// Parallel lists: entry i is a run of wire source IDs, and m_wireChainAddresses[i] is the
        /// start address read from the first device of that run at copy time.
        /// </summary>
        private List<List<Guid>> m_wireChainSourceList;
        private List<int> m_wireChainAddresses;

        public bool ShouldPaste;

        private static readonly ILog LOG = LogManager.GetLogger("Wave3DClipboard");

        public bool HasData
        {
            // True after any Copy, even one whose selection held nothing usable.
            get { return m_persistentItemList != null; }
        }

        /// <summary>
        /// One unit on each axis, added to every pasted element's position.
        /// </summary>
        private readonly Vector3 m_pasteOffset = new Vector3(1, 1, 1);

        public Wave3DClipboard(ICommandManager undoRedoManager, LayoutEditor layoutEditor, AddressEditor addressEditor, LayoutManager layoutManager,
                               SelectionManager selectionManager, ISystemModel systemModel,
                               WireModel wireModel, IWaveCanvasConfiguration currentConfiguration)
        {
            // Read from Application.Current, so construction needs a running WPF application. The
            // thread-safe wrappers compare the calling thread against this dispatcher.
            _dispatcher = System.Windows.Application.Current.Dispatcher;

            m_undoRedoManager = undoRedoManager;
            m_layoutEditor = layoutEditor;
            m_addressEditor = addressEditor;
            _layoutManager = layoutManager;
            _selectionManager = selectionManager;
            m_systemModel = systemModel;
            m_wireModel = wireModel;
            _currentConfiguration = currentConfiguration;
        }

        public void Copy(Collection<Tuple<int, LayoutElement>> control3DSelection)
        {
            // heckinSet holds the IDs of the selected layout items. wiringSet holds the IDs of
            // chains whose wire starts at one of them.
            var heckinSet = new HashSet<Guid>();
            var wiringSet = new HashSet<Guid>();

            // Every Copy replaces all earlier clipboard content.
            m_persistentItemList = new List<PersistentLayoutItem>();
            m_persistentSystemModelDeviceList = new List<PersistentSystemModelDevice>();
            m_persistentLabelList = new List<PersistentLabel>();
            m_persistentImageList = new List<PersistentImage>();

            m_wireChainSourceList = new List<List<Guid>>();

            m_wireChainAddresses = new List<int>();

            for (int i = 0; i < control3DSelection.Count; i++)
            {
                //What are we copying?
                var item = control3DSelection[i].Item2 as LayoutItem;

                if (item != null)
                {
                    // Snapshots the device so Paste can recreate it by manufacturer and type
                    // without the original.
                    m_persistentSystemModelDeviceList.AddRange(PersistentModelWriter.SaveDevices(new[] { item.Device }));

                    // Rotation is stored by axis: Pan takes RotZ, Tilt takes RotY and Roll takes
                    // RotX.
                    m_persistentItemList.Add(new PersistentLayoutItem
                    {
                        Device = item.Device.ID,
                        PosX = item.PosX,
                        PosY = item.PosY,
                        PosZ = item.PosZ,
                        Pan = item.RotZ,
                        Tilt = item.RotY,
                        Roll = item.RotX,
                        ScaleX = item.ScaleX,
                        ScaleY = item.ScaleY,
                        ScaleZ = item.ScaleZ
                    });

                    // Only the wire leaving this item is used to find its chain. A selected item
                    // with no outgoing wire can still join a run when its chain is reached through
                    // another selected item.
                    Wire wireFromSource = m_wireModel.GetWireFromSource(item.Id);
                    if (wireFromSource != null && !wiringSet.Contains(wireFromSource.ChainID))
                    {
                        wiringSet.Add(wireFromSource.ChainID);
                    }
                    heckinSet.Add(item.Id);
                }

                var patchLabel = control3DSelection[i].Item2 as LayoutLabel;
                if (patchLabel != null)
                {
                    m_persistentLabelList.Add(PersistentLayoutModelWriter.SaveToPersistentElement(patchLabel));
                }

                var patchImage = control3DSelection[i].Item2 as LayoutImage;
                if (patchImage != null)
                {
                    m_persistentImageList.Add(PersistentLayoutModelWriter.SaveToPersistentElement(patchImage));
                }
            }

            // Walks each chain from its start wire. Consecutive selected sources form a run, an
            // unselected source closes it, and runs of a single device are dropped. Example: wires
            // A→B, B→C, C→D with A, B and D selected give [A,B], which is saved when C closes it,
            // then [D], which is dropped.
            foreach (Guid chainId in wiringSet)
            {
                Wire chainWire = m_wireModel.GetChain(chainId).StartWire;
                List<Guid> deviceSources = new List<Guid>();

                for (; chainWire != null; chainWire = chainWire.Next)
                {
                    if (heckinSet.Contains(chainWire.SourceID))
                    {
                        deviceSources.Add(chainWire.SourceID);
                    }
                    else
                    {
                        if (deviceSources.Count > 1)
                        {
                            m_wireChainSourceList.Add(deviceSources);
                            m_wireChainAddresses.Add(GetStartAddress(deviceSources));
                        }
                        deviceSources = new List<Guid>();
                    }

                    // The last wire's target has no outgoing wire of its own, so it is checked
                    // here and appended after the final source.
                    if (chainWire.Next == null)
                    {
                        if (heckinSet.Contains(chainWire.TargetID))
                        {
                            deviceSources.Add(chainWire.TargetID);
                        }
                    }
                }

                // Saves a run that reached the end of the chain without being closed by an
                // unselected source.
                if (deviceSources.Count > 1)
                {
                    m_wireChainSourceList.Add(deviceSources);
                    m_wireChainAddresses.Add(GetStartAddress(deviceSources));
                }
            }
        }

        public void Paste()
        {
            if (HasData)
            {
                try
                {
                    // Pasted elements go into whichever layout is being edited at paste time, not
                    // the layout they were copied from.
                    Layout destinationLayout = m_layoutEditor.CurrentLayout;

                    // Every command below is recorded in this one transaction, so the whole paste
                    // is undone as one step.
                    using (m_undoRedoManager.CreateTransaction("Paste", "Paste")) //ANALYZER_SUPPRESS(An object created 'using' Statement)
                    {
                        List<Guid> layoutItemsId = new List<Guid>();

                        // When this check fails, only labels and images are pasted, and the
                        // selection command gets an empty ID list.
                        if (m_persistentSystemModelDeviceList.Count > 0 && 
                            m_persistentSystemModelDeviceList.Count == m_persistentItemList.Count)
                        {
                            //This is the "long method" way of cloning
                            var idRemapDictionary = new Dictionary<Guid, Guid>();
                            PersistentLayoutItem[] persistentLayoutItemArray = new PersistentLayoutItem[m_persistentItemList.Count];
                            for (int i = 0; i < m_persistentItemList.Count; i++)
                            {
                                // Cloning keeps the stored items at their original IDs and
                                // positions, so each paste of fixtures lands at original plus one
                                // offset.
                                persistentLayoutItemArray[i] = m_persistentItemList[i].Clone();
                            }

                            int itemCount = persistentLayoutItemArray.Length;

                            // Groups the new and old device IDs by device type, in matching order,
                            // so that one CreateDevicesCommand is recorded per type.
                            var deviceTypeToJunk = new Dictionary<ISystemDeviceType, Tuple<List<Guid>, List<Guid>>>();
                            for (int i = 0; i < itemCount; i++)
                            {
                                Guid newGuid = Guid.NewGuid();
                                PersistentLayoutItem item = persistentLayoutItemArray[i];
                                // Dictionary.Add throws if the same device ID appears twice. The
                                // exception goes to the catch below, and nothing more is recorded.
                                idRemapDictionary.Add(item.Device, newGuid);

                                Guid oldGuid = item.Device;
                                item.Device = newGuid;

                                item.PosX = item.PosX + m_pasteOffset.X;
                                item.PosY = item.PosY + m_pasteOffset.Y;
                                item.PosZ = item.PosZ + m_pasteOffset.Z;

                                PersistentSystemModelDevice psmd = m_persistentSystemModelDeviceList[i];
                                ISystemDeviceType sdt = m_systemModel.FindDeviceType(psmd.Manufacturer, psmd.Type);

                                Tuple<List<Guid>, List<Guid>> deviceList;
                                if (!deviceTypeToJunk.TryGetValue(sdt, out deviceList))
                                {
                                    deviceList = new Tuple<List<Guid>, List<Guid>>(new List<Guid>(), new List<Guid>());
                                    deviceTypeToJunk[sdt] = deviceList;
                                }

                                deviceList.Item1.Add(newGuid);
                                deviceList.Item2.Add(oldGuid);

                                layoutItemsId.Add(newGuid);

                            }

                            foreach (var sdtJunk in deviceTypeToJunk)
                            {
                                m_undoRedoManager.RecordCommand(new CreateDevicesCommand(m_systemModel,
                                 sdtJunk.Key,
                                 sdtJunk.Value.Item1.ToArray(),
                                 sdtJunk.Value.Item2.ToArray(),
                                 ApplicationConstants.FocusSetup));
                            }

                            // Guid.Empty is passed when the configuration has no layout group.
                            Guid groupID = Guid.Empty;
                            if (_currentConfiguration.Settings.LayoutGroup != null)
                            {
                                groupID = _currentConfiguration.Settings.LayoutGroup.ID;
                            }

                            // Recorded after the device creation commands, so the items' new
                            // device IDs refer to devices created earlier in the same transaction.
                            m_undoRedoManager.RecordCommand(new
                                     AddFixturesToLayoutCommand(_layoutManager, destinationLayout, persistentLayoutItemArray,
                                                                m_systemModel, groupID, ApplicationConstants.FocusSetup));

                            // Each copied run is auto-addressed again, starting from the address
                            // its first device had when copied.
                            for (int i = 0; i < m_wireChainSourceList.Count; i++)
                            {
                                List<Guid> wireChain = m_wireChainSourceList[i];
                                Guid[] newWireChain = new Guid[wireChain.Count];

                                int startAddress = m_wireChainAddresses[i];

                                for (int i2 = 0; i2 < wireChain.Count; i2++)
                                {
                                    Guid newWireSourceId;
                                    // An ID with no entry in the map leaves Guid.Empty in that
                                    // slot of the new chain.
                                    idRemapDictionary.TryGetValue(wireChain[i2], out newWireSourceId);

                                    newWireChain[i2] = newWireSourceId;
                                }

                                m_undoRedoManager.RecordCommand(new AutoAddressDevicesCommand(newWireChain, m_addressEditor, m_systemModel,
                                                                                             destinationLayout,
                                                                                             ApplicationConstants.FocusSetup,
                                                                                             false, startAddress));
                            }
                        }

                        // Labels are changed in place rather than cloned, so the stored copy keeps
                        // the offset and new ID. Each later paste shifts them one more unit.
                        foreach (PersistentLabel pl in m_persistentLabelList)
                        {
                            pl.PosX = pl.PosX + m_pasteOffset.X;
                            pl.PosY = pl.PosY + m_pasteOffset.Y;
                            pl.PosZ = pl.PosZ + m_pasteOffset.Z;

                            Guid newGuid = Guid.NewGuid();

                            pl.Id = newGuid;
                            m_undoRedoManager.RecordCommand(new CreatePatchLabelCommand(_layoutManager, destinationLayout, pl, ApplicationConstants.FocusSetup));
                        }
                        // Images are handled the same way as labels: changed in place, shifted and
                        // given a new ID on every paste.
                        foreach (PersistentImage pi in m_persistentImageList)
                        {
                            pi.PosX = pi.PosX + m_pasteOffset.X;
                            pi.PosY = pi.PosY + m_pasteOffset.Y;
                            pi.PosZ = pi.PosZ + m_pasteOffset.Z;

                            Guid newGuid = Guid.NewGuid();

                            pi.Id = newGuid;
                            m_undoRedoManager.RecordCommand(new CreatePatchImageCommand(_layoutManager, destinationLayout, pi, ApplicationConstants.FocusSetup));
                        }

                        // Only the new fixture IDs are selected. Pasted labels and images are not
                        // added to the selection.
                        m_undoRedoManager.RecordCommand(new SelectionManagerAddToSelectionCommand(layoutItemsId.ToArray(), destinationLayout, _selectionManager, ApplicationConstants.FocusSetup, true));
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged, and the caller is not told that the paste stopped
                    // early.
                    LOG.Error("Exception occurred while pasting layout. Failed to complete.", e);
                }
            }
        }


        /// <summary>
        /// Lets Copy be passed to Dispatcher.Invoke along with its argument.
        /// </summary>
        public delegate void CopyThreadSafeDelegate(Collection<Tuple<int, LayoutElement>> control3DSelection);

        public void CopyThreadSafe(Collection<Tuple<int, LayoutElement>> control3DSelection)
        {
            // On the dispatcher thread the call runs directly. Otherwise Invoke blocks the caller
            // until Copy has finished on that thread.
            if (_dispatcher.CheckAccess())
            {
                Copy(control3DSelection);
            }
            else
            {
                _dispatcher.Invoke(new CopyThreadSafeDelegate(Copy), control3DSelection);
            }
        }

        public void PasteThreadSafe()
        {
            if (_dispatcher.CheckAccess())
            {
                Paste();
            }
            else
            {
                // Blocks the calling thread until Paste has run on the dispatcher thread.
                _dispatcher.Invoke(new Action(Paste));
            }
        }

        /// <summary>
        /// Returns the start address of the run's first device, or 0 when the list is null or empty
        /// or that device is not found.
        /// </summary>
        private int GetStartAddress(List<Guid> wireChainSourceGuidList)
        {
            if (wireChainSourceGuidList != null && wireChainSourceGuidList.Count > 0)
            {
                Guid sourceId = wireChainSourceGuidList[0];
                SystemDeviceAccessor sda = m_wireModel.GetSystemDeviceFromId(sourceId);

                if (sda != null)
                {
                    return sda.StartAddress;
                }
            }
            return 0;
        }

    }
}
