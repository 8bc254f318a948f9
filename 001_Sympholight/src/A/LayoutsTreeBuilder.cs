/*
 * Mirrors a collection of layouts into a tree of show elements under one parent node, keeping a
 * LayoutTreeEntry per layout id. QQ reconciles the whole collection: it creates nodes and event
 * hooks for new layouts, refreshes their image, label and group sub-nodes, and removes nodes for
 * layouts that are gone. After that, layout events drive incremental updates: element-list changes
 * refresh images or labels, group-list changes refresh groups, and deletion detaches the layout.
 * The entries map is the caller's instance and is changed in place, and the layer manager supplies
 * the layer object each new node wraps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.ShowDeviceTree;
using Sympholight.Wave3D.LayoutLayers;

namespace A
{
	internal sealed class LayoutsTreeBuilder : IDisposable
	{
		private ShowElement parentElement;
		/// <summary>
		/// Passed in by the caller and changed in place, so the caller sees the same
		/// layout-id-to-entry map this builder maintains.
		/// </summary>
		private Dictionary<Guid, LayoutTreeEntry> layoutEntries;
		private System.Collections.ObjectModel.ReadOnlyObservableCollection<Layout> layouts;
		private ILayoutLayerManager layerManager;
		private readonly bool isDeveloper;
		private bool disposed;
		private readonly ICommandManager commandManager;
		private ShowDeviceTreeData parentTreeModel;
		public LayoutsTreeBuilder(ShowElement parent, Dictionary<Guid, LayoutTreeEntry> entries, System.Collections.ObjectModel.ReadOnlyObservableCollection<Layout> layoutCollection, ILayoutLayerManager layoutLayerManager, bool developer, ICommandManager commands)
		{
			parentElement = parent;
			layoutEntries = entries;
			layouts = layoutCollection;
			layerManager = layoutLayerManager;
			isDeveloper = developer;
			commandManager = commands;
		}

		/// <summary>
		/// When set, newly added groups reported by a group-list change are put into edit mode
		/// through it.
		/// </summary>
		public ShowDeviceTreeData ParentTreeModel
		{
			get
			{
				return parentTreeModel;
			}
			set
			{
				parentTreeModel = value;
			}
		}

		public void QQ()
		{
			// Starts with every known layout id; ids found in the current collection are struck
			// off, so whatever remains belongs to layouts that have disappeared.
			var staleIds = new List<Guid>(layoutEntries.Keys);
			for (int i = OF.IQ(51842); i < layouts.Count; i += OF.IQ(51846))
			{
				LayoutTreeEntry entry;
				if (layoutEntries.TryGetValue(layouts[i].ID, out entry))
				{
					staleIds.Remove(layouts[i].ID);
				}
				else
				{
					// A layout seen for the first time gets a node built from its layer, is
					// registered under its ID and attached to the parent, and subscribes to three
					// change events so later edits reach this builder without another full pass.
					entry = new LayoutTreeEntry(new LayoutShowElement(layouts[i], layerManager.GetLayerLayout(layouts[i]), isDeveloper), new Dictionary<Guid, ImageShowElement>(), new Dictionary<Guid, LabelShowElement>(), new Dictionary<Guid, GroupShowElement>());
					layoutEntries.Add(layouts[i].ID, entry);
					parentElement.AddChild(entry.LayoutShowElement);
					layouts[i].LayoutElementsListChanged += OnLayoutElementsListChanged;
					layouts[i].LayoutGroupsListChanged += OnLayoutGroupsListChanged;
					layouts[i].LayoutDeleted += OnLayoutDeleted;
				}
				// Existing and new layouts alike have their sub-nodes reconciled; passing null for
				// new items means no group enters edit mode during a full pass.
				UpdateImages(entry, layouts[i]);
				UpdateLabels(entry, layouts[i]);
				UpdateGroups(entry, layouts[i], null);
			}
			for (int j = OF.IQ(51850); j < staleIds.Count; j += OF.IQ(51858))
			{
				// Handlers are detached before the entry is removed, so the removed layout no
				// longer calls into this builder.
				layoutEntries[staleIds[j]].LayoutShowElement.Layout.LayoutDeleted -= OnLayoutDeleted;
				layoutEntries[staleIds[j]].LayoutShowElement.Layout.LayoutElementsListChanged -= OnLayoutElementsListChanged;
				layoutEntries[staleIds[j]].LayoutShowElement.Layout.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
				parentElement.RemoveChild(layoutEntries[staleIds[j]].LayoutShowElement, OF.IQ(51854) != 0);
				layoutEntries.Remove(staleIds[j]);
			}
			// Sorting runs once, after all additions and removals.
			parentElement.RefreshSort(OF.IQ(51862) != 0);
		}

		private void OnLayoutDeleted(object sender, EventArgs args)
		{
			// Same teardown as the stale-id path in QQ, but triggered by the layout itself; the
			// type check and lookup make a delete from an unknown sender a no-op.
			if (sender is Layout layout && layoutEntries.TryGetValue(layout.ID, out var entry))
			{
				entry.LayoutShowElement.Layout.LayoutDeleted -= OnLayoutDeleted;
				entry.LayoutShowElement.Layout.LayoutElementsListChanged -= OnLayoutElementsListChanged;
				entry.LayoutShowElement.Layout.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
				parentElement.RemoveChild(entry.LayoutShowElement, OF.IQ(51866) != 0);
				layoutEntries.Remove(layout.ID);
			}
		}

		private void OnLayoutGroupsListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			if (sender is Layout layout && layoutEntries.TryGetValue(layout.ID, out var entry))
			{
				// NewItems is passed so UpdateGroups can tell which freshly created group nodes
				// came from this change.
				UpdateGroups(entry, layout, args.NewItems);
			}
		}

		private void OnLayoutElementsListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			if (sender is Layout layout && layoutEntries.TryGetValue(layout.ID, out var entry))
			{
				// Takes an item from NewItems when its count exceeds the threshold, otherwise from
				// OldItems; a null NewItems makes the lifted comparison false, so OldItems is
				// used. Only the item's type matters, and a type other than image or label changes
				// nothing.
				var changedItem = (args.NewItems?.Count > OF.IQ(51874) ? args.NewItems[OF.IQ(51882)] : args.OldItems[OF.IQ(51878)]);
				if (changedItem is LayoutImage)
				{
					UpdateImages(entry, layout);
				}
				else if (changedItem is LayoutLabel)
				{
					UpdateLabels(entry, layout);
				}
			}
		}

		private void UpdateImages(LayoutTreeEntry entry, Layout layout)
		{
			ShowElement imagesElement;
			// The images container is found among the layout node's children by name and created
			// only when missing, so repeated calls reuse one container instead of adding
			// duplicates.
			int index = entry.LayoutShowElement.IndexOfChild(child => child.Name == MF.IQ(103085));
			if (index > OF.IQ(51886))
			{
				imagesElement = entry.LayoutShowElement.Children[index];
			}
			else
			{
				entry.LayoutShowElement.AddChildren(imagesElement = new GenericLayerShowElement(MF.IQ(103085), layerManager.GetLayerImages(entry.LayoutShowElement.Layout), OF.IQ(51898) != 0, isDeveloper));
			}
			// Same mark-and-sweep as QQ: known ids still present are struck off, unknown ones get
			// new nodes, and leftovers are removed.
			var staleIds = new List<Guid>(entry.LayoutImageDictionary.Keys);
			var images = new List<LayoutImage>(layout.Elements.OfType<LayoutImage>());
			for (int i = OF.IQ(51902); i < images.Count; i += OF.IQ(51910))
			{
				if (entry.LayoutImageDictionary.ContainsKey(images[i].Id))
				{
					staleIds.Remove(images[i].Id);
				}
				else
				{
					var imageElement = new ImageShowElement(images[i], layerManager.GetLayer(images[i].Id), isDeveloper);
					entry.LayoutImageDictionary.Add(images[i].Id, imageElement);
					imagesElement.AddChild(imageElement);
					// The container is expanded whenever a node is added, so new images show in
					// the tree.
					imagesElement.IsExpanded = OF.IQ(51906) != 0;
				}
			}
			for (int j = OF.IQ(51914); j < staleIds.Count; j += OF.IQ(51922))
			{
				// The map yields the exact node instance to detach; the id is then dropped so the
				// map and the container's children stay in step.
				imagesElement.RemoveChild(entry.LayoutImageDictionary[staleIds[j]], OF.IQ(51918) != 0);
				entry.LayoutImageDictionary.Remove(staleIds[j]);
			}
			imagesElement.RefreshSort(OF.IQ(51926) != 0);
		}

		private void UpdateLabels(LayoutTreeEntry entry, Layout layout)
		{
			ShowElement labelsElement;
			// Labels follow the images logic; only the container name, layer source and element
			// type differ.
			int index = entry.LayoutShowElement.IndexOfChild(child => child.Name == MF.IQ(103098));
			if (index > OF.IQ(51930))
			{
				labelsElement = entry.LayoutShowElement.Children[index];
			}
			else
			{
				entry.LayoutShowElement.AddChildren(labelsElement = new GenericLayerShowElement(MF.IQ(103098), layerManager.GetLayerLabels(entry.LayoutShowElement.Layout), OF.IQ(51942) != 0, isDeveloper));
			}
			var staleIds = new List<Guid>(entry.LayoutLabelDictionary.Keys);
			var labels = new List<LayoutLabel>(layout.Elements.OfType<LayoutLabel>());
			for (int i = OF.IQ(51946); i < labels.Count; i += OF.IQ(51954))
			{
				if (entry.LayoutLabelDictionary.ContainsKey(labels[i].Id))
				{
					staleIds.Remove(labels[i].Id);
				}
				else
				{
					var labelElement = new LabelShowElement(labels[i], layerManager.GetLayer(labels[i].Id), isDeveloper);
					entry.LayoutLabelDictionary.Add(labels[i].Id, labelElement);
					labelsElement.AddChild(labelElement);
					labelsElement.IsExpanded = OF.IQ(51950) != 0;
				}
			}
			for (int j = OF.IQ(51958); j < staleIds.Count; j += OF.IQ(51966))
			{
				labelsElement.RemoveChild(entry.LayoutLabelDictionary[staleIds[j]], OF.IQ(51962) != 0);
				entry.LayoutLabelDictionary.Remove(staleIds[j]);
			}
			labelsElement.RefreshSort(OF.IQ(51970) != 0);
		}

		private void UpdateGroups(LayoutTreeEntry entry, Layout layout, IList newItems)
		{
			ShowElement groupsElement;
			int index = entry.LayoutShowElement.IndexOfChild(child => child.Name == MF.IQ(103111));
			if (index > OF.IQ(51974))
			{
				groupsElement = entry.LayoutShowElement.Children[index];
			}
			else
			{
				// The groups container is a GroupsShowElement, which also receives the Layout
				// itself.
				entry.LayoutShowElement.AddChildren(groupsElement = new GroupsShowElement(MF.IQ(103111), layerManager.GetLayerGroups(entry.LayoutShowElement.Layout), entry.LayoutShowElement.Layout, OF.IQ(51986) != 0, isDeveloper));
			}
			// BeginUpdate and EndUpdate bracket the additions, removals and sort, and must stay
			// paired.
			groupsElement.BeginUpdate();
			var staleIds = new List<Guid>(entry.LayoutGroupDictionary.Keys);
			// Groups come from layout.Groups rather than Elements and are keyed by ID, not Id.
			var groups = new List<LayoutGroup>(layout.Groups);
			for (int i = OF.IQ(51990); i < groups.Count; i += OF.IQ(51994))
			{
				LayoutGroup group = groups[i];
				if (entry.LayoutGroupDictionary.ContainsKey(group.ID))
				{
					staleIds.Remove(group.ID);
				}
				else
				{
					var groupElement = new GroupShowElement(group, layerManager.GetLayerGroup(group), isDeveloper, group.FunctionClass, group.IsWildcardGroup, commandManager);
					// A group enters edit mode only if it is new to the map, is listed in this
					// change's NewItems and is not a wildcard group; full passes from QQ pass
					// null, so they never trigger it.
					if (newItems != null && newItems.Contains(group) && !group.IsWildcardGroup)
					{
						ParentTreeModel?.EnterEditMode(groupElement);
					}
					entry.LayoutGroupDictionary.Add(group.ID, groupElement);
					groupsElement.AddChild(groupElement);
				}
			}
			for (int j = OF.IQ(51998); j < staleIds.Count; j += OF.IQ(52006))
			{
				groupsElement.RemoveChild(entry.LayoutGroupDictionary[staleIds[j]], OF.IQ(52002) != 0);
				entry.LayoutGroupDictionary.Remove(staleIds[j]);
			}
			groupsElement.RefreshSort(OF.IQ(52010) != 0);
			groupsElement.EndUpdate();
		}

		public void Dispose()
		{
			Dispose(OF.IQ(52014) != 0);
		}

		/// <summary>
		/// Owns and disposes the layer manager. The layout event hooks are removed here as well.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			// Once this runs, parentElement, layouts, layerManager and layoutEntries are null, so
			// QQ and the layout handlers must not be called again.
			if (!disposed)
			{
				if (disposing)
				{
					parentElement = null;
					layouts = null;
					layerManager.Dispose();
					layerManager = null;
					// Each entry's handlers are detached before the entry is disposed; because
					// layoutEntries is the caller's map, the caller sees it emptied.
					foreach (LayoutTreeEntry entry in layoutEntries.Values)
					{
						entry.LayoutShowElement.Layout.LayoutDeleted -= OnLayoutDeleted;
						entry.LayoutShowElement.Layout.LayoutElementsListChanged -= OnLayoutElementsListChanged;
						entry.LayoutShowElement.Layout.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
						entry.Dispose();
					}
					layoutEntries.Clear();
					layoutEntries = null;
				}
				disposed = OF.IQ(52018) != 0;
			}
		}
	}
}
