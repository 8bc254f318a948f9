/*
 * Removes a set of layout groups from their layout and rebuilds them on undo. ExecuteCore
 * snapshots each group's settings, its item indices and the position of its layout in the model,
 * then removes the groups and nulls the held array. UnExecuteCore rebuilds the groups from those
 * snapshots through the model, then nulls the snapshot arrays. These null entries act as the state
 * flag, so CoreCanExecute and CoreCanUnExecute make execute and undo alternate. Function classes
 * are saved by name and resolved back through a fixed static map.
 */
using System;
using System.Collections.Generic;

using SympholightCore.ShowManagement.Persistence.LayoutModel;

using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;

using Sympholight.Common.Utils;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Command for removing one ore more
	/// <see cref="LayoutGroup"/>s
	/// from a <see cref="Layout"/>.
	/// </summary>
	public sealed class RemoveLayoutGroupsCommand
		: AbstractCommand
	{
		/// <summary>
		/// Turns the class name stored in a snapshot back into the class on undo; a name missing
		/// from this map stops the undo before anything is rebuilt.
		/// </summary>
		private static readonly Dictionary<string, DeviceFunctionClass> DeviceFunctionClassMap = new Dictionary<string, DeviceFunctionClass>();

		/// <summary>
		/// There are seven fixed entries, and Dictionary.Add throws on a repeated key, so two
		/// classes sharing a Name would make type initialization fail.
		/// </summary>
		static RemoveLayoutGroupsCommand()
		{
			DeviceFunctionClassMap.Add(Torverex.OldRenderEngine.Rendering.Faders.RgbFaderFuncSpec.Class.Name, Torverex.OldRenderEngine.Rendering.Faders.RgbFaderFuncSpec.Class);
			DeviceFunctionClassMap.Add(Torverex.OldRenderEngine.Rendering.Faders.RgbwFaderFuncSpec.Class.Name, Torverex.OldRenderEngine.Rendering.Faders.RgbwFaderFuncSpec.Class);
			DeviceFunctionClassMap.Add(Torverex.OldRenderEngine.Rendering.Faders.IntensityFaderFuncSpec.Class.Name, Torverex.OldRenderEngine.Rendering.Faders.IntensityFaderFuncSpec.Class);
			DeviceFunctionClassMap.Add(Torverex.OldRenderEngine.Rendering.Faders.ByteFaderFuncSpec.Class.Name, Torverex.OldRenderEngine.Rendering.Faders.ByteFaderFuncSpec.Class);
			DeviceFunctionClassMap.Add(Torverex.Devices.Interfaces.Dali.Faders.DaliBallastFuncSpec.Class.Name, Torverex.Devices.Interfaces.Dali.Faders.DaliBallastFuncSpec.Class);
			DeviceFunctionClassMap.Add(Torverex.Devices.Interfaces.Dali.Faders.DaliOsmInputFuncSpec.Class.Name, Torverex.Devices.Interfaces.Dali.Faders.DaliOsmInputFuncSpec.Class);
			DeviceFunctionClassMap.Add(Torverex.Devices.Interfaces.SymplTrace.Topology.SymplTraceDeviceTypes.SymplTraceDeviceClass.Name, Torverex.Devices.Interfaces.SymplTrace.Topology.SymplTraceDeviceTypes.SymplTraceDeviceClass);
		}



		public RemoveLayoutGroupsCommand(LayoutModel layoutModel, LayoutGroup[] layoutGroups, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.layoutModel = layoutModel;

			// Copies the caller's array into a new one, so Array.Clear in ExecuteCore empties only
			// this command's array and not the caller's.
			var layoutGroupList = new List<LayoutGroup>();
			for (int i = 0; i < layoutGroups.Length; ++i)
			{
				layoutGroupList.Add(layoutGroups[i]);
			}
			this.layoutGroups = layoutGroupList.ToArray();

			this.savedLayoutIndices = new int[this.layoutGroups.Length];
			this.undoGroups = new PersistentLayoutGroup[this.layoutGroups.Length];
			this.undoLayoutIndices = new int[this.layoutGroups.Length][];
		}



		/// <summary>
		/// Returns null instead of throwing for an index outside the model's layouts; with three
		/// layouts, index 3 or -1 gives null, and UnExecuteCore treats that as a reason to stop.
		/// </summary>
		public Layout GetLayout(int index)
		{
			if (index < 0 || index >= this.layoutModel.Layouts.Count)
			{
				return null;
			}
			else
			{
				return this.layoutModel.Layouts[index];
			}
		}



		protected override void ExecuteCore()
		{
			// With no groups there is nothing to snapshot or remove; for empty arrays both
			// CoreCanExecute and CoreCanUnExecute return true.
			if (this.layoutGroups.Length == 0)
			{
				return;
			}

			using (var w = new MouseWaitCursor())
			{
				var layout = this.layoutGroups[0].Layout;
				for (int i = 0; i < this.layoutGroups.Length; ++i)
				{
					LayoutGroup _group = this.layoutGroups[i];

					// Check that the layout is correct all along.
					if (_group.Layout != layout)
					{
						break;
					}

					// The layout is saved by its position in the model's list, not by reference,
					// so undo uses whatever layout sits at that index at undo time.
					this.savedLayoutIndices[i] = layout.Model.Layouts.IndexOf(layout);

					// Copy all the items.
					this.undoLayoutIndices[i] = new int[_group.Items.Count];
					// The items go into a new int array, so later changes to the group's item list
					// leave the snapshot as it was.
					_group.Items.CopyTo(this.undoLayoutIndices[i], 0);

					// Effect frame auto size, position, size and rotation are copied into the
					// snapshot, so on undo they come back with the group's own values.
					this.undoGroups[i] = new PersistentLayoutGroup()
					{
						Name = _group.Name,
						ID = _group.ID,
						FunctionClass = _group.FunctionClass.Name,
						IsWildcardGroup = _group.IsWildcardGroup,
						IsVisible = _group.IsVisible,
						IsLocked = _group.IsLocked,
						IsEffectFrameAutoSize = _group.IsEffectFrameAutoSize,
						EffectFramePosX = _group.EffectFramePosX,
						EffectFramePosY = _group.EffectFramePosY,
						EffectFramePosZ = _group.EffectFramePosZ,
						EffectFrameSizeX = _group.EffectFrameSizeX,
						EffectFrameSizeY = _group.EffectFrameSizeY,
						EffectFrameSizeZ = _group.EffectFrameSizeZ,
						EffectFrameRotX = _group.EffectFrameRotX,
						EffectFrameRotY = _group.EffectFrameRotY,
						EffectFrameRotZ = _group.EffectFrameRotZ,
					};
				}

				// Clearing the array after removal makes CoreCanExecute return false until an undo
				// puts rebuilt groups back.
				Array.ForEach(this.layoutGroups, group => layout.RemoveGroup(group));
				Array.Clear(this.layoutGroups, 0, this.layoutGroups.Length);
			}
		}

		/// <summary>
		/// Any class name missing from the map, or any layout index no longer valid, ends the undo
		/// before any group is rebuilt, with the undo data kept.
		/// </summary>
		protected override void UnExecuteCore()
		{
			using (var w = new MouseWaitCursor())
			{
				for (int i = 0; i < this.undoGroups.Length; ++i)
				{
					if (GetClassByName(this.undoGroups[i].FunctionClass) == null || GetLayout(this.savedLayoutIndices[i]) == null)
					{
						return;
					}
				}

				var layoutGroups = new List<LayoutGroup>();

				for (int i = 0; i < this.undoGroups.Length; ++i)
				{
					var _functionClass = GetClassByName(this.undoGroups[i].FunctionClass);
					if (_functionClass == null)
					{
						return;
					}
					var _layout = GetLayout(this.savedLayoutIndices[i]);
					if (_layout == null)
					{
						return;
					}

					// CreateGroup receives the saved ID and item indices, so the rebuilt group
					// keeps its identity and members; a later redo removes this new object.
					var _layoutGroup = _layout.Model.CreateGroup
					(
						_layout,
						this.undoGroups[i].Name,
						this.undoGroups[i].ID,
						_functionClass,
						this.undoGroups[i].IsWildcardGroup,
						this.undoGroups[i].EffectFramePosX,
						this.undoGroups[i].EffectFramePosY,
						this.undoGroups[i].EffectFramePosZ,
						this.undoGroups[i].EffectFrameSizeX,
						this.undoGroups[i].EffectFrameSizeY,
						this.undoGroups[i].EffectFrameSizeZ,
						this.undoGroups[i].EffectFrameRotX,
						this.undoGroups[i].EffectFrameRotY,
						this.undoGroups[i].EffectFrameRotZ,
						this.undoLayoutIndices[i]
					);
					// These three flags are not CreateGroup arguments, so they are set on the new
					// group afterwards.
					_layoutGroup.IsEffectFrameAutoSize = this.undoGroups[i].IsEffectFrameAutoSize;
					_layoutGroup.IsVisible = this.undoGroups[i].IsVisible;
					_layoutGroup.IsLocked = this.undoGroups[i].IsLocked;

					layoutGroups.Add(_layoutGroup);
				}

				// Assing the rebuilt groups.
				this.layoutGroups = layoutGroups.ToArray();

				// Clear the undo data.
				Array.Clear(this.savedLayoutIndices, 0, this.savedLayoutIndices.Length);
				// Nulling the snapshot entries makes CoreCanUnExecute return false until the next
				// execute fills them again.
				Array.Clear(this.undoGroups, 0, this.undoGroups.Length);
				Array.Clear(this.undoLayoutIndices, 0, this.undoLayoutIndices.Length);
			}
		}



		/// <summary>
		/// True only while every held group is non-null: before the first execute and after a
		/// completed undo.
		/// </summary>
		protected override bool CoreCanExecute()
		{
			for (int i = 0; i < this.layoutGroups.Length; ++i)
			{
				if (this.layoutGroups[i] == null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True only when every snapshot slot was filled by an execute.
		/// </summary>
		protected override bool CoreCanUnExecute()
		{
			for (int i = 0; i < this.undoGroups.Length; ++i)
			{
				if (this.undoGroups[i] == null)
				{
					return false;
				}
			}
			return true;
		}



		private static DeviceFunctionClass GetClassByName(string name)
		{
			DeviceFunctionClass _result;
			DeviceFunctionClassMap.TryGetValue(name, out _result);
			return _result;
		}



		private readonly LayoutModel layoutModel;
		/// <summary>
		/// Pairs by position with undoGroups and undoLayoutIndices, one entry per removed group.
		/// </summary>
		private readonly int[] savedLayoutIndices;

		private readonly PersistentLayoutGroup[] undoGroups;
		private readonly int[][] undoLayoutIndices;

		private LayoutGroup[] layoutGroups;
	}
}
