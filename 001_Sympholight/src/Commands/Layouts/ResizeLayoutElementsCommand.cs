/*
 * Resizes layout elements to per-item sizes while keeping their positions, with undo. ExecuteCore
 * records each element's size and position, applies the new sizes, then moves every element back
 * to its recorded position. UnExecuteCore restores both the size and the position.
 */
using System;

using Torverex.Devices.Arrangement;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Command for resizing layout elements.
	/// </summary>
	public sealed class ResizeLayoutElementsCommand
		: AbstractCommand
	{
		/// <summary>
		/// The three size arrays are stored as given, not copied, and pair with items by index.
		/// </summary>
		public ResizeLayoutElementsCommand(Layout layout, int[] items, double[] newWidth, double[] newHeight, double[] newDepth, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.model = layout.Model;
			this.layoutID = layout.ID;
			this.items = items;
			this.newWidth = newWidth;
			this.newHeight = newHeight;
			this.newDepth = newDepth;

			this.oldWidth = new double[items.Length];
			this.oldHeight = new double[items.Length];
			this.oldDepth = new double[items.Length];

			this.oldPosX = new double[items.Length];
			this.oldPosY = new double[items.Length];
			this.oldPosZ = new double[items.Length];
		}

		/// <summary>
		/// Never merges, so each resize stays its own undo step.
		/// </summary>
		public override bool TryToMerge(ICommand followingCommand)
		{
			return false;
		}



		protected override void ExecuteCore()
		{
			var _layout = this.model.GetLayout(this.layoutID);

			// Recorded anew on each execute, so a redo starts from the current state.
			for (int i = 0; i < this.items.Length; ++i)
			{
				var _element = _layout.Elements[this.items[i]];

				this.oldWidth[i] = _element.Width;
				this.oldHeight[i] = _element.Height;
				this.oldDepth[i] = _element.Depth;

				this.oldPosX[i] = _element.PosX;
				this.oldPosY[i] = _element.PosY;
				this.oldPosZ[i] = _element.PosZ;
			}

			_layout.Resize(this.items, this.newWidth, this.newHeight, this.newDepth);
			// Putting the recorded positions back after Resize leaves each element where it was,
			// so only the size changes.
			_layout.MoveAbs(this.items, this.oldPosX, this.oldPosY, this.oldPosZ);
		}

		protected override void UnExecuteCore()
		{
			var _layout = this.model.GetLayout(this.layoutID);
			_layout.Resize(this.items, this.oldWidth, this.oldHeight, this.oldDepth);
			_layout.MoveAbs(this.items, this.oldPosX, this.oldPosY, this.oldPosZ);
		}

		protected override bool CoreCanUnExecute()
		{
			return true;
		}



		private readonly int[] items;
		private readonly double[] newWidth;
		private readonly double[] newHeight;
		private readonly double[] newDepth;

		private readonly double[] oldWidth;
		private readonly double[] oldHeight;
		private readonly double[] oldDepth;

		private readonly double[] oldPosX;
		private readonly double[] oldPosY;
		private readonly double[] oldPosZ;

		private readonly Guid layoutID;
		private readonly LayoutModel model;
	}
}
