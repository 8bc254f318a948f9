using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using System;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Represents an undoable command that moves a selection of items
	/// within a <see cref="Layout"/> to positions in absolute coordinates.
	/// </summary>
	public sealed class MoveLayoutElementsAbsCommand : AbstractCommand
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
		/// X positions of the items before command execution.
		/// </summary>
		private double[] previous_positionsX;

		/// <summary>
		/// Y positions of the items before command execution.
		/// </summary>
		private double[] previous_positionsY;

		/// <summary>
		/// Z positions of the items before command execution.
		/// </summary>
		private double[] previous_positionsZ;

		/// <summary>
		/// X positions after command execution.
		/// </summary>
		private double[] newPositionsX;

		/// <summary>
		/// Y positions after command execution.
		/// </summary>
		private double[] newPositionsY;

		/// <summary>
		/// Z positions after command execution.
		/// </summary>
		private double[] newPositionsZ;

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveLayoutElementsAbsCommand"/> class.
		/// </summary>
		/// <param name="layout">The <see cref="Layout"/> object instance that contains the items to move.</param>
		/// <param name="items">Indices (zero based) of the items to move within the
		/// <see cref="Layout.Elements"/> list.</param>
		/// <param name="posX">X position in absolute coordinates to move the items to.</param>
		/// <param name="posY">Y position in absolute coordinates to move the items to.</param>
		/// <param name="posZ">Z position in absolute coordinates to move the items to.</param>
		/// <param name="focus">The focus delegate of the parent, layout editor.</param>
		public MoveLayoutElementsAbsCommand(Layout layout, int[] items, double posX, double posY, double posZ, Sympholight.Commands.CommandManager.FocusDelegate focus)
			: base(focus)
		{
			layoutID = layout.ID;
			model = layout.Model;

			itemIndices = items;

			// Commands created while the static handle is unchanged can merge into one undo step;
			// IncrementMergeHandle starts a new group.
			localhandle = mergehandle;

			// Every item gets the same target, so all selected items end up stacked at one point.
			newPositionsX = new double[items.Length];
			newPositionsY = new double[items.Length];
			newPositionsZ = new double[items.Length];
			for (int i = 0; i < itemIndices.Length; i++)
			{
				newPositionsX[i] = posX;
				newPositionsY[i] = posY;
                newPositionsZ[i] = posZ;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveLayoutElementsAbsCommand"/> class.
		/// </summary>
		/// <param name="layout">The <see cref="Layout"/> object instance that contains the items to move.</param>
		/// <param name="items">Indices (zero based) of the items to move within the
		/// <see cref="Layout.Elements"/> list.</param>
		/// <param name="posX">X positions in absolute coordinates to move the items to.</param>
		/// <param name="posY">Y positions in absolute coordinates to move the items to.</param>
		/// <param name="posZ">Z positions in absolute coordinates to move the items to.</param>
		/// <param name="focus">The focus delegate of the parent, layout editor.</param>
		public MoveLayoutElementsAbsCommand(Layout layout, int[] items, double[] posX, double[] posY, double[] posZ, Sympholight.Commands.CommandManager.FocusDelegate focus)
			: base(focus)
		{
			// This overload does not set localhandle, so it stays 0 and can merge only while the
			// static handle is still 0.
			layoutID = layout.ID;
			model = layout.Model;

			// The caller's arrays are stored directly, without copying.
			itemIndices = items;

			newPositionsX = posX;
			newPositionsY = posY;
			newPositionsZ = posZ;
		}

		/// <summary>
		/// Called to ensure this and following commands with the same class
		/// to have different merge handles.
		/// </summary>
		public static void IncrementMergeHandle()
		{
			mergehandle++;
		}

		protected override void ExecuteCore()
		{
			var layout = model.GetLayout(layoutID);

			// Previous positions are captured on every execute, so undo returns the items to where
			// they were just before this run.
			previous_positionsX = new double[itemIndices.Length];
			previous_positionsY = new double[itemIndices.Length];
			previous_positionsZ = new double[itemIndices.Length];
			for (int i = 0; i < itemIndices.Length; i++)
			{
				previous_positionsX[i] = layout.Elements[itemIndices[i]].PosX;
				previous_positionsY[i] = layout.Elements[itemIndices[i]].PosY;
				previous_positionsZ[i] = layout.Elements[itemIndices[i]].PosZ;
			}

			layout.MoveAbs(itemIndices, newPositionsX, newPositionsY, newPositionsZ);
		}

		protected override void UnExecuteCore()
		{
			model.GetLayout(layoutID).MoveAbs(itemIndices, previous_positionsX, previous_positionsY, previous_positionsZ);
		}

		protected override bool CoreCanUnExecute()
		{
			// Undo is allowed only after an execute has recorded the previous positions.
			return (previous_positionsX != null) && (previous_positionsY != null) && (previous_positionsZ != null);
		}

		/// <summary>
		/// Attempts to merge this instance with a specified <see cref="ICommand"/> instance.
		/// </summary>
		/// <param name="followingCommand">The following command, which might be merged with this command.</param>
		/// <returns>true if <paramref name="followingCommand">command</paramref> was merged with this instance; otherwise, false.</returns>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var moveCommand = followingCommand as MoveLayoutElementsAbsCommand;
			if (moveCommand != null)
			{
				// Matches against this command's own handle, and only while that handle is still current.
				// The merged command keeps its original previous positions and takes the later
				// command's targets, so one undo reverts the whole drag.
				if (moveCommand.localhandle.Equals(localhandle) && localhandle.Equals(mergehandle))
				{
					newPositionsX = moveCommand.newPositionsX;
					newPositionsY = moveCommand.newPositionsY;
                    newPositionsZ = moveCommand.newPositionsZ;
					return true;
				}
			}
			return false;
		}
		public override string GetUndoDescription()
		{
			return "Move datapoints";
		}
		
		public override string GetRedoDescription()
		{
			return "Move datapoints";
		}
	}
}
