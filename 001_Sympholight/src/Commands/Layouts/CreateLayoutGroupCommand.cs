using System;
using System.Collections.Generic;
using System.Linq;

using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Creates a layout group, either an empty one of a function class or one holding layout
	/// items (its function class is the first connected function class of the first item's
	/// device), with the given effect frame, and selects it; undo removes the group again.
	/// </summary>
	public sealed class CreateLayoutGroupCommand
		: AbstractCommand
	{
		private readonly LayoutModel layoutModel;
		private readonly Guid layoutId;
		private readonly IDeviceFunctionClass functionClass;
		private readonly int[] items;
		private readonly ISelectionManager selectionManager;
		private readonly Vector3D effectFramePosition;
		private readonly Vector3D effectFrameSize;
		private readonly Guid groupId = Guid.NewGuid();

		public CreateLayoutGroupCommand(Layout layout, IDeviceFunctionClass functionClass, ISelectionManager selectionManager,
		                                Vector3D effectFramePosition, Vector3D effectFrameSize, CommandManager.FocusDelegate focus)
			: this(layout, functionClass, new int[0], selectionManager, effectFramePosition, effectFrameSize, focus)
		{
		}

		public CreateLayoutGroupCommand(Layout layout, IList<int> items, ISelectionManager selectionManager,
		                                Vector3D effectFramePosition, Vector3D effectFrameSize, CommandManager.FocusDelegate focus)
			: this(layout, GetFunctionClass(layout, items), items.ToArray(), selectionManager, effectFramePosition, effectFrameSize, focus)
		{
		}

		internal CreateLayoutGroupCommand(Layout layout, IDeviceFunctionClass functionClass, int[] items, ISelectionManager selectionManager,
		                                  Vector3D effectFramePosition, Vector3D effectFrameSize, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			layoutModel = layout.Model;
			layoutId = layout.ID;
			this.functionClass = functionClass;
			this.items = items;
			this.selectionManager = selectionManager;
			this.effectFramePosition = effectFramePosition;
			this.effectFrameSize = effectFrameSize;
		}

		/// <summary>
		/// Items whose device does not have the group's function class are left out of the group.
		/// </summary>
		protected override void ExecuteCore()
		{
			var layout = layoutModel.GetLayout(layoutId);
			var members = items.Where(index => index >= 0 && index < layout.Elements.Count &&
			                                   layout.Elements[index] is LayoutItem item &&
			                                   item.Device.Type.ConnectedFunctionClasses.Contains(functionClass)).ToArray();
			var group = layoutModel.CreateGroup(layout, CreateGroupName(layout), groupId, functionClass, false,
			                                    effectFramePosition.X, effectFramePosition.Y, effectFramePosition.Z,
			                                    effectFrameSize.X, effectFrameSize.Y, effectFrameSize.Z,
			                                    0, 0, 0, members);
			selectionManager?.UpdateSelectionThreadSafe(new List<object> { group }, true);
		}

		protected override void UnExecuteCore()
		{
			var layout = layoutModel.GetLayout(layoutId);
			var group = layout?.GetGroupByGuid(groupId);
			if (group != null)
				layout.RemoveGroup(group);
		}

		protected override bool CoreCanExecute()
		{
			return functionClass != null && layoutModel.GetLayout(layoutId) != null;
		}

		public override string GetUndoDescription()
		{
			return "Delete group";
		}

		public override string GetRedoDescription()
		{
			return "Create group";
		}

		private static IDeviceFunctionClass GetFunctionClass(Layout layout, IList<int> items)
		{
			foreach (var index in items)
			{
				if (index >= 0 && index < layout.Elements.Count && layout.Elements[index] is LayoutItem item &&
				    item.Device.Type.ConnectedFunctionClasses.Count > 0)
					return item.Device.Type.ConnectedFunctionClasses[0];
			}
			return null;
		}

		/// <summary>
		/// The name is the function class name, with a counter from 2 on when a group of that name
		/// exists in the layout, e.g. "Dimmer", "Dimmer 2".
		/// </summary>
		private string CreateGroupName(Layout layout)
		{
			var name = functionClass.Name;
			var result = name;
			for (var i = 2; layout.GetGroupByName(result) != null; i++)
				result = name + " " + i;
			return result;
		}
	}
}
