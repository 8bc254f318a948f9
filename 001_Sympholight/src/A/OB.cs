/*
 * Turns show tree and 3D view selections into commands recorded on the command manager. These
 * commands select layouts, delete devices, busses, layouts and layout groups, and add fixtures to
 * layout groups. Multi-step deletions are grouped in transactions, and the order of steps is
 * fixed: layout elements first, then devices, then busses, groups and layouts. The answers to "can
 * the selection be deleted" and "can the selected groups be combined" are cached in fields. A
 * handler on the show tree selection clears those caches whenever the selection changes. Most
 * entry points log a failure to the command logger instead of rethrowing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Arrangement.LayoutModel;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Dali.Management;
using Torverex.Devices.Dmx.Management;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Management.Hardware.Sympl2;
using Torverex.Devices.Hue.Management;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.OldRenderEngine;
using Sympholight;
using Sympholight.Common.Communication;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Commands.Layouts;
using Sympholight.Commands.Transaction;
using Sympholight.Commands.Wires;
using Sympholight.Editor;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.ShowDeviceTree;
using Sympholight.Timeline.Control;
using Sympholight.Wave3D.Interfaces.Commands.Layouts;
using Sympholight.Wave3D.Tools;
using Sympholight.Wave3D.Tools.Selection;
using Sympholight.Wave3D.WPF;
using SympholightCore.Arrangement;
using SympholightCore.DaliSL;
using SympholightCore.Dmx;
using SympholightCore.DmxSl;
using SympholightCore.Hardware;
using SympholightCore.Model;
using SympholightCore.ShowModel;
using SympholightCore.ShowModel.Arrangement;
using SympholightCore.ShowModel.Base;

namespace A
{
    /// <summary>
    /// Runs the show tree commands for devices, busses, layouts and layout groups.
    /// </summary>
    internal sealed class OB
    {
        /// <summary>
        /// The kinds of items for which a deletion can be checked.
        /// </summary>
        public enum MB
        {
            /// <summary>
            /// Any kind of deletable item.
            /// </summary>
            IQ,

            QQ,

            DQ,

            /// <summary>
            /// Show elements.
            /// </summary>
            HQ,

            /// <summary>
            /// Layouts.
            /// </summary>
            VQ,

            /// <summary>
            /// Layout groups.
            /// </summary>
            KQ,

            /// <summary>
            /// Busses.
            /// </summary>
            CQ,

            BQ
        }

        /// <summary>
        /// Short summary warnings and errors go here. With this two-string overload, the first
        /// argument names the log4net repository and the second names the logger.
        /// </summary>
        private static readonly log4net.ILog commandLog = log4net.LogManager.GetLogger(
            "Command",
            "A.OB");

        /// <summary>
        /// Receives the full per-fixture lists built in IQ(IList) when several fixtures could not
        /// be added to a group, while commandLog gets only a one-line summary.
        /// </summary>
        private static readonly log4net.ILog commandDetailsLog = log4net.LogManager.GetLogger(
            "CmdDetails",
            "A.OB");

        /// <summary>
        /// Supplies the SetFocus callback handed to most commands, the wire model used when a
        /// layout is deleted, and the fixture disconnection done before deletion.
        /// </summary>
        private readonly AddressEditor addressEditor;

        /// <summary>
        /// Source of the layout list and of the current layout, which IQ(ShowElement) compares
        /// against to decide whether a selection command is needed.
        /// </summary>
        private readonly LayoutEditor layoutEditor;
        /// <summary>
        /// Its LayoutModel is used for layout creation, layout group removal and the wildcard group
        /// existence checks.
        /// </summary>
        private readonly LayoutManager layoutManager;
        private readonly ISystemModel systemModel;
        private readonly IExternalDaliManager externalDaliManager;
        private readonly TimelineCloneEditor timelineCloneEditor;
        private readonly ICommandManager commandManager;
        /// <summary>
        /// Passed to every layout create and remove command.
        /// </summary>
        private readonly PersistentLayoutModelReader layoutModelReader;
        /// <summary>
        /// IQ(BW, IList) passes its arguments unchanged to this handler's QQ method.
        /// </summary>
        private readonly LW actionHandler;

        /// <summary>
        /// Searched by IQ(Guid) for channel group effect sequence items that point at a given
        /// identifier.
        /// </summary>
        private readonly DesignTimeContent designTimeContent;
        /// <summary>
        /// Cached answer of IQ(MB); null means it must be recomputed.
        /// ShowTreeSelection_CollectionChanged resets it to null.
        /// </summary>
        private bool? canDelete;
        /// <summary>
        /// Records which kind the cached canDelete answer belongs to, so a query for a different
        /// kind recomputes the answer.
        /// </summary>
        private MB? canDeleteType;
        /// <summary>
        /// Cached answer of IQ(). Unlike canDelete it is not keyed by anything and is cleared only
        /// when the show tree selection changes.
        /// </summary>
        private bool? canCombineGroups;
        private readonly SelectionManager selectionManager;

        private readonly IWaveCanvasConfiguration waveCanvasConfiguration;

        private readonly IDevicesManager devicesManager;

        /// <summary>
        /// Initializes a new instance of <see cref="OB"/>.
        /// </summary>
        /// <param name="designTimeContent">
        /// The <see cref="DesignTimeContent"/> data.
        /// </param>
        /// <param name="devicesManager">The <see cref="IDevicesManager"/>.</param>
        /// <param name="layoutManager">The <see cref="LayoutManager"/>.</param>
        /// <param name="layoutManagerReader">
        /// The <see cref="PersistentLayoutModelReader"/>.
        /// </param>
        /// <param name="layoutEditor">
        /// The <see cref="LayoutEditor"/>.
        /// </param>
        /// <param name="model">
        /// The <see cref="ISystemModel"/> associated with the show.
        /// </param>
        /// <param name="timelineCloneEditor">The <see cref="TimelineCloneEditor"/>.</param>
        /// <param name="addressEditor">The <see cref="AddressEditor"/>.</param>
        /// <param name="commandManager">The <see cref="ICommandManager"/>.</param>
        /// <param name="wavecanvasConfiguration">The <see cref="IWaveCanvasConfiguration"/>.</param>
        /// <param name="selectionManager">The <see cref="SelectionManager"/>.</param>
        /// <param name="actionHandler">The handler for group show element actions.</param>
        /// <param name="externalDaliManager">The <see cref="IExternalDaliManager"/>.</param>
        public OB(
            DesignTimeContent designTimeContent,
            IDevicesManager devicesManager,
            LayoutManager layoutManager,
            PersistentLayoutModelReader layoutManagerReader,
            LayoutEditor layoutEditor,
            ISystemModel model,
            TimelineCloneEditor timelineCloneEditor,
            AddressEditor addressEditor,
            ICommandManager commandManager,
            IWaveCanvasConfiguration wavecanvasConfiguration,
            SelectionManager selectionManager,
            LW actionHandler,
            IExternalDaliManager externalDaliManager)
        {
            // All collaborators are stored as given. None is checked for null here, so a null
            // argument only fails later, when a method uses it.
            this.layoutEditor = layoutEditor;
            systemModel = model;
            this.timelineCloneEditor = timelineCloneEditor;
            this.addressEditor = addressEditor;
            this.commandManager = commandManager;
            this.designTimeContent = designTimeContent;
            waveCanvasConfiguration = wavecanvasConfiguration;
            this.devicesManager = devicesManager;
            this.layoutManager = layoutManager;
            this.externalDaliManager = externalDaliManager;
            layoutModelReader = layoutManagerReader;
            this.actionHandler = actionHandler;
            this.selectionManager = selectionManager;
            // The subscription keeps the cached answers of IQ(MB) and IQ() in step with the show
            // tree selection.
            SelectionManager.ShowTreeSelection.CollectionChanged +=
                ShowTreeSelection_CollectionChanged;
        }

        /// <summary>
        /// Gets the <see cref="ReadOnlyObservableCollection{Layout}"/> associated
        /// with this instance.
        /// </summary>
        public ReadOnlyObservableCollection<Layout> Layouts
        {
            // Returns the editor's collection directly, so callers see layouts added or removed
            // later.
            get => layoutEditor.Layouts;
        }

        /// <summary>
        /// Gets the associated <see cref="SelectionManager"/>.
        /// </summary>
        public SelectionManager SelectionManager
        {
            get { return selectionManager; }
        }

        /// <summary>
        /// Gets the associated <see cref="IWaveCanvasConfiguration"/>.
        /// </summary>
        public IWaveCanvasConfiguration WaveCanvasConfiguration
        {
            get { return waveCanvasConfiguration; }
        }

        /// <summary>
        /// Gets the associated <see cref="IDevicesManager"/>.
        /// </summary>
        internal IDevicesManager DevicesManager
        {
            get { return devicesManager; }
        }

        /// <summary>
        /// Makes the layout of the specified show element the current layout.
        /// </summary>
        /// <param name="selection">
        /// The <see cref="ShowElement"/> that is curently selected.
        /// </param>
        /// <returns>
        /// The <see cref="LayoutGroup"/> of the element if it is a group; null otherwise.
        /// </returns>
        internal LayoutGroup IQ(ShowElement selection)
        {
            // Both checks below run independently. A layout element switches to its own layout,
            // and a group element switches to the layout that owns its group.
            LayoutShowElement layoutSE = selection as LayoutShowElement;
            // The comparison with the current layout avoids recording a selection command when the
            // layout is already shown.
            if (layoutSE != null && layoutSE.Layout != layoutEditor.CurrentLayout)
            {
                try
                {
                    // Creating or recording the command may throw. The error is logged and the
                    // method continues, so a failed switch still returns the group below.
                    commandManager.RecordCommand(
                        new LayoutSelectionCommand(layoutEditor, SelectionManager, layoutSE.Layout));
                }
                catch (Exception ex)
                {
                    commandLog.Error("Unable to create LayoutSelectionCommand.", ex);
                }
            }

            GroupShowElement groupSE = selection as GroupShowElement;
            if (groupSE != null && layoutEditor.CurrentLayout != groupSE.Group.Layout)
            {
                try
                {
                    commandManager.RecordCommand(
                        new LayoutSelectionCommand(layoutEditor, SelectionManager, groupSE.Group.Layout));
                }
                catch (Exception ex)
                {
                    commandLog.Error("Unable to create LayoutSelectionCommand.", ex);
                }
            }

            // Returns null for layout elements and any other non-group selection, even when a
            // layout switch was recorded above.
            return groupSE?.Group;
        }

        /// <summary>
        /// Gets all show elements that are not selected, but exists on the
        /// same level in the hierarchy.
        /// </summary>
        /// <param name="selection">The currently selected items.</param>
        /// <returns>A list of show elements on the same level as the selection in
        /// the hierarchy.</returns>
        internal List<ShowElement> ivs(IList selection)
        {
            // Only GroupShowElement items in the selection are considered; other selected objects
            // are skipped without affecting the result.
            List<ShowElement> toReturn = new List<ShowElement>();
            List<ShowElement> selectedSEs = new List<ShowElement>();
            ShowElement parent = null;

            // Example: selecting g1 and g2, both children of P, returns P's other non-wildcard
            // children. If g2 had parent Q instead, the parent is reset to null and the result is
            // empty.
            foreach (object selectedItem in selection)
            {
                // If no selected item is a group show element, parent stays null and an empty list
                // is returned.
                if (selectedItem is GroupShowElement gse)
                {
                    // The selected item is a group show element. Ensure that
                    // they have the same parent.
                    if ((parent == null) || parent == gse.Parent)
                    {
                        selectedSEs.Add(gse);
                        parent = gse.Parent;
                    }
                    else
                    {
                        // In a mixed selection we exit this command as not executable.
                        parent = null;
                        // Stopping here with a null parent makes the second loop skip, so a
                        // selection spanning two parents gives an empty list.
                        break;
                    }
                }
            }

            if (parent != null)
            {
                // The cast in the test below requires every child of the shared parent to be a
                // GroupShowElement; any other child type throws InvalidCastException.
                foreach (ShowElement child in parent.Children.Cast<ShowElement>())
                {
                    // Don't add items that are selected and don't add wildcard groups.
                    if (!selectedSEs.Contains(child) && !((GroupShowElement)child).Group.IsWildcardGroup)
                    {
                        toReturn.Add(child);
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Deletes the selected down to the layout level.
        /// </summary>
        /// <param name="devices">The devices that should be deleted from the show.</param>
        public void IQ(IList<IManagedDevice> devices)
        {
            // The whole list goes into a single HN command. A failure is logged and not rethrown,
            // so the caller cannot tell that nothing was recorded.
            try
            {
                commandManager.RecordCommand(new HN(devices, systemModel));
            }
            catch (Exception exception)
            {
                commandLog.Error("Unable to create DeleteDevicesCommand.", exception);
            }
        }

        /// <summary>
        /// Deletes the selected ShowElements including their layouts.
        /// </summary>
        /// <param name="devices">The devices that should be deleted from the show.</param>
        public void QQ(IList<IManagedDevice> devices)
        {
            try
            {
                // The busses are collected before any command of the transaction is recorded, so
                // the list reflects the devices' bus connections as they are at the start.
                List<IBus> buses = GetBusses(devices);

                // Layout element removal, the LN command and the bus cleanup are grouped in one
                // transaction, recorded in that order.
                using (commandManager.CreateTransaction("Delete Layouts and Busses", "Layout Deletion"))
                {
                    // delete all used layout elements
                    foreach (Layout layout in layoutEditor.Layouts)
                    {
                        List<int> indicesToDelete = new List<int>();
                        // Example: elements [item for A, non-item, item for B] with devices {B}
                        // give indices [2]. Only LayoutItem elements can match.
                        for (int i = 0; i < layout.Elements.Count; i += 1)
                        {
                            if (layout.Elements[i] is LayoutItem lai)
                            {
                                foreach (IManagedDevice device in devices)
                                {
                                    // A layout item matches when its device equals the managed
                                    // device's SystemDevice. The inner break stops at the first
                                    // match, so each index is added once.
                                    if (lai.Device == device.SystemDevice)
                                    {
                                        indicesToDelete.Add(i);
                                        break;
                                    }
                                }
                            }
                        }
                        // A command is recorded for every layout, even when its index list is
                        // empty.
                        commandManager.RecordCommand(new RemoveLayoutElementsFromLayoutCommand(systemModel, externalDaliManager,
                            layout, indicesToDelete));
                    }

                    // LN is recorded only after every layout has been cleared of the devices'
                    // elements. Bus cleanup comes last and uses only the DMX and DALI busses
                    // gathered by GetBusses.
                    commandManager.RecordCommand(new LN(devices, systemModel));
                    // delete the unused busses
                    commandManager.RecordCommand(new RemoveUnusedBussesCommand(buses, systemModel));
                }
            }
            catch (Exception exception)
            {
                // Any exception from collecting busses or recording is logged here and not
                // rethrown.
                commandLog.Error("Unable to create DeleteFixturesCommand.", exception);
            }
        }

        /// <summary>
        /// Modify a <see cref="Selection3DModifyGroupContext"/>.
        /// </summary>
        /// <param name="context">
        /// The <see cref="Selection3DModifyGroupContext"/> to modify.
        /// </param>
        public void IQ(Selection3DModifyGroupContext context)
        {
            // The context reports element indices of the group's layout that were removed from and
            // added to the group.
            int[] removedIndices = context.GetRemovedItems();
            int[] addedIndices = context.GetAddedItems();
            List<int> groupContents = new List<int>();
            groupContents.AddRange(context.Group.Items);
            foreach (int itemToRemove in removedIndices)
            {
                groupContents.Remove(itemToRemove);
            }

            groupContents.AddRange(addedIndices);

            try
            {
                // Both commands share one transaction and the removal is recorded first. Example:
                // with removed [2] and added [5], index 2 is taken out and then 5 is put in.
                using (commandManager.CreateTransaction("Modify Layoutgroup", "Layout Group Modification"))
                {
                    commandManager.RecordCommand(new RemoveFixturesFromLayoutGroupCommand(context.Group, removedIndices));
                    commandManager.RecordCommand(new AddFixturesToLayoutGroupCommand(context.Group,
                        addedIndices, context.Group.Name));
                }
            }
            catch (Exception ex)
            {
                // Errors from the transaction or from either command are only logged.
                commandLog.Error("Unkown error.", ex);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the deletion of the selected items
        /// of the specified <see cref="MB"/> should be enabled.
        /// </summary>
        /// <param name="type">
        /// The <see cref="MB"/> of object that the deletion is for.
        /// </param>
        /// <returns>
        /// True if at least one selected item of that kind can be deleted; false otherwise.
        /// </returns>
        internal bool IQ(MB type)
        {
            // The result is cached for the kind that was asked for until the show tree selection
            // changes or another kind is asked for.
            if (canDelete.HasValue && canDeleteType == type)
            {
                // The cached answer is reused only when it was computed for the same kind; asking
                // for another kind falls through and recomputes.
                return canDelete.Value;
            }

            // The cache is set to false before scanning, so with no selection manager or an empty
            // selection, false is both returned and cached for this kind.
            canDelete = false;
            canDeleteType = type;
            if (SelectionManager != null)
            {
                // The scan stops at the first selected item that qualifies, so one deletable item
                // is enough for true.
                for (int i = 0; i < SelectionManager.ShowTreeSelection.Count; i++)
                {
                    // IQ accepts any deletable kind, and HQ also accepts a plain SystemDevice. The
                    // managed show element check below applies to HQ only.
                    if (type == MB.IQ || type == MB.HQ)
                    {
                        if (SelectionManager.ShowTreeSelection[i] is SystemDevice)
                        {
                            canDelete = true;
                            break;
                        }
                    }

                    IManagedDevice showElement =
                        SelectionManager.ShowTreeSelection[i] as IManagedDevice;
                    if (type == MB.HQ && showElement != null && showElement.IsShowElement)
                    {
                        canDelete = true;
                        break;
                    }

                    // Layouts count for VQ and for the catch-all IQ.
                    if (type == MB.VQ || type == MB.IQ)
                    {
                        if (SelectionManager.ShowTreeSelection[i] is Layout)
                        {
                            canDelete = true;
                            break;
                        }
                    }

                    LayoutGroup layoutGroup = SelectionManager.ShowTreeSelection[i] as LayoutGroup;
                    if (type == MB.KQ || type == MB.IQ)
                    {
                        if (layoutGroup != null)
                        {
                            // A non-wildcard group is always deletable. A wildcard group is
                            // deletable only under the narrower condition below.
                            if (layoutGroup.IsWildcardGroup == false)
                            {
                                canDelete = true;
                                break;
                            }

                            // A wildcard group qualifies only when it has no items and the layout
                            // model reports no matching group for its layout and function class in
                            // a shallow search. Example: a wildcard group holding 3 items is not
                            // deletable.
                            if (layoutGroup.Items.Count == 0 &&
                                !layoutManager.LayoutModel.DoLayoutGroupExists(layoutGroup.Layout,
                                    layoutGroup.FunctionClass, WildcardSearchType.Shallow))
                            {
                                canDelete = true;
                                break;
                            }
                        }
                    }

                    if (type == MB.CQ || type == MB.IQ)
                    {
                        // Busses count for CQ and for the catch-all IQ.
                        if (SelectionManager.ShowTreeSelection[i] is IBus)
                        {
                            canDelete = true;
                            break;
                        }
                    }
                }
            }

            return canDelete.Value;
        }

        /// <summary>
        /// Determines whether a channel group effect sequence item targets
        /// the item with the specified identifier.
        /// </summary>
        /// <param name="id">The unique identifier for the item.</param>
        /// <returns>
        /// True if a sequence item targets the specified element; false otherwise.
        /// </returns>
        internal bool IQ(Guid id)
        {
            // The stored target is compared as text, so it must match Guid.ToString() in its
            // default hyphenated lowercase form; other formats of the same identifier do not
            // match.
            string guidString = id.ToString();
            // Returns true at the first matching item; with no items of that class the result is
            // false.
            foreach (DesignTimeContentObject item in designTimeContent.GetElementsByClass(ChannelGroupEffectSequenceItem.Class))
            {
                if (item.GetPropertyValue(
                    ChannelGroupEffectSequenceItem.PropertyTarget) == guidString)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the selected fixtures directly.
        /// </summary>
        /// <param name="devices">The devices that should be deleted from the show.</param>
        internal void DQ(IList<IManagedDevice> devices)
        {
            // Don't allow deletion of fixtures connected to an active input port
            if (!IsInputPortInUse(devices))
            {
                // When a device shares an IP address with an active input interface, nothing is
                // deleted. The only feedback is the warning logged by IsInputPortInUse.
                IQ(devices);
            }
        }

        /// <summary>
        /// Deletes the selected Layouts and connected fixtures.
        /// </summary>
        /// <param name="devices">The devices that should be deleted from the show.</param>
        internal void HQ(IList<IManagedDevice> devices)
        {
            // Only show elements are passed on; other devices in the list are ignored.
            IList<IManagedDevice> showDevices = new List<IManagedDevice>();

            foreach (IManagedDevice device in devices)
            {
                if (device.IsShowElement)
                {
                    showDevices.Add(device);
                }
            }

            // An empty filtered list still goes through QQ, which then records commands with empty
            // index lists for each layout.
            QQ(showDevices);
        }

        /// <summary>
        /// Adds a layout to the show.
        /// </summary>
        /// <param name="index">
        /// The index of the layout that should be added.
        /// </param>
        internal void IQ(int index)
        {
            // Unlike most entry points, this call has no try/catch, so an exception from creating
            // or recording the command reaches the caller.
            commandManager.RecordCommand(new CreateLayoutCommand(layoutEditor, layoutModelReader, layoutManager.LayoutModel, index,
                addressEditor.SetFocus));
        }

        /// <summary>
        /// Deletes the specified items from the show.
        /// </summary>
        /// <param name="selectedElements">The show elements to be deleted.</param>
        internal void QQ(IList selectedElements)
        {
            // The explicit list is used when it has items. Only when it is empty are raw model
            // objects taken from the show tree selection instead.
            List<ISystemDevice> devices = new List<ISystemDevice>();
            List<IBus> busses = new List<IBus>();
            List<Layout> layouts = new List<Layout>();
            List<LayoutGroup> layoutGroups = new List<LayoutGroup>();

            if (selectedElements.Count > 0)
            {
                // The foreach conversion requires every item to be a ShowElement; any other object
                // throws InvalidCastException before any transaction is created.
                foreach (ShowElement sElement in selectedElements)
                {
                    // The type tests run in a fixed order and continue after the first match, so
                    // each element lands in at most one list.
                    FixtureShowElement sElementFixture = sElement as FixtureShowElement;
                    if (sElementFixture != null)
                    {
                        ISystemDevice device = sElementFixture.Device;
                        devices.Add(device);
                        continue;
                    }

                    GroupShowElement sElementGroup = sElement as GroupShowElement;
                    if (sElementGroup != null)
                    {
                        // This is the same wildcard rule as in IQ(MB). A wildcard group that fails
                        // it is not collected here and falls through to the remaining type tests.
                        if (!sElementGroup.Group.IsWildcardGroup ||
                            (sElementGroup.Group.Items.Count == 0 &&
                                !layoutManager.LayoutModel.DoLayoutGroupExists(sElementGroup.Group.Layout,
                                    sElementGroup.Group.FunctionClass, WildcardSearchType.Shallow)))
                        {
                            layoutGroups.Add(sElementGroup.Group);
                            continue;
                        }
                    }

                    DmxBusShowElement sElementDmx = sElement as DmxBusShowElement;
                    if (sElementDmx != null)
                    {
                        busses.Add(sElementDmx.DmxBus);
                        continue;
                    }

                    DaliLineBusShowElement sElementDaliLine = sElement as DaliLineBusShowElement;
                    if (sElementDaliLine != null)
                    {
                        busses.Add(sElementDaliLine.DaliLineBus);
                        continue;
                    }

                    LayoutShowElement layoutSE = sElement as LayoutShowElement;
                    if (layoutSE != null)
                    {
                        // Layout show elements are the last case tested; anything that matches no
                        // test is dropped.
                        layouts.Add(layoutSE.Layout);
                    }
                }
            }
            else
            {
                // The else-if chain means an object implementing several of these interfaces is
                // taken as the first matching kind: device, then bus, layout or group. Groups from
                // this path are taken without the wildcard test.
                foreach (object selectedElement in SelectionManager.ShowTreeSelection)
                {
                    ISystemDevice device = selectedElement as ISystemDevice;
                    IBus bus = selectedElement as IBus;
                    Layout layout = selectedElement as Layout;
                    LayoutGroup group = selectedElement as LayoutGroup;

                    if (device != null)
                    {
                        ISystemDevice tmpDevice = device;
                        devices.Add(tmpDevice);
                    }
                    else if (bus != null)
                    {
                        busses.Add(bus);
                    }
                    else if (layout != null)
                    {
                        layouts.Add(layout);
                    }
                    else if (group != null)
                    {
                        layoutGroups.Add(group);
                    }
                }
            }

            // The transaction is declared outside the try so the catch can roll it back; it stays
            // null if CreateTransaction itself throws.
            ITransaction transaction = null;
            try
            {
                bool commit = false;
                transaction =
                    commandManager.CreateTransaction("Delete Layouts and Fixtures", "Layout Deletion");

                Dictionary<Layout, IList<int>> deletedDevicesIndices = null;
                if (devices.Count > 0)
                {
                    // The fixtures are disconnected before DeleteFixtures records any command for
                    // them.
                    addressEditor.DisconnectFixtures(devices);
                    // The indices removed per layout are passed on to DeleteLayouts so it does not
                    // remove the same elements twice.
                    DeleteFixtures(devices.ToArray(), out deletedDevicesIndices);
                    commit = true;
                }

                if (busses.Count > 0)
                {
                    // Busses are removed after the devices, in the same transaction.
                    RemoveBusses(ref busses);
                    commit = true;
                }

                // The && skips the group removal entirely when no groups were collected.
                if (layoutGroups.Count > 0 && IQ(layoutGroups.ToArray()))
                {
                    commit = true;
                }

                // Layouts come last. deletedDevicesIndices stays null when no devices were
                // selected, which DeleteLayouts accepts.
                if (layouts.Count > 0 && DeleteLayouts(layouts.ToArray(), deletedDevicesIndices))
                {
                    commit = true;
                }

                // The transaction is committed only if at least one step recorded a change;
                // otherwise it is rolled back so that no empty undo step is left. An exception
                // is logged and the transaction is rolled back.
                if (commit)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.Rollback();
                }
            }
            catch (Exception exception)
            {
                // Any exception from the steps above is logged, and the transaction, if it was
                // created, is rolled back.
                commandLog.Error("Unable to create RemoveDeletingLayoutCommand.", exception);
                transaction?.Rollback();
            }
        }

        /// <summary>
        /// Adds the fixtures selected in the 3D view to the selected layout group.
        /// </summary>
        /// <param name="selection">The selected layout group in the show tree.</param>
        internal void IQ(IList selection)
        {
            // Each entry pairs an element index in the current layout with the element itself; the
            // index is what gets stored in the group.
            ObservableCollection<Tuple<int, LayoutElement>> selected3D = SelectionManager.Control3DSelection;
            string alreadyContained = string.Empty;
            string notSupported = string.Empty;
            int notSupportedCount = 0;
            int alreadyContainedCount = 0;

            // Nothing happens unless the 3D view has a selection and the show tree has exactly one
            // non-null entry.
            if (selected3D.Count > 0 && selection.Count == 1 && selection[0] != null)
            {
                LayoutGroup group = null;
                // Either a group show element or a LayoutGroup model object is accepted; any other
                // single selection leaves group null and ends the method.
                if (selection[0] is GroupShowElement groupSE)
                {
                    group = groupSE.Group;
                }
                else if (selection[0] is LayoutGroup)
                {
                    group = selection[0] as LayoutGroup;
                }

                if (group != null)
                {
                    List<int> indicesToAdd = new List<int>(selected3D.Count);
                    foreach (Tuple<int, LayoutElement> entry in selected3D)
                    {
                        // Entries that are not LayoutItem elements are skipped without a message.
                        LayoutItem item = entry.Item2 as LayoutItem;
                        if (item != null)
                        {
                            // Group membership is tested by element index, so a fixture is treated
                            // as already contained when its index is in Items.
                            if (!group.Items.Contains(entry.Item1))
                            {
                                // The device's type must list the group's function class among its
                                // connected classes.
                                if (item.Device.Type.ConnectedFunctionClasses.Contains(group.FunctionClass))
                                {
                                    indicesToAdd.Add(entry.Item1);
                                }
                                else if (notSupportedCount > 0)
                                {
                                    notSupported = notSupported + "; " + item.Device.Name +
                                        " (" + item.Device.ID.ToString() + ")";
                                    notSupportedCount++;
                                }
                                else
                                {
                                    notSupported = "Group '" + group.Name + "' with function class '" +
                                        group.FunctionClass.Name + "' does not support " + item.Device.Name +
                                        " (" + item.Device.ID.ToString() + ")";
                                    notSupportedCount++;
                                }
                            }
                            else if (alreadyContainedCount > 0)
                            {
                                alreadyContained = alreadyContained + "; " + item.Device.Name +
                                    " (" + item.Device.ID.ToString() + ")";
                                alreadyContainedCount++;
                            }
                            else
                            {
                                alreadyContained = "Group '" + group.Name + "' already contains " +
                                    item.Device.Name + " (" + item.Device.ID.ToString() + ")";
                                alreadyContainedCount++;
                            }
                        }
                    }

                    // With one skipped fixture the full sentence goes to commandLog. With several,
                    // commandLog gets a summary and commandDetailsLog gets the joined list.
                    if (!alreadyContained.Equals(string.Empty))
                    {
                        if (alreadyContainedCount > 1)
                        {
                            commandLog.Warn("Several fixtures could not be added to group '" + group.Name +
                                "' because they are already part of it.");
                            commandDetailsLog.Warn(alreadyContained);
                        }
                        else
                        {
                            commandLog.Warn(alreadyContained);
                        }
                    }

                    if (!notSupported.Equals(string.Empty))
                    {
                        if (notSupportedCount > 1)
                        {
                            commandLog.Warn("Several fixtures could not be added to group '" + group.Name +
                                "' because they do not support function class '" + group.FunctionClass.Name + "'.");
                            commandDetailsLog.Warn(notSupported);
                        }
                        else
                        {
                            commandLog.Warn(notSupported);
                        }
                    }

                    // The identifiers list the existing members first and then the newly added
                    // ones, both read from the group's layout elements by index.
                    List<Guid> groupElementIds = new List<Guid>();
                    foreach (int index in group.Items)
                    {
                        // Items holds indices into group.Layout.Elements, so each index must be in
                        // range for that layout.
                        groupElementIds.Add(group.Layout.Elements[index].Id);
                    }

                    foreach (int index in indicesToAdd)
                    {
                        groupElementIds.Add(group.Layout.Elements[index].Id);
                    }

                    // Both commands are recorded even when no fixture qualified and indicesToAdd
                    // is empty.
                    try
                    {
                        using (commandManager.CreateTransaction("Add Fixtures to Layoutgroup", "Layout Group Modification"))
                        {
                            commandManager.RecordCommand(new AddFixturesToLayoutGroupCommand(group,
                                indicesToAdd.ToArray(), group.Name, addressEditor.SetFocus));
                            commandManager.RecordCommand(new BN(group, groupElementIds.ToArray(), group.Layout,
                                SelectionManager, HD.FocusSetup));
                        }
                    }
                    catch (Exception ex)
                    {
                        commandLog.Error("Unable to add fixtures to the layout group.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns, and caches until the show tree selection changes, whether the selection holds
        /// at least two unlocked, visible layout groups that share no item index. Changes to a
        /// group's lock or visibility do not clear this cache.
        /// </summary>
        internal bool IQ()
        {
            if (canCombineGroups.HasValue)
            {
                return canCombineGroups.Value;
            }

            canCombineGroups = false;
            if (SelectionManager == null)
            {
                return canCombineGroups.Value; // We are probably shutting down
            }

            // The count includes non-group items, so two selected layouts still pass this test and
            // are rejected only after the scan.
            if (SelectionManager.ShowTreeSelection.Count < 2)
            {
                return canCombineGroups.Value;
            }

            List<LayoutGroup> layoutGroups = new List<LayoutGroup>();

            for (int i = 0; i < SelectionManager.ShowTreeSelection.Count; i++)
            {
                LayoutGroup layoutGroup = SelectionManager.ShowTreeSelection[i] as LayoutGroup;
                // Locked or hidden groups and non-group items are left out of the comparison.
                if (layoutGroup != null && !layoutGroup.IsLocked && layoutGroup.IsVisible)
                {
                    layoutGroups.Add(layoutGroup);
                }
            }
            bool overlapping = false;
            // Every ordered pair is compared and the scan does not stop early. Example: G1 {1,2}
            // and G2 {3} give true; G1 {1,2} and G2 {2,3} give false.
            if (layoutGroups.Count > 1)
            {
                foreach (LayoutGroup group1 in layoutGroups)
                {
                    foreach (LayoutGroup group2 in layoutGroups)
                    {
                        if (group1 != group2)
                        {
                            foreach (int z in group1.Items)
                            {
                                foreach (int y in group2.Items)
                                {
                                    if (z == y)
                                    {
                                        overlapping = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            canCombineGroups = layoutGroups.Count > 1 && !overlapping;

            return canCombineGroups.Value;
        }

        /// <summary>
        /// Deletes the selected fixtures.
        /// </summary>
        /// <param name="fixturesToRemove">The fixtures to be removed.</param>
        /// <param name="indeciesTobeDeleted">
        /// The <see cref="Dictionary{Layout, IList}"/> with the indices of the
        /// removed elements of each <see cref="Layout"/>.
        /// </param>
        private void DeleteFixtures(ISystemDevice[] fixturesToRemove,
            out Dictionary<Layout, IList<int>> indeciesTobeDeleted)
        {
            // The dictionary is created before anything else, so the out value is set even if a
            // later step throws.
            indeciesTobeDeleted = new Dictionary<Layout, IList<int>>();
            // A KN command with an empty element array for the current layout is recorded only
            // when no command is executing at the moment.
            if (!commandManager.CommandIsExecuting)
            {
                commandManager.RecordCommand(new KN(
                    new LayoutElement[0], layoutEditor.CurrentLayout, SelectionManager, HD.FocusSetup));
            }

            // Delete the devices from the layouts as well
            foreach (Layout layout in layoutEditor.Layouts)
            {
                List<int> matchingIndices = new List<int>();
                // Each layout is scanned for LayoutItem elements whose device is one of the
                // fixtures; the break stops at the first match so an index is added once.
                for (int i = 0; i < layout.Elements.Count; i++)
                {
                    if (layout.Elements[i] is LayoutItem lai)
                    {
                        for (int j = 0; j < fixturesToRemove.Length; j++)
                        {
                            if (lai.Device == fixturesToRemove[j])
                            {
                                matchingIndices.Add(i);
                                break;
                            }
                        }
                    }
                }

                // Every layout gets an entry, empty when nothing matched, and a removal command is
                // recorded for it either way.
                indeciesTobeDeleted[layout] = matchingIndices;
                commandManager.RecordCommand(new RemoveLayoutElementsFromLayoutCommand(systemModel, externalDaliManager,
                    layout, matchingIndices));
            }

            // Unlike GetBusses, busses on every interface type are gathered here. Duplicates and
            // interfaces without a connection are skipped.
            List<IBus> busses = new List<IBus>();
            for (int i = 0; i < fixturesToRemove.Length; i++)
            {
                ISystemDevice systemDevice = fixturesToRemove[i];
                // Get all busses that will be empty after the devices is removed
                for (int j = 0; j < systemDevice.BusInterfaces.Count; j++)
                {
                    IBus systemDeviceBus = systemDevice.BusInterfaces[j]?.BusConnection?.Bus;
                    if (systemDeviceBus != null && !busses.Contains(systemDeviceBus))
                    {
                        busses.Add(systemDeviceBus);
                    }
                }
            }
            // The layout elements are removed first, then the devices, then the busses they were
            // on.
            commandManager.RecordCommand(new RemoveDevicesCommand(systemModel, fixturesToRemove));
            commandManager.RecordCommand(new RemoveUnusedBussesCommand(busses, systemModel));
        }

        /// <summary>
        /// Gets the DMX and DALI busses connected to the specified devices.
        /// </summary>
        /// <param name="devices">The devices whose busses are collected.</param>
        /// <returns>The connected busses.</returns>
        private static List<IBus> GetBusses(IList<IManagedDevice> devices)
        {
            // Only DMX slave/master and DALI line input/output interfaces contribute. Managed
            // devices without a SystemDevice are skipped.
            List<IBus> buses = new List<IBus>();
            for (int i = 0; i < devices.Count; i++)
            {
                ISystemDevice systemDevice = devices[i].SystemDevice;
                if (systemDevice != null)
                {
                    for (int j = 0; j < systemDevice.BusInterfaces.Count; j++)
                    {
                        IBusInterface busInterface = systemDevice.BusInterfaces[j];
                        if (busInterface.Type.Equals(DmxSlaveBusInterface.Type) ||
                            busInterface.Type.Equals(DmxMasterBusInterface.Type) ||
                            busInterface.Type.Equals(DaliLineInputBusInterface.Type) ||
                            busInterface.Type.Equals(DaliLineOutputBusInterface.Type))
                        {
                            IBus bus = busInterface.BusConnection?.Bus;
                            // List.Contains removes duplicates, so two devices on one DMX bus
                            // yield that bus once.
                            if ((bus != null) && !buses.Contains(bus))
                            {
                                buses.Add(bus);
                            }
                        }
                    }
                }
            }

            return buses;
        }

        /// <summary>
        /// Check if params contains a managed device that is connected to an active input port
        /// </summary>
        /// <param name="devices">The devices to check.</param>
        private bool IsInputPortInUse(IList<IManagedDevice> devices)
        {
            // The first pass gathers the IP addresses of interfaces that are not show elements and
            // have a live configuration.
            IEnumerable<IManagedInterface> interfaces = DevicesManager.GetInterfaces().Where(mi => !mi.IsShowElement);
            var inUseInterfaceIPs = new HashSet<IPAddress>();
            foreach (IManagedInterface i in interfaces)
            {
                ILiveDevice liveDevice = i.LiveDevice;
                if (liveDevice?.DeviceConfiguration != null)
                {
                    // Only the three ENet device types supply an address; other live device types
                    // add nothing to the set.
                    switch (liveDevice.DeviceType)
                    {
                        case LiveDeviceType.ENet1:
                            inUseInterfaceIPs.Add(liveDevice.DeviceConfiguration.GetPropertyValue
                                (ENet1DeviceConfiguration.IpAddressProperty));
                            break;
                        case LiveDeviceType.ENet2Legacy:
                            inUseInterfaceIPs.Add(liveDevice.DeviceConfiguration.GetPropertyValue
                                (ENet2DeviceConfigurationLegacy.IpAddressProperty));
                            break;
                        case LiveDeviceType.ENet2Sympl:
                            inUseInterfaceIPs.Add(liveDevice.DeviceConfiguration.GetPropertyValue
                                (ENet2DeviceConfigurationSympl.IpAddressProperty));
                            break;
                    }
                }
            }
            // The second pass reads each device's address the same way. Devices without a live
            // configuration, or of other types, never block the deletion.
            foreach (IManagedDevice item in devices)
            {
                ILiveDevice liveDevice = item.LiveDevice;
                if (liveDevice?.DeviceConfiguration != null)
                {
                    IPAddress deviceIp = null;
                    switch (liveDevice.DeviceType)
                    {
                        case LiveDeviceType.ENet1:
                            deviceIp = liveDevice.DeviceConfiguration.GetPropertyValue
                                (ENet1DeviceConfiguration.IpAddressProperty);
                            break;
                        case LiveDeviceType.ENet2Legacy:
                            deviceIp = liveDevice.DeviceConfiguration.GetPropertyValue
                                (ENet2DeviceConfigurationLegacy.IpAddressProperty);
                            break;
                        case LiveDeviceType.ENet2Sympl:
                            deviceIp = liveDevice.DeviceConfiguration.GetPropertyValue
                                (ENet2DeviceConfigurationSympl.IpAddressProperty);
                            break;
                    }

                    // HashSet lookup uses IPAddress equality, which compares address values. The
                    // first device that matches logs a warning and stops the scan.
                    if (deviceIp != null && inUseInterfaceIPs.Contains(deviceIp))
                    {
                        commandLog.Warn(string.Format(
                            $"Can't remove decivce(s) connected to an active input port:{deviceIp}"));
                        return true;
                    }
                }
            }

            // An empty device list, or one with no matching address, returns false.
            return false;
        }

        /// <summary>
        /// Deletes the selected layouts.
        /// </summary>
        /// <param name="layouts">The array of layouts that should be deleted.</param>
        /// <param name="indeciesTobeDeleted">
        /// The <see cref="Dictionary{Layout, IEnumerable}"/> of the devices that where
        /// deleted indices from their layout.
        /// </param>
        /// <returns>
        /// True if layouts where deleted; false otherwise.
        /// </returns>
        private bool DeleteLayouts(Layout[] layouts,
            Dictionary<Layout, IList<int>> indeciesTobeDeleted)
        {
            // The identifiers of every group in the deleted layouts are gathered and handed to the
            // timeline clone editor in one call.
            Collection<Guid> timelinesToBeDeleted = new Collection<Guid>();

            foreach (Layout layout in layouts)
            {
                foreach (LayoutGroup layoutgroup in layout.Groups)
                {
                    timelinesToBeDeleted.Add(layoutgroup.ID);
                }
            }

            // The editor's result seeds the return value, so the caller may commit even if no
            // layout is processed.
            bool isAlteringContents = timelineCloneEditor.IQ(timelinesToBeDeleted);

            for (int i = 0; i < layouts.Length; i++)
            {
                Layout layout = layouts[i];

                IList<int> deletedWires = null;
                // The dictionary is null when no devices were deleted. TryGetValue leaves
                // deletedWires null when the layout has no entry.
                indeciesTobeDeleted?.TryGetValue(layout, out deletedWires);

                HashSet<int> remainingIndices = new HashSet<int>();
                // Remove all layoutelement from the current layout from device canvas
                for (int j = 0; j < layout.Elements.Count; j++)
                {
                    remainingIndices.Add(j);
                }

                if (deletedWires != null)
                {
                    // The deleted indices are a subset of all indices, so the symmetric difference
                    // removes them. Example: 5 elements with [1,3] deleted leave {0,2,4}.
                    remainingIndices.SymmetricExceptWith(deletedWires);
                }

                List<Guid> remainingElementsID = new List<Guid>();
                foreach (int index in remainingIndices)
                {
                    remainingElementsID.Add(layout.Elements[index].Id);
                }
                // For each layout, its wires are removed first, then its remaining elements, and
                // last the layout itself.
                commandManager.RecordCommand(new RemoveWiresCommand(remainingElementsID, addressEditor.WireModel, addressEditor.SetFocus));
                commandManager.RecordCommand(new RemoveLayoutElementsFromLayoutCommand(
                    WaveCanvasConfiguration.Models.SystemModel, externalDaliManager, layout,
                    new List<int>(remainingIndices)));
                commandManager.RecordCommand(new RemoveLayoutCommand(
                    layoutEditor, layoutModelReader, layout, addressEditor.SetFocus));
                // Any processed layout makes the result true, so a non-empty array always returns
                // true.
                isAlteringContents = true;
            }

            // When the array is as long as the layout list, a new layout is recorded at index 0,
            // which leaves the editor with one layout after the removals.
            if (layouts.Length == layoutEditor.Layouts.Count)
            {
                commandManager.RecordCommand(new CreateLayoutCommand(layoutEditor, layoutModelReader, layoutManager.LayoutModel,
                    0, addressEditor.SetFocus));
                isAlteringContents = true;
            }

            return isAlteringContents;
        }

        /// <summary>
        /// Deletes the selected layout groups.
        /// </summary>
        /// <param name="layoutGroups">
        /// List of the layout groups to be deleted.
        /// </param>
        /// <returns>
        /// True if a layout group was deleted; false otherwise.
        /// </returns>
        public bool IQ(LayoutGroup[] layoutGroups)
        {
            // The groups are bucketed by owning layout so that one removal command is recorded per
            // layout.
            Dictionary<Layout, List<LayoutGroup>> modifications =
                new Dictionary<Layout, List<LayoutGroup>>();
            Collection<Guid> unnecessaryTimelines = new Collection<Guid>();

            for (int i = 0; i < layoutGroups.Length; i++)
            {
                // The list looked up here collects the groups to remove for that layout. Example:
                // G1 and G2 on L1 and G3 on L2 give two commands, [G1, G2] and [G3].
                if (!modifications.TryGetValue(layoutGroups[i].Layout, out List<LayoutGroup> remainingLayoutGroups))
                {
                    remainingLayoutGroups = new List<LayoutGroup>();
                    modifications.Add(layoutGroups[i].Layout, remainingLayoutGroups);
                }

                remainingLayoutGroups.Add(layoutGroups[i]);

                unnecessaryTimelines.Add(layoutGroups[i].ID);
            }

            // All group identifiers go to the timeline clone editor in one call before any removal
            // is recorded.
            bool softDeleting = timelineCloneEditor.IQ(unnecessaryTimelines);

            foreach (KeyValuePair<Layout, List<LayoutGroup>> kvp in modifications)
            {
                commandManager.RecordCommand(new RemoveLayoutGroupsCommand(layoutManager.LayoutModel, kvp.Value.ToArray(), addressEditor.SetFocus));
                // Any non-empty array makes the result true; with an empty array only the timeline
                // editor's answer is returned.
                softDeleting = true;
            }

            return softDeleting;
        }

        /// <summary>
        /// Removes the specified busses.
        /// </summary>
        /// <param name="busses">The busses to be removed.</param>
        private void RemoveBusses(ref List<IBus> busses)
        {
            // Each bus gets its own command, all recorded in the caller's transaction.
            foreach (IBus bus in busses)
            {
                RemoveBusComannd removeBusCommand = new RemoveBusComannd(bus, systemModel, addressEditor.SetFocus);
                commandManager.RecordCommand(removeBusCommand);
            }
        }

        /// <summary>
        /// Resets the cached command states when the show tree selection changes.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The event information.</param>
        private void ShowTreeSelection_CollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Both caches are cleared whatever the kind of change. canDeleteType is kept, but a
            // null canDelete forces IQ(MB) to rescan.
            canDelete = null;
            canCombineGroups = null;
        }

        /// <summary>
        /// Forwards an action on group show elements.
        /// </summary>
        /// <param name="type">The <see cref="BW"/> that describes the action.</param>
        /// <param name="items">The items that should be affected by the action.</param>
        public void IQ(BW type, IList<GroupShowElement> items)
        {
            actionHandler.QQ(type, items);
        }
    }
}
