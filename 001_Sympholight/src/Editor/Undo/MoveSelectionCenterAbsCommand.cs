using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using System;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Represents an undoable command that moves a selection of items
	/// within a <see cref="Layout"/> to positions in absolute coordinates.
	/// </summary>
	public sealed class MoveSelectionCenterAbsCommand : AbstractCommand
	{
		private readonly Guid layoutID;
		private readonly LayoutModel model;
		
		/// <summary>
		/// Indices of the items that are to be moved for this command.
		/// </summary>
		private readonly int[] itemIndices;

		/// <summary>
		/// X positions of the items to move the items to by this command.
		/// </summary>
		private readonly double[] newPositionsX;

		/// <summary>
		/// Y positions of the items to move the items to by this command.
		/// </summary>
		private readonly double[] newPositionsY;

		/// <summary>
		/// Z positions of the items to move the items to by this command.
		/// </summary>
		private readonly double[] newPositionsZ;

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
		/// Initializes a new instance of the <see cref="MoveSelectionCenterAbsCommand"/> class.
		/// </summary>
		/// <param name="layout">The <see cref="Layout"/> object instance that contains the items to move.</param>
		/// <param name="items">Indices (zero based) of the items to move within the
		/// <see cref="Layout.Elements"/> list.</param>
		/// <param name="posX">X positions of the items to move the items to.</param>
		/// <param name="posY">Y positions of the items to move the items to.</param>
		/// <param name="posZ">Z positions of the items to move the items to.</param>
		/// <param name="focus">The focus delegate of the parent, layout editor.</param>
		public MoveSelectionCenterAbsCommand(Layout layout, int[] items, double[] posX, double[] posY, double[] posZ, Sympholight.Commands.CommandManager.FocusDelegate focus)
			: base(focus)
		{
			layoutID = layout.ID;
			model = layout.Model;

			itemIndices = items;
			
			// The targets are copied, so later changes to the caller's arrays do not affect redo.
			// Each of the three arrays must hold at least items.Length values.
			newPositionsX = new double[items.Length];
			newPositionsY = new double[items.Length];
			newPositionsZ = new double[items.Length];
			for (int i = 0; i < itemIndices.Length; i++)
			{
				newPositionsX[i] = posX[i];
                newPositionsY[i] = posY[i];
                newPositionsZ[i] = posZ[i];
			}
		}

		protected override void ExecuteCore()
		{
			var layout = model.GetLayout(layoutID);

			// Positions are captured again on each execute so undo restores the positions just
			// before this run.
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
			return (previous_positionsX != null) && (previous_positionsY != null) && (previous_positionsZ != null);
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
