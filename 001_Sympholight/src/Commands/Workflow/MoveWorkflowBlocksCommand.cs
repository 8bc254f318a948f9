/*
 * Moves workflow blocks to new positions as an undoable command. Execute records each found
 * block's current X and Y in oldValuesX and oldValuesY, at the block's position in blockIds. It
 * then sets X and Y from the target values minus the block's width and height divided by OF.iqe
 * constants. Undo writes the recorded values back. Blocks not found in the model are skipped in
 * both directions.
 */
using System;
using A;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
	public class MoveWorkflowBlocksCommand : AbstractCommand
	{

		/// <summary>
		/// The old-value arrays are sized to blockIds, so valuesX, valuesY, widths and heights are
		/// read at the same positions and need at least that many entries.
		/// </summary>
		public MoveWorkflowBlocksCommand(IDesignTimeWorkflowModel model, Guid[] blockIds, double[] valuesX, double[] valuesY, double[] width, double[] height, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.model = model;
			this.blockIds = blockIds;
			this.valuesX = valuesX;
			this.valuesY = valuesY;
			this.widths = width;
			this.heights = height;
			this.oldValuesX = new double[this.blockIds.Length];
			this.oldValuesY = new double[this.blockIds.Length];
		}

		/// <summary>
		/// indices maps each loop position to a block position in blockIds.
		/// </summary>
		public MoveWorkflowBlocksCommand(IDesignTimeWorkflowModel model, int[] indices, Guid[] blockIds, double[] valuesX, double[] valuesY, double[] width, double[] height, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.model = model;
			this.indices = indices;
			this.blockIds = blockIds;
			this.valuesX = valuesX;
			this.valuesY = valuesY;
			this.widths = width;
			this.heights = height;
			this.oldValuesX = new double[this.blockIds.Length];
			this.oldValuesY = new double[this.blockIds.Length];
		}

		protected override void ExecuteCore()
		{
			// The indexed path is chosen from whether indices is null and, if it is not, from an
			// unsigned comparison of its length with an OF.IQ value.
			int[] array = this.indices;
			bool useIndices;
			if (array == null)
			{
				useIndices = OF.IQ(92671) != 0;
			}
			else
			{
				useIndices = (uint)array.Length > (uint)OF.IQ(92675);
			}
			if (useIndices)
			{
				for (int indexOfChangedBlock = OF.IQ(92679); indexOfChangedBlock < this.blockIds.Length; indexOfChangedBlock += OF.IQ(92699))
				{
					// Here the loop position selects an entry in indices. That entry picks the
					// block id, width, height and old-value slot, while valuesX and valuesY are
					// read by loop position. Example: with two blocks and indices {1, 0}, loop
					// position 0 moves block 1 using valuesX[0], valuesY[0], widths[1] and
					// heights[1].
					IDesignTimeBlock designTimeBlock = this.model.FindBlockByBlockId(this.blockIds[this.indices[indexOfChangedBlock]]);
					if (designTimeBlock != null)
					{
						this.oldValuesX[this.indices[indexOfChangedBlock]] = designTimeBlock.X;
						this.oldValuesY[this.indices[indexOfChangedBlock]] = designTimeBlock.Y;
						designTimeBlock.X = this.valuesX[indexOfChangedBlock] - this.widths[this.indices[indexOfChangedBlock]] / OF.iqe(92683);
						designTimeBlock.Y = this.valuesY[indexOfChangedBlock] - this.heights[this.indices[indexOfChangedBlock]] / OF.iqe(92691);
					}
				}
				return;
			}
			// Without indices, every array is read at the same position as blockIds.
			for (int indexOfBlockWithoutIndex = OF.IQ(92703); indexOfBlockWithoutIndex < this.blockIds.Length; indexOfBlockWithoutIndex += OF.IQ(92723))
			{
				IDesignTimeBlock designTimeBlock2 = this.model.FindBlockByBlockId(this.blockIds[indexOfBlockWithoutIndex]);
				if (designTimeBlock2 != null)
				{
					this.oldValuesX[indexOfBlockWithoutIndex] = designTimeBlock2.X;
					this.oldValuesY[indexOfBlockWithoutIndex] = designTimeBlock2.Y;
					designTimeBlock2.X = this.valuesX[indexOfBlockWithoutIndex] - this.widths[indexOfBlockWithoutIndex] / OF.iqe(92707);
					designTimeBlock2.Y = this.valuesY[indexOfBlockWithoutIndex] - this.heights[indexOfBlockWithoutIndex] / OF.iqe(92715);
				}
			}
		}

		protected override void UnExecuteCore()
		{
			// Undo reads oldValuesX and oldValuesY by position in blockIds, which is where execute
			// stored them on both paths.
			for (int indexOfBlock = OF.IQ(92727); indexOfBlock < this.blockIds.Length; indexOfBlock += OF.IQ(92731))
			{
				IDesignTimeBlock designTimeBlock = this.model.FindBlockByBlockId(this.blockIds[indexOfBlock]);
				if (designTimeBlock != null)
				{
					designTimeBlock.X = this.oldValuesX[indexOfBlock];
					designTimeBlock.Y = this.oldValuesY[indexOfBlock];
				}
			}
		}

		private readonly IDesignTimeWorkflowModel model;

		private readonly int[] indices;

		private readonly Guid[] blockIds;

		private readonly double[] valuesX;

		private readonly double[] valuesY;

		private readonly double[] widths;

		private readonly double[] heights;

		private readonly double[] oldValuesX;

		private readonly double[] oldValuesY;
	}
}
