/*
 * Keeps the workflow model's target instances in step with the layout groups of one device
 * function class. The constructor subscribes to the layout model's group-list changes and to its
 * layouts collection. An added group becomes a target instance keyed by its ID string, a removed
 * group takes its instance away, and a dictionary records which groups were offered for each
 * layout. Rename events on layouts and groups rewrite the affected instances' display names and
 * tree hierarchy. Dispose detaches the two model-level subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	/// <summary>Base factory for blocks whose targets are the layout groups of a given device function class.</summary>
	internal abstract class LayoutGroupDesignTimeBlockFactory : DesignTimeBlockFactory, IDisposable
	{
		#region Private fields

		private readonly IDesignTimeWorkflowModel workflowModel;
		private readonly DeviceFunctionClass functionClass;
		/// <summary>
		/// Per layout, the groups of functionClass currently offered as targets; a layout added
		/// through the layouts collection starts with an empty list.
		/// </summary>
		private readonly Dictionary<Layout, List<LayoutGroup>> layoutGroups;
		private readonly LayoutModel layoutModel;
		/// <summary>
		/// Kept so that Dispose unsubscribes from the same collection object the constructor
		/// subscribed to.
		/// </summary>
		private readonly INotifyCollectionChanged layouts;
		#endregion

		#region Constructor

		protected LayoutGroupDesignTimeBlockFactory(
			IBlockType blockType,
			DeviceFunctionClass functionClass,
			LayoutModel layoutModel,
			IDesignTimeWorkflowModel workflowModel,
			HierarchyElement palettePath)
			: base(blockType, palettePath)
		{
			if (functionClass is null)
			{
				throw new ArgumentNullException(nameof(functionClass));
			}

			if (layoutModel is null)
			{
				throw new ArgumentNullException(nameof(layoutModel));
			}

			if (workflowModel == null)
			{
				throw new ArgumentNullException(nameof(workflowModel));
			}

			this.workflowModel = workflowModel;
			this.layoutModel = layoutModel;
			this.functionClass = functionClass;
			layoutGroups = new Dictionary<Layout, List<LayoutGroup>>();
			layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
			layouts = layoutModel.Layouts;
			layouts.CollectionChanged += OnLayoutsCollectionChanged;
		}
		#endregion

		#region Interface members

		public void Dispose()
		{
			if (layoutModel is not null)
			{
				layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
			}

			if (layouts != null)
			{
				layouts.CollectionChanged -= OnLayoutsCollectionChanged;
			}
		}

		/// <summary>Blocks of this factory are anchored to layout groups and therefore may become more than one workflow block.</summary>
		public override bool CreatesInstanceBasedBlocks => true;
		#endregion

		/// <summary>Returns the layout that contains the group with the given identifier, or <c>null</c>.</summary>
		protected Layout FindLayoutOfGroup(Guid groupId)
		{
			// Scans every layout in the model, not only those tracked in layoutGroups, and returns
			// the first match.
			foreach (Layout layout in layoutModel.Layouts)
			{
				foreach (LayoutGroup group in layout.Groups)
				{
					if (group.ID == groupId)
					{
						return layout;
					}
				}
			}

			return null;
		}

		#region Event handlers

		private void OnLayoutsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					for (var i = 0; i < e.NewItems.Count; i++)
					{
						var layout = (Layout) e.NewItems[i];
						// An entry that AddLayoutGroups already created is kept as it is.
						if (!layoutGroups.ContainsKey(layout))
						{
							layoutGroups.Add(layout, new List<LayoutGroup>());
						}
					}
					return;

				case NotifyCollectionChangedAction.Remove:
					for (var i = 0; i < e.OldItems.Count; i++)
					{
						var layout = (Layout) e.OldItems[i];
						RemoveLayout(layout);
						// RemoveLayout may already have deleted the entry; Dictionary.Remove then
						// returns false, so removing it a second time has no effect.
						layoutGroups.Remove(layout);
					}
					return;

				case NotifyCollectionChangedAction.Reset:
					// A reset removes every target instance of this block type from the workflow
					// model in one call.
					workflowModel.ClearAllTargetInstances(ManufacturedType);
					return;

				default:
					throw new ArgumentOutOfRangeException(nameof(e.Action), @"Unsupported change of the layout collection.");
			}
		}

		private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddLayoutGroups(e.NewItems);
					return;

				case NotifyCollectionChangedAction.Remove:
					RemoveLayoutGroups(e.OldItems);
					return;

				default:
					// Only Add and Remove are handled; Reset, Move and Replace throw.
					throw new ArgumentOutOfRangeException(nameof(e.Action), @"Unsupported change of the layout group list.");
			}
		}

		private void OnLayoutNameChanged(object sender, ValueChangedEventArgs<string> e)
		{
			// Renames every instance that belongs to a group of the renamed layout; nothing
			// happens if the model holds no instances for this block type.
			if (sender is Layout layout && workflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out var instances))
			{
				for (var groupIndex = 0; groupIndex < layout.Groups.Count; groupIndex++)
				{
					for (var instanceIndex = 0; instanceIndex < instances.Count; instanceIndex++)
					{
						var instance = instances[instanceIndex];
						// Groups with an empty ID are skipped.
						if (layout.Groups[groupIndex].ID != Guid.Empty
							&& layout.Groups[groupIndex].ID.ToString() == instance.Id)
						{
							// The new display name combines the new layout name with the group name.
							var displayName = CreateBlockTargetDisplayName(layout.Name, layout.Groups[groupIndex].Name);
							// The HierarchyElement is rebuilt as a copy rather than edited in
							// place, and the instance's display name is then set to the same
							// combined text.
							instance.TreeHierarchy = new HierarchyElement(instance.TreeHierarchy) { DisplayName = displayName };
							instance.DisplayName = displayName;
						}
					}
				}
			}
		}

		private void OnLayoutGroupNameChanged(object sender, ValueChangedEventArgs<string> e)
		{
			if (sender is LayoutGroup group && workflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out var instances))
			{
				for (var i = 0; i < instances.Count; i++)
				{
					var instance = instances[i];
					// Only the first matching instance is updated, because the loop returns right
					// after it.
					if (group.ID.ToString() == instance.Id && instance.DisplayName != e.NewValue)
					{
						var displayName = CreateBlockTargetDisplayName(group.Layout.Name, e.NewValue);
						instance.TreeHierarchy = new HierarchyElement(instance.TreeHierarchy) { DisplayName = displayName };
						instance.DisplayName = displayName;
						return;
					}
				}
			}
		}
		#endregion

		#region Private member methods

		private void AddLayoutGroups(IList groups)
		{
			for (var i = 0; i < groups.Count; i++)
			{
				var group = (LayoutGroup) groups[i];
				// Function classes are compared by reference, so a distinct DeviceFunctionClass
				// object is treated as a different class even if it is equal.
				if (!ReferenceEquals(group.FunctionClass, functionClass))
				{
					continue;
				}

				// Creates the entry if the group's layout was never added through the layouts collection.
				if (!layoutGroups.TryGetValue(group.Layout, out var offeredGroups))
				{
					offeredGroups = new List<LayoutGroup>();
					layoutGroups.Add(group.Layout, offeredGroups);
				}

				offeredGroups.Add(group);

				var displayName = CreateBlockTargetDisplayName(group.Layout.Name, group.Name);
				var treeHierarchy = new HierarchyElement(VisualHierarchy) { DisplayName = displayName };
				// Attached at most once per layout, whatever the number of its groups.
				group.Layout.NameChanged -= OnLayoutNameChanged;
				// This works because removing a handler that was never attached does nothing, so
				// the pair always leaves exactly one subscription.
				group.Layout.NameChanged += OnLayoutNameChanged;

				// The instance Id is the group's GUID in its default string form, which is what
				// the rename and remove handlers compare against.
				var targetInstance = new TargetInstance(
					group.ID.ToString(),
					displayName,
					null,
					ManufacturedType,
					treeHierarchy,
					default(Guid));

				group.NameChanged += OnLayoutGroupNameChanged;
				workflowModel.AddTargetInstance(ManufacturedType, targetInstance);
			}
		}

		private void RemoveLayoutGroups(IList groups)
		{
			for (var i = 0; i < groups.Count; i++)
			{
				var group = (LayoutGroup) groups[i];
				if (!ReferenceEquals(group.FunctionClass, functionClass))
				{
					continue;
				}

				// Expects an entry for the group's layout; the indexer throws KeyNotFoundException
				// if there is none.
				layoutGroups[group.Layout].Remove(group);
				var removed = workflowModel.RemoveTargetInstance(ManufacturedType, group.ID.ToString());
				// Handlers are detached only when the model actually held an instance for this
				// group.
				if (removed != null)
				{
					// The layout's rename handler is removed once its last offered group is gone.
					if (layoutGroups[group.Layout].Count == 0)
					{
						group.Layout.NameChanged -= OnLayoutNameChanged;
					}

					group.NameChanged -= OnLayoutGroupNameChanged;
				}
			}
		}

		private void RemoveLayout(Layout layout)
		{
			if (!layoutGroups.TryGetValue(layout, out var groups))
			{
				return;
			}

			// Walks backwards so that RemoveAt does not shift items still to be visited: with
			// groups A, B, C, removing C at index 2 leaves A and B at indexes 0 and 1.
			for (var i = groups.Count - 1; i >= 0; i--)
			{
				var group = groups[i];
				if (ReferenceEquals(group.FunctionClass, functionClass))
				{
					groups.RemoveAt(i);
					workflowModel.RemoveTargetInstance(ManufacturedType, group.ID.ToString());
					group.NameChanged -= OnLayoutGroupNameChanged;
				}
			}

			if (groups.Count == 0)
			{
				layoutGroups.Remove(layout);
			}
		}
		#endregion
	}
}
