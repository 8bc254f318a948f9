/*
 * Keeps a WPF show tree of four root nodes (element effects, layouts, busses and DALI integration)
 * in step with the system model, layout editor, device manager and selection manager. Model events
 * trigger a rebuild of one branch or of all branches, and calls arriving on other threads are
 * marshalled onto this object's dispatcher. While suspendUpdates is set, the handlers that check
 * it count the refresh instead of running it, and one full refresh is posted when suspension ends.
 * Each branch is rebuilt between BeginUpdate and FinishUpdate, which holds EndUpdate back while
 * the list box is being edited. Selected model objects are mapped to tree elements through
 * dictionaries that are also handed to the two tree builders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ActiproSoftware.UI.Xaml.Controls.DataGrid;
using Torverex.Base.Collections;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.OldRenderEngine;
using Sympholight.Editor;
using Sympholight.Wave3D.LayoutLayers;
using SympholightCore;
using SympholightCore.DaliSL;
using BusEventArgs = Torverex.Devices.Contracts.Internal.Configuration.BusEventArgs;

namespace Sympholight.ShowDeviceTree
{
    public class ShowTreeData : DependencyObject
    {
        private readonly IDevicesManager devicesManager;
        private readonly ISystemModel systemModel;
        private readonly ILayoutLayerManager layoutLayerManager;
        private readonly SelectionManager selectionManager;
        private readonly ExternalDaliManager daliManager;
        private readonly ShowElement layoutsElement;
        private readonly ShowElement bussesElement;
        private readonly ShowElement daliElement;
        /// <summary>
        /// Keyed by device ID. It is passed to the fixtures builder, and this class only reads it,
        /// for name changes and selection mapping.
        /// </summary>
        private readonly Dictionary<Guid, FixtureShowElement> fixtureElements;
        /// <summary>
        /// Keyed by layout ID. Each entry holds the per-layout image, label and group dictionaries
        /// that UpdateSelectedElements searches.
        /// </summary>
        private readonly Dictionary<Guid, A.LayoutTreeEntry> layoutViews;
        private readonly TreeListBox showTree;
        /// <summary>
        /// Elements whose EndUpdate is postponed because the list box was in edit mode. They are
        /// flushed when edit mode ends, or when a later FinishUpdate finds edit mode has lasted
        /// over ten seconds.
        /// </summary>
        private readonly HashSet<ShowElement> pendingUpdates;
        private readonly FixturesShowTreeKlass showElements;
        private readonly A.LayoutsTreeBuilder layoutElements;

        /// <summary>
        /// Re-entrancy guard, so a selection change raised while the selection is being mapped is
        /// ignored.
        /// </summary>
        private bool isUpdatingSelection;
        /// <summary>
        /// Set when the list box enters edit mode and compared against the ten-second limit in
        /// FinishUpdate.
        /// </summary>
        private DateTime editModeStart;
        private bool suspendUpdates;
        /// <summary>
        /// Only ever tested for being above zero, so it works as a flag meaning that at least one
        /// refresh was dropped during suspension.
        /// </summary>
        private int skippedUpdates;

        /// <summary>
        /// Data format of the layout groups dragged in the show tree.
        /// </summary>
        internal const string drag = "Sympholight.ShowTree.LayoutGroups";

        /// <summary>
        /// Receives the tree elements that match the current show-tree selection. While it is null,
        /// selection changes are not mapped at all.
        /// </summary>
        public Action<List<ShowElement>> SelectedElementsChanged;
        public Action<ShowElement> EnterEditMode;

        private readonly ReadOnlyObservableCollection<ShowElement> elements;

        internal ShowTreeData(ISystemModel systemModel, LayoutEditor layoutEditor, IDevicesManager manager,
                            SelectionManager selectionManager, ExternalDaliManager daliManager,
                            ILayoutLayerManager layoutLayerManager, LayoutManager layoutManager, TreeListBox listShowTree, bool isDeveloper)
        {
            fixtureElements = new Dictionary<Guid, FixtureShowElement>();
            layoutViews = new Dictionary<Guid, A.LayoutTreeEntry>();
            pendingUpdates = new HashSet<ShowElement>();

            this.systemModel = systemModel;
            devicesManager = manager;
            this.selectionManager = selectionManager;
            this.daliManager = daliManager;
            this.layoutLayerManager = layoutLayerManager;
            this.layoutManager = layoutManager;

            showTree = listShowTree;
            showTree.ListBox.EditModeChanged += HandleListBoxOnEditModeChanged;

            var elementEffects = new GenericShowElement(Strings.ElementEffects);
            layoutsElement = new LayoutsShowElement(Strings.Layouts) {IsExpanded = true};
            bussesElement = new GenericShowElement(Strings.Busses);
            daliElement = new GenericShowElement(Strings.DaliIntegration);
            // The four root nodes are fixed at construction, in this order, and the collection is
            // exposed read-only.
            elements = new ReadOnlyObservableCollection<ShowElement>(new ObservableRangeCollection<ShowElement>(new ShowElement[] {elementEffects, layoutsElement, bussesElement, daliElement}));

            // The DALI model initialisation is bracketed by suspending tree updates, so the burst
            // of model events it causes collapses into one UpdateAll at the end.
            this.daliManager.BeginDaliModelInitialize += ExternalDaliManagerBeginDaliModelInitialize;
            this.daliManager.EndDaliModelInitialize += ExternalDaliManagerEndDaliModelInitialize;
            ((INotifyCollectionChanged)layoutEditor.Layouts).CollectionChanged += LayoutsCollectionChanged;
            devicesManager.EndpointDevicesChanged += OnEndpointDevicesChanged;
            this.systemModel.BusCreated += SystemModelBusChanged;
            this.systemModel.BusDeleted += SystemModelBusChanged;
            this.systemModel.UpdateEnded += SystemModelLoaded;
            this.systemModel.Cleared += SystemModelLoaded;
            this.systemModel.AttributeChanged += SystemModelAttributeChanged;
            this.selectionManager.ShowTreeSelection.CollectionChanged += SelectionManagerCollectionChanged;
            showElements = new FixturesShowTreeKlass(this, devicesManager, elementEffects, fixtureElements);
            layoutElements = new A.LayoutsTreeBuilder(layoutsElement, layoutViews, layoutEditor.Layouts, this.layoutLayerManager, isDeveloper, showTree.CommandManager);
            // Runs last, once both builders exist, to fill every branch for the first time.
            UpdateAll();
        }

        private void ExternalDaliManagerEndDaliModelInitialize(object sender, EventArgs e)
        {
            DisableUpdateTreeChangesHack();
        }

        private void ExternalDaliManagerBeginDaliModelInitialize(object sender, EventArgs e)
        {
            EnableUpdateTreeChangesHack();
        }

        public ReadOnlyObservableCollection<ShowElement> Elements
        {
            get { return elements; }
        }

        private readonly LayoutManager layoutManager;
        public LayoutManager LayoutManager { get { return layoutManager; } }

        internal A.LayoutsTreeBuilder LayoutElementTree
        {
            get { return layoutElements; }
        }

        public void UpdateAll()
        {
            // While suspended, the refresh is only counted. DisableUpdateTreeChangesHack later
            // posts one UpdateAll in its place.
            if (suspendUpdates)
                skippedUpdates += 1;
            else
            {
                showElements.UpdateFixturesTree();
                UpdateLayouts();
                UpdateBusses();
                UpdateDaliLines();
            }
        }

        public void UpdateLayouts()
        {
            if (suspendUpdates)
                skippedUpdates += 1;
            else
            {
                layoutsElement.BeginUpdate();
                layoutElements.QQ();
                FinishUpdate(layoutsElement);
            }
        }

        private void UpdateBusses()
        {
            // SortedDictionary orders the groups by type name, which fixes their order under the
            // busses node.
            var sortedDictionary = new SortedDictionary<string, List<IBus>>();
            foreach (var bus in systemModel.Busses)
            {
                List<IBus> busses;
                if (!sortedDictionary.TryGetValue((bus.Type).Name, out busses))
                {
                    busses = new List<IBus>();
                    // Only the DMX type name is stored as a key, so only DMX busses are grouped.
                    // For any other type the new list is filled but never added to the dictionary.
                    if ((bus.Type).Name == DmxBus.Type.Name)
                        sortedDictionary.Add((bus.Type).Name, busses);
                }
                busses.Add(bus);
            }
            // The reconcile loop below keeps existing nodes where it can. For each wanted position
            // it moves a matching node forward, or inserts a new one, and finally trims the tail.
            // For example, children [B, A] with wanted order [A, B]: A is found at 1 and moved to
            // 0; B is then already at 1.
            var strArray = sortedDictionary.Keys.ToArray();
            bussesElement.BeginUpdate();
            for (var index1 = 0; index1 < strArray.Length; ++index1)
            {
                var typeName = strArray[index1];
                var busses = sortedDictionary[typeName];
                // The group node is found by looking for the type name inside its display name,
                // since the display name also carries the bus count.
                var index2 = bussesElement.IndexOfChild(a => a.Name.Contains(typeName));
                var name = typeName == DmxBus.Type.Name ? "SympCore DMX System" : typeName;
                if (index2 > index1)
                    bussesElement.MoveChild(index2, index1);
                else if (index2 == -1)
                    bussesElement.InsertChildren(index1, new DmxBusRootShowElement(name + Strings.BusCountPrefix + busses.Count +
                                                                     Strings.Busses_2,
                        layoutLayerManager.DmxRootLayer, true));
                // By this point the node at index1 is the right group, either found, moved or
                // inserted. Its name is rewritten so the count follows the current number of
                // busses.
                var childAt = bussesElement.Children[index1];
                childAt.Name = name + Strings.BusCountPrefix + busses.Count + Strings.Busses_2;
                childAt.BeginUpdate();
                for (var index3 = 0; index3 < busses.Count; ++index3)
                {
                    var bus = busses[index3];
                    // Children of a group node are matched by bus object identity, not by name.
                    index2 = childAt.IndexOfChild(a => ((DmxBusShowElement)a).DmxBus == bus);
                    if (index2 > index3)
                        childAt.MoveChild(index2, index3);
                    else if (index2 == -1)
                    {
                        var showSubElements = childAt;
                        var num = index3;
                        var elements = new ShowElement[1];
                        var index4 = 0;
                        var dmxBusShowElement = new DmxBusShowElement(bus,
                            this.layoutLayerManager.DmxRootLayer.GetElement(bus.ID));
                        elements[index4] = dmxBusShowElement;
                        showSubElements.InsertChildren(num, elements);
                    }
                }
                // Positions 0 to busses.Count - 1 now hold the wanted busses in order, so anything
                // after them belongs to a removed bus. Removing from the end keeps the lower
                // indices valid.
                for (var index3 = childAt.Children.Count - 1; index3 >= busses.Count; --index3)
                {
                    var child = childAt.Children[index3];
                    childAt.RemoveChild(child, true);
                }
                FinishUpdate(childAt);
            }
            // Drops group nodes for bus types that no longer have any busses.
            for (var index = bussesElement.Children.Count - 1; index >= strArray.Length; --index)
            {
                var child = bussesElement.Children[index];
                bussesElement.RemoveChild(child, true);
            }
            FinishUpdate(bussesElement);
        }

        /// <summary>
        /// Uses the same keep, move, insert and trim reconciliation as UpdateBusses, but flat: one
        /// child per DALI line bus, in system-model order.
        /// </summary>
        private void UpdateDaliLines()
        {
            var busses = new List<IBus>();
            foreach (var bus in systemModel.Busses)
            {
                if ((bus.Type).Name == DaliLineBus.Type.Name)
                    busses.Add(bus);
            }
            daliElement.BeginUpdate();
            for (var index1 = 0; index1 < busses.Count; ++index1)
            {
                var internalBus = busses[index1];
                // DALI line nodes are matched by bus name, so two lines with the same name match
                // the same node.
                var index2 = daliElement.IndexOfChild(a => ((DaliLineBusShowElement)a).Name == internalBus.Name);
                if (index2 > index1)
                    daliElement.MoveChild(index2, index1);
                else if (index2 == -1)
                    daliElement.InsertChildren(index1, new DaliLineBusShowElement(internalBus));
            }
            for (var index = daliElement.Children.Count - 1; index >= busses.Count; --index)
            {
                var child = daliElement.Children[index];
                daliElement.RemoveChild(child, true);
            }
            FinishUpdate(daliElement);
        }

        /// <summary>
        /// Ends an element's batched update unless the list box is in edit mode, in which case the
        /// element is queued. For example, if editing started four seconds ago the element is only
        /// queued. At twelve seconds this element and every queued one are ended at once.
        /// </summary>
        internal void FinishUpdate(ShowElement element)
        {
            if (!showTree.ListBox.IsInEditMode)
                element.EndUpdate();
            else if (DateTime.Now - editModeStart > new TimeSpan(0, 0, 10))
            {
                element.EndUpdate();
                foreach (var showElement in pendingUpdates)
                    showElement.EndUpdate();
                pendingUpdates.Clear();
            }
            else
                pendingUpdates.Add(element);
        }

        private void SystemModelAttributeChanged(object sender, AttributeEventArgs e)
        {
            // Only a rename of a SystemDevice is handled. Other attributes and other owners are
            // ignored.
            var owner = e.Attribute.Owner as SystemDevice;
            if (owner == null || e.Attribute.Descriptor != e.Attribute.Owner.NameAttributeDescriptor)
                return;
            FixtureShowElement fixtureShowElement;
            if (!fixtureElements.TryGetValue(owner.ID, out fixtureShowElement))
                return;
            // The fixture element is renamed in place, then its parent is re-sorted so its
            // position follows the new name.
            fixtureShowElement.NameInternal = owner.Name;
            fixtureShowElement.Parent.RefreshSort(true);
        }

        private void HandleListBoxOnEditModeChanged(object sender, EventArgs eventArgs)
        {
            // Leaving edit mode releases every postponed EndUpdate. Entering it starts the
            // ten-second clock used by FinishUpdate.
            if (!showTree.ListBox.IsInEditMode)
            {
                foreach (var showElement in pendingUpdates)
                    showElement.EndUpdate();
                pendingUpdates.Clear();
            }
            else
                editModeStart = DateTime.Now;
        }

        private void SelectionManagerCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            UpdateSelectedElements();
        }

        private void UpdateSelectedElements()
        {
            if (isUpdatingSelection || SelectedElementsChanged == null)
                return;
            isUpdatingSelection = true;
            // Becomes true once a layout group is matched. Groups then take precedence: earlier
            // matches are cleared, and later images, labels and devices are skipped. For example,
            // a selection of [device, group, label] yields just [group].
            var flag = false;
            var elements = new List<ShowElement>();
            foreach (var selected in selectionManager.ShowTreeSelection)
            {
                if (selected is LayoutImage layoutImage && !flag)
                {
                    A.LayoutTreeEntry layoutView;
                    if (layoutViews.TryGetValue(layoutImage.Layout.ID, out layoutView))
                    {
                        ImageShowElement imageShowElement;
                        if (layoutView.LayoutImageDictionary.TryGetValue(layoutImage.Id, out imageShowElement))
                            elements.Add(imageShowElement);
                    }
                }

                if (selected is LayoutLabel layoutLabel && !flag)
                {
                    A.LayoutTreeEntry layoutView;
                    if (layoutViews.TryGetValue(layoutLabel.Layout.ID, out layoutView))
                    {
                        LabelShowElement labelShowElement;
                        if (layoutView.LayoutLabelDictionary.TryGetValue(layoutLabel.Id, out labelShowElement))
                            elements.Add(labelShowElement);
                    }
                }

                if (selected is LayoutGroup layoutGroup)
                {
                    A.LayoutTreeEntry layoutView;
                    if (layoutViews.TryGetValue(layoutGroup.Layout.ID, out layoutView))
                    {
                        GroupShowElement groupShowElement;
                        if (layoutView.LayoutGroupDictionary.TryGetValue(layoutGroup.ID, out groupShowElement))
                        {
                            if (!flag)
                                elements.Clear();
                            flag = true;
                            elements.Add(groupShowElement);
                            (groupShowElement.Parent.Parent.Parent).IsExpanded = true;
                            (groupShowElement.Parent.Parent).IsExpanded = true;
                            groupShowElement.Parent.IsExpanded = true;
                        }
                    }
                }

                if (selected is SystemDevice systemDevice && !flag)
                {
                    FixtureShowElement fixtureShowElement;
                    fixtureElements.TryGetValue(systemDevice.ID, out fixtureShowElement);
                    if (fixtureShowElement != null)
                        elements.Add(fixtureShowElement);
                }
            }
            // The guard is cleared only after the callback returns, so selection changes the
            // callback makes are not re-mapped.
            SelectedElementsChanged(elements);
            isUpdatingSelection = false;
        }

        private void LayoutsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateLayouts();
        }

        /// <summary>
        /// Endpoint changes may come from any thread. Off the UI thread, the rebuild is queued
        /// asynchronously on the dispatcher instead of running inline.
        /// </summary>
        private void OnEndpointDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            if (suspendUpdates)
            {
                skippedUpdates += 1;
            }
            else if (Dispatcher.Thread == Thread.CurrentThread)
            {
                UpdateDevices(e);
            }
            else
            {
                // BeginInvoke needs a concrete delegate type, hence DevicesChangedHandler. The
                // event args are passed along, but UpdateDevices ignores them.
                this.Dispatcher.BeginInvoke(new DevicesChangedHandler(UpdateDevices), e);
            }
        }

        /// <summary>
        /// Rebuilds the whole fixtures tree rather than applying the individual list change.
        /// </summary>
        private void UpdateDevices(ListChangedEventArgs<IManagedDevice> e)
        {
            showElements.UpdateFixturesTree();
        }

        /// <summary>
        /// Only DMX and DALI line busses have tree branches, so other bus types are ignored. Each
        /// handled type refreshes only its own branch, on the dispatcher thread.
        /// </summary>
        private void SystemModelBusChanged(object sender, BusEventArgs e)
        {
            if (suspendUpdates)
                skippedUpdates += 1;
            else if (e.Bus.Type == DmxBus.Type)
            {
                if (Dispatcher.Thread == Thread.CurrentThread)
                    UpdateBusses();
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(UpdateBusses));
                }
            }
            else
            {
                if (e.Bus.Type != DaliLineBus.Type)
                    return;
                if (Dispatcher.Thread == Thread.CurrentThread)
                    UpdateDaliLines();
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(UpdateDaliLines));
                }
            }
        }

        /// <summary>
        /// Shared by UpdateEnded and Cleared. Either one means the model may have changed as a
        /// whole, so every branch is refreshed.
        /// </summary>
        private void SystemModelLoaded(object sender, EventArgs e)
        {
            if (Dispatcher.Thread == Thread.CurrentThread)
            {
                UpdateAll();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateAll));
            }
        }

        /// <summary>
        /// Resets the count first, so only refreshes skipped during this suspension decide whether
        /// a catch-up runs.
        /// </summary>
        public void EnableUpdateTreeChangesHack()
        {
            skippedUpdates = 0;
            suspendUpdates = true;
        }

        public void DisableUpdateTreeChangesHack()
        {
            suspendUpdates = false;
            if (skippedUpdates <= 0)
                return;

            // The catch-up is always posted, never run inline, even when called on the UI thread.
            this.Dispatcher.BeginInvoke(new Action(UpdateAll));
        }

        public void Cleanup()
        {
            // Suspension is set before unsubscribing. An UpdateAll already queued on the
            // dispatcher then only increments the counter.
            suspendUpdates = true;
            showTree.ListBox.EditModeChanged -= HandleListBoxOnEditModeChanged;
            daliManager.BeginDaliModelInitialize -= ExternalDaliManagerBeginDaliModelInitialize;
            daliManager.EndDaliModelInitialize -= ExternalDaliManagerEndDaliModelInitialize;
            devicesManager.EndpointDevicesChanged -= OnEndpointDevicesChanged;
            systemModel.BusCreated -= SystemModelBusChanged;
            systemModel.BusDeleted -= SystemModelBusChanged;
            systemModel.UpdateEnded -= SystemModelLoaded;
            systemModel.Cleared -= SystemModelLoaded;
            systemModel.AttributeChanged -= SystemModelAttributeChanged;
            selectionManager.ShowTreeSelection.CollectionChanged -= SelectionManagerCollectionChanged;
        }

        /// <summary>
        /// The delegate type used to marshal OnEndpointDevicesChanged onto the dispatcher.
        /// </summary>
        private delegate void DevicesChangedHandler(ListChangedEventArgs<IManagedDevice> e);
    }
}
