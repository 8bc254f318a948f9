/*
 * Turns selections made in the show device tree into selection commands recorded on the command
 * manager, or into direct updates of the selection manager. Multi-element selections go through
 * the collection overload, which gives groups first claim and then either records one grouping
 * command for fixture, image and label ids or hands live devices, buses and layouts to the
 * selection manager. Single-element selections try the group, fixture, image and label handlers in
 * turn, and fall back to building an item array for buses, the DMX root, layouts or anything else.
 * Most recording is skipped while CommandIsExecuting is set, so selections raised while a command
 * runs are not recorded again. The only state kept between calls is the lazily created DMX
 * settings view model; every collaborator is read from the tree list box on each access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Grids;
using log4net;
using log4net.Core;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using Sympholight.Commands.Transaction;
using Sympholight.Wave3D.LayoutLayers;
using Sympholight.Editor;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel;
using Layout = Torverex.Devices.Arrangement.Layout;
using Screen = A.RibbonTabSwitcher;
using ShowModelEditor = Sympholight.ShowDeviceTree.ShowTreeDataModel;
using GroupingCommand = Sympholight.Commands.SelectionManagerAddToSelectionCommand;

namespace Sympholight.ShowDeviceTree
{
    internal sealed class ShowTreeSelectionHandler
    {
        /// <summary>
        /// Only the tree list box is stored; the command, selection, layer, layout and model
        /// managers are read through its properties every time they are used.
        /// </summary>
        public ShowTreeSelectionHandler(Sympholight.ShowDeviceTree.TreeListBox treeListBox)
        {
            _treeListBox = treeListBox;
        }

        private readonly Sympholight.ShowDeviceTree.TreeListBox _treeListBox;

        /// <summary>
        /// Null until the DMX bus root is first selected; after that the same instance is handed to
        /// the selection manager on every later root selection.
        /// </summary>
        private Sympholight.ShowDeviceTree.DmxSettingsVM _dmxSettings;

        /// <summary>
        /// The nameof pieces join to "Sympholight.ShowDeviceTree.TreeListBox", so this handler logs
        /// under the tree list box's logger name rather than its own.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(nameof(Sympholight) + "." + nameof(Sympholight.ShowDeviceTree) + "." + nameof(Sympholight.ShowDeviceTree.TreeListBox));
        private Sympholight.Commands.ICommandManager CommandManager => _treeListBox.CommandManager;

        private Sympholight.SelectionManager SelectionManager => _treeListBox.SelectionManager;

        private LayoutLayerManager LayoutLayerManager => _treeListBox.LayoutLayerManager;

        private Editor.LayoutEditor LayoutEditor => _treeListBox.LayoutEditor;

        private ShowModelEditor ShowModelEditor => _treeListBox.ShowModelEditor;

        /// <summary>
        /// The HashSet drops duplicate ids, and any fixture, image or label whose id is missing
        /// from the current layout's DeviceToIndex is left out before anything is recorded.
        /// </summary>
        public void SelectionChanged(Collection<Sympholight.ShowDeviceTree.ShowElement> elements)
        {
            var currentLayout = ShowModelEditor.CurrentLayout;

            var deviceIds = new HashSet<Guid>();

            // Add selected fixture ids
            deviceIds.UnionWith(elements.OfType<FixtureShowElement>().Where(element => currentLayout.DeviceToIndex.ContainsKey(element.Device.ID))
                .Select(element => element.Device.ID));

            // Add selected image ids
            deviceIds.UnionWith(elements.OfType<ImageShowElement>().Where(element => currentLayout.DeviceToIndex.ContainsKey(element.Image.Id))
                .Select(element => element.Image.Id));
            
            // Add selected label ids
            deviceIds.UnionWith(elements.OfType<LabelShowElement>().Where(element => currentLayout.DeviceToIndex.ContainsKey(element.Label.Id))
                .Select(element => element.Label.Id));

            // Perform group selection
            var groups = elements.OfType<GroupShowElement>();
            
            // A true result means groups produced device ids and the group path has already
            // recorded the selection, so the fixture, image and label ids collected above are
            // discarded. While a command is executing SelectGroups collects nothing and returns
            // false, so control falls through.
            if (SelectGroups(groups, currentLayout)) return;

            // Perform live device selection
            if (deviceIds.Count > 0)
            {
                // Record a selection change only if more than one device ends up selected.

                if (!CommandManager.CommandIsExecuting &&
                    (SelectionManager.Control3DSelection.Count + deviceIds.Count > 1))
                {
                    // Only the ids that come back from the layer manager's filter reach the
                    // command. Example: one device already selected in 3D plus one new id gives 1
                    // + 1 = 2, so a command is recorded; with nothing selected, one new id gives 1
                    // and nothing is recorded here.
                    var filteredIds = LayoutLayerManager.FilterSelection(deviceIds.ToArray());
                    try
                    {
                        CommandManager.RecordCommand(new GroupingCommand(filteredIds, currentLayout, SelectionManager, Screen.FocusSetup, false));
                    }
                    catch (Exception exception)
                    {
                        // A failed recording is logged and swallowed, so the tree keeps working
                        // and the previous selection stays in place.
                        Log.Error("Exception using recording selection command.", exception);
                    }
                }
            }
            else
            {
                // Perform layout and bus selection
                var items = new List<object>();
                // Reached only when no fixture, image or label of the current layout was selected;
                // elements without a live device are skipped rather than passed on as null.
                items.AddRange(elements.OfType<SympholightShowElementBase>()
                    .Where(element => element.LiveDevice != null)
                    .Select(element => element.LiveDevice));

                // Buses and layouts are appended after the live devices in this order; if nothing
                // matches, an empty list still goes to UpdateSelection.
                items.AddRange(elements.OfType<DaliLineBusShowElement>().Select(element => element.DaliLineBus));
                items.AddRange(elements.OfType<DmxBusShowElement>().Select(element => element.DmxBus));
                items.AddRange(elements.OfType<LayoutShowElement>().Select(element => element.Layout));

                // Tell the selection manager about the new selection

                SelectionManager.UpdateSelection(items);
            }
        }


        /// <summary>
        ///     Handles selecton of tree show elements
        /// </summary>
        /// <param name="element"></param>
        public void SelectionChanged(ShowElement element)
        {
            // Each branch below assigns an array, so an element of an unhandled type still ends
            // with an empty selection rather than no update.
            object[] items = null;
            // Select show elements
            if (SelectGroup(element as GroupShowElement)) return;
            
            // The as casts yield null for other element types and every handler returns false on
            // null, so only the handler matching the element's type acts. A group whose devices
            // filter to nothing returns false above and reaches the group branch further down.
            if (SelectFixture(element as FixtureShowElement)) return;

            if (SelectImage(element as ImageShowElement)) return;

            if (SelectLabel(element as LabelShowElement)) return;

            try
            {
                var daliLineBusElement = element as DaliLineBusShowElement;
                if (daliLineBusElement != null)
                {
                    items = new object[] {daliLineBusElement.DaliLineBus};
                }
                else
                {
                    var dmxBusElement = element as DmxBusShowElement;
                    if (dmxBusElement != null)
                    {
                        // The bus selection is the current layout's elements on the bus's layer
                        // followed by the bus itself, and a grouping command with an empty id
                        // array is recorded beside it unless a command is executing.
                        items = SelectDmxBus(dmxBusElement);

                        if (!CommandManager.CommandIsExecuting)
                        {
                            CommandManager.RecordCommand(new GroupingCommand(new Guid[] {}, ShowModelEditor.CurrentLayout, SelectionManager,
                                Screen.FocusSetup, false));
                        }
                    }
                    else if (element is DmxBusRootShowElement)
                    {
                        // Built once from the command manager and the show settings container
                        // current at first use.
                        if (_dmxSettings == null)
                        {
                            _dmxSettings = new DmxSettingsVM(CommandManager,
                                ShowModelEditor.WaveCanvasConfiguration.Models.CoreLifetimeManager.ShowSettingsContainer);
                        }

                        items = new object[] {_dmxSettings};
                    }
                    else
                    {
                        var layoutElement = element as LayoutShowElement;
                        if (layoutElement != null)
                        {
                            // A layout switch is recorded only when the selected layout's ID
                            // differs from the current one; reselecting the current layout just
                            // updates the selection.
                            if (layoutElement.Layout.ID != ShowModelEditor.CurrentLayout.ID)
                            {
                                CommandManager.RecordCommand(new LayoutSelectionCommand(LayoutEditor, SelectionManager, layoutElement.Layout, null));
                            }

                            items = new object[] {layoutElement.Layout};
                        }
                        else
                        {
                            var groupElement = element as GroupShowElement;
                            if (groupElement != null)
                            {
                                items = new object[] {groupElement.Group};
                            }
                            else
                            {
                                // Any element type not handled above yields an empty array, which
                                // clears the selection through UpdateSelection.
                                items = new object[] {};
                            }
                        }
                    }
                }

                if (items != null)
                {
                    // If there were multiple selections, perform a useless selection 
                    // command to clear the select stack.
                    if (SelectionManager.Control3DSelection.Count > 1)
                    {
                        // Runs for every branch that reaches here, so a previous multi-device 3D
                        // selection is followed by an empty grouping command before the new items
                        // are applied.
                        CommandManager.RecordCommand(new GroupingCommand(new Guid[] {}, ShowModelEditor.CurrentLayout, SelectionManager,
                            Screen.FocusSetup, false));
                    }

                    SelectionManager.UpdateSelection(items);
                }
            }
            catch (Exception exception)
            {
                // If recording throws, UpdateSelection is not reached and the selection manager
                // keeps its previous state.
                Log.Error("Exception in SelectionChanged.", exception);
            }
        }

        /// <summary>
        /// If the bus's layer is not an ILayoutLayer, or is null, the guid array is empty and the
        /// result is just the bus. Example: a layer with three guids, two of them in the current
        /// layout, gives three items: those two layout elements, then the bus.
        /// </summary>
        private object[] SelectDmxBus(DmxBusShowElement busElement)
        {
            var layout = ShowModelEditor.CurrentLayout;

            var devicesInLayer = (busElement.LayoutLayer as ILayoutLayer)?.GetGuids() ?? new Guid[0];

            var result = new List<object>();

            for (var index = 0; index < devicesInLayer.Length; index += 1)
            {
                if (layout.DeviceToIndex.TryGetValue(devicesInLayer[index], out var elementIndex))
                {
                    result.Add(layout.Elements[elementIndex]);
                }
            }

            result.Add(busElement.DmxBus);
            return result.ToArray();
        }


        /// <summary>
        ///     Selects the devices belonging to the given groups in the Editor 3D window.
        /// </summary>
        /// <param name="groupElements">A collection of group show elements from the show tree.</param>
        /// <param name="layout">Current layout.</param>
        private bool SelectGroups(IEnumerable<GroupShowElement> groupElements, Layout layout)
        {
            // Groups belonging to another layout, and null entries, are ignored entirely; only
            // matching groups count towards the layout-only selection below.
            var matchingGroups = groupElements.Where(e => e != null && e.Group.Layout == layout).ToList();
            var deviceIds = new List<Guid>();

            if (!CommandManager.CommandIsExecuting)
            {
                // Get the layout groups
                var layoutGroups = new LayoutGroup[matchingGroups.Count];
                for (var index = 0; index < matchingGroups.Count; index++)
                {
                    var groupElement = matchingGroups[index];
                    layoutGroups[index] = groupElement.Group;

                    // and retrieve the ids of the controlled devices
                    var groupDeviceIds = LayoutLayerManager.FilterSelection(groupElement.Group.Items.ToArray(), groupElement.Group.Layout);
                    deviceIds.AddRange(groupDeviceIds);
                }

                try
                {
                    // If we've got lights to be grouped select the layout, which we may even
                    // have already., and then add the grouping operation...
                    if (deviceIds.Any())
                    {
                        // The layout selection and the grouping command are recorded inside one
                        // transaction, layout first, so the grouping applies to the layout it
                        // names.
                        using (CommandManager.CreateTransaction(Strings.GroupingOperationName,
                            Strings.GroupingOperationName))
                        {
                            CommandManager.RecordCommand(new LayoutSelectionCommand(LayoutEditor, SelectionManager, layout, null));
                            CommandManager.RecordCommand(new GroupingCommand(deviceIds.ToArray(), layout, SelectionManager, Screen.FocusSetup, false));
                        }
                    }
                    else if (matchingGroups.Count > 0)
                    {
                        // ...otherwise just selecting the layout is enough
                        CommandManager.RecordCommand(new LayoutSelectionCommand(LayoutEditor, SelectionManager, layout, null));
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Exception using recording selection command.", exception);
                }
            }

            // True only when at least one filtered device id was collected, which never happens
            // while a command is executing.
            return deviceIds.Count > 0;
        }


        /// <summary>
        ///     Selects the devices belonging to the given group in the Editor 3D window.
        /// </summary>
        /// <param name="groupElement">A group show element from the show tree.</param>
        private bool SelectGroup(GroupShowElement groupElement)
        {
            if (groupElement == null)
            {
                return false;
            }

            // The group's own layout is passed, so the layout filter in SelectGroups keeps this
            // group and the layout switch inside SelectGroups can move to that layout.
            return SelectGroups(new[] {groupElement}, groupElement.Group.Layout);
        }


        /// <summary>
        ///     Selects the device belonging to the given label in the Editor 3D window.
        /// </summary>
        /// <param name="labelElement">A label show element from the show tree.</param>
        private bool SelectLabel(LabelShowElement labelElement)
        {
            if (labelElement == null)
            {
                return false;
            }
            // The label's own layout is used, not the current one; the method returns true for any
            // non-null label even when recording is skipped or fails, so no later branch handles
            // it.
            if (!CommandManager.CommandIsExecuting)
            {
                try
                {
                    var filteredIds = LayoutLayerManager.FilterSelection(labelElement.Label.Id);
                    CommandManager.RecordCommand(new GroupingCommand(filteredIds, labelElement.Label.Layout, SelectionManager, Screen.FocusSetup, false));
                }
                catch (Exception e)
                {
                    Log.Error("Exception using recording selection command.", e);
                }
            }

            return true;
        }


        /// <summary>
        ///     Selects the device belonging to the given image in the Editor 3D window.
        /// </summary>
        /// <param name="imageElement">A image show element from the show tree.</param>
        private bool SelectImage(ImageShowElement imageElement)
        {
            if (imageElement == null)
            {
                return false;
            }

            // Mirrors the label path: the image's own layout is used and true is returned for any
            // non-null image, recorded or not.
            if (!CommandManager.CommandIsExecuting)
            {
                try
                {
                    var filteredIds = LayoutLayerManager.FilterSelection(imageElement.Image.Id);
                    CommandManager.RecordCommand(new GroupingCommand(filteredIds, imageElement.Image.Layout, SelectionManager, Screen.FocusSetup, false));
                }
                catch (Exception e)
                {
                    Log.Error("Exception using recording selection command.", e);
                }
            }

            return true;
        }


        /// <summary>
        ///     Selects the device belonging to the given fixture in the Editor 3D window.
        /// </summary>
        /// <param name="fixtureElement">A fixture show element from the show tree.</param>
        private bool SelectFixture(FixtureShowElement fixtureElement)
        {
            if (fixtureElement == null)
            {
                return false;
            }

            // Returning true while a command executes stops SelectionChanged without recording or
            // updating anything.
            if (CommandManager.CommandIsExecuting)
            {
                return true;
            }

            try
            {
                Layout targetLayout = null;
                ITransaction transaction = null;
                // When the device is absent from the current layout, the layouts are searched in
                // list order and the first one containing it wins; its layout switch goes into a
                // new transaction. If no layout contains it, nothing is recorded yet true is still
                // returned.
                if (!ShowModelEditor.CurrentLayout.DeviceToIndex.ContainsKey(fixtureElement.Device.ID))
                {
                    for (int index = 0; index < ShowModelEditor.Layouts.Count; index++)
                    {
                        var layout = ShowModelEditor.Layouts[index];
                        if (layout.DeviceToIndex.ContainsKey(fixtureElement.Device.ID))
                        {
                            targetLayout = layout;
                            transaction = CommandManager.CreateTransaction(Strings.SelectionChange, Strings.SelectionChange);
                            transaction.Add(new LayoutSelectionCommand(LayoutEditor, SelectionManager, layout, null));
                            break;
                        }
                    }
                }
                else
                {
                    targetLayout = ShowModelEditor.CurrentLayout;
                }

                if (targetLayout != null)
                {
                    // As on the label and image paths, nothing is recorded while a command is
                    // executing.
                    var command = new GroupingCommand(LayoutLayerManager.FilterSelection(fixtureElement.Device.ID), targetLayout, SelectionManager, Screen.FocusSetup, false);

                    CommandManager.RecordCommand(command);
                    // The transaction is null when the device was already in the current layout,
                    // so a commit happens only when a layout switch was added.
                    transaction?.Commit();
                }
            }
            catch (Exception e)
            {
                Log.Error("Exception using recording selection command.", e);
                // Returning false lets SelectionChanged continue; a fixture element matches none
                // of the later branches, so it ends with an empty selection.
                return false;
            }

            return true;
        }
    }
}
