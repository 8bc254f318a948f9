using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using System;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Represents an undoable command that moves a selection of items
	/// within a <see cref="Layout"/> by a offset.
	/// </summary>
	public sealed class MoveLayoutElementsCommand : AbstractCommand
	{
		/// <summary>
		/// Counter used to merge commands for dragging operations that are performed sequentially.
		/// </summary>
		private static int mergehandle;

		/// <summary>
		/// Merge handle from the moment this command instance was created.
		/// </summary>
		private readonly int localhandle;

		private readonly Guid layoutID;
		private readonly LayoutModel model;
		
		/// <summary>
		/// Indices of the items that are to be moved for this command.
		/// </summary>
		private readonly int[] itemIndices;
		
		/// <summary>
		/// X offset for moving items.
		/// </summary>
		private double offsetX;

		/// <summary>
		/// Y offset for moving items.
		/// </summary>
		private double offsetY;

		/// <summary>
		/// Z offset for moving items.
		/// </summary>
		private double offsetZ;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MoveLayoutElementsCommand"/> class.
		/// </summary>
		/// <param name="layout">The <see cref="Layout"/> object instance that contains the items to move.</param>
		/// <param name="items">Indices (zero based) of the items to move within the
		/// <see cref="Layout.Elements"/> list.</param>
		/// <param name="offsetX">X offset for moving items.</param>
		/// <param name="offsetY">Y offset for moving items.</param>
		/// <param name="offsetZ">Z offset for moving items.</param>
		/// <param name="focus">The focus delegate of the parent, layout editor.</param>
		public MoveLayoutElementsCommand(Layout layout, int[] items, double offsetX, double offsetY, double offsetZ, Sympholight.Commands.CommandManager.FocusDelegate focus)
			: base(focus)
		{
			// Commands created between two IncrementMergeHandle calls share a handle and merge
			// into one undo step.
			localhandle = mergehandle;
			layoutID = layout.ID;
			model = layout.Model;
			itemIndices = items;
			
			this.offsetX = offsetX;
			this.offsetY = offsetY;
			this.offsetZ = offsetZ;
		}

		/// <summary>
		/// Called to ensure this and following commands with the same class
		/// to have different merge handles.
		/// </summary>
		public static void IncrementMergeHandle()
		{
			mergehandle++;
		}

		/// <summary>
		/// The current merge handle.
		/// </summary>
		public static int CurrentMergeHandle
		{
			get
			{
				return mergehandle;
			}
		}

		protected override void ExecuteCore()
		{
			model.GetLayout(layoutID).Move(itemIndices, offsetX, offsetY, offsetZ);
		}

		protected override void UnExecuteCore()
		{
			// Undo applies the negated offset; it returns items to their start only if nothing
			// else moved them in between.
			model.GetLayout(layoutID).Move(itemIndices, -offsetX, -offsetY, -offsetZ);
		}

		protected override bool CoreCanUnExecute()
		{
			return true;
		}

		/// <summary>
		/// Attempts to merge this instance with a specified <see cref="ICommand"/> instance.
		/// </summary>
		/// <param name="followingCommand">The following command, which might be merged with this command.</param>
		/// <returns>true if <paramref name="followingCommand">command</paramref> was merged with this instance; otherwise, false.</returns>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var moveCommand = followingCommand as MoveLayoutElementsCommand;
			if (moveCommand != null)
			{
				if (moveCommand.localhandle.Equals(localhandle))
				{
					// Offsets add up: drag steps of (2,0,0) and (3,1,0) merge into one move of
					// (5,1,0), undone by (-5,-1,0).
					offsetX += moveCommand.offsetX;
					offsetY += moveCommand.offsetY;
					offsetZ += moveCommand.offsetZ;
					return true;
				}
			}
			return false;
		}
	}
}
