/*
 * Sets one size and one absolute position on a list of layout elements, with undo. The constructor
 * expands the single values into per-item arrays. ExecuteCore records each element's current size
 * and position, then resizes and moves it, and UnExecuteCore applies the recorded values the same
 * way. Commands built under the same merge handle, read from MoveLayoutElementsCommand, fold into
 * one undo step that ends at the last command's target.
 */
using System;

using Torverex.Devices.Arrangement;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Command to move one or more
	/// <see cref="Device"/>s
	/// within a <see cref="Layout"/>
	/// to a certain point.
	/// </summary>
	public sealed class ResizeAndMoveLayoutElementsCommand
		: AbstractCommand
	{
		public ResizeAndMoveLayoutElementsCommand(Layout layout, int[] items, double newWidth, double newHeight, double newDepth, double posX, double posY, double posZ, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			// Negative sizes throw ArgumentException; zero is allowed.
			if (newWidth < 0.0D) throw new ArgumentException("Width has to be at least 0!", "newWidth");
			if (newHeight < 0.0D) throw new ArgumentException("Height has to be at least 0!", "newHeight");
			if (newDepth < 0.0D) throw new ArgumentException("Depth has to be at least 0!", "newDepth");

			// The handle is read at construction, so every command built before the handle changes
			// carries the same value and can merge.
			this.mergeHandle = MoveLayoutElementsCommand.CurrentMergeHandle;

			this.layoutModel = layout.Model;
			this.layoutID = layout.ID;
			this.items = items;
			this.oldWidth = new double[items.Length];
			this.oldHeight = new double[items.Length];
			this.oldDepth = new double[items.Length];
			this.oldPosX = new double[items.Length];
			this.oldPosY = new double[items.Length];
			this.oldPosZ = new double[items.Length];

			this.newWidth = new double[items.Length];
			this.newHeight = new double[items.Length];
			this.newDepth = new double[items.Length];
			this.newPosX = new double[items.Length];
			this.newPosY = new double[items.Length];
			this.newPosZ = new double[items.Length];

			// Every item gets the same target: for items {2, 5} and newWidth 1.5, this.newWidth
			// becomes {1.5, 1.5}.
			for (int i = 0; i < this.items.Length; ++i)
			{
				this.newWidth[i] = newWidth;
				this.newHeight[i] = newHeight;
				this.newDepth[i] = newDepth;
				this.newPosX[i] = posX;
				this.newPosY[i] = posY;
				this.newPosZ[i] = posZ;
			}
		}

		/// <summary>
		/// On a matching handle, only the target arrays are taken, by reference, and items are not
		/// compared. This command keeps its own items and old values, so undo returns to the state
		/// before the first command of the run.
		/// </summary>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var _command = followingCommand as ResizeAndMoveLayoutElementsCommand;

			if (_command != null)
			{
				if (_command.mergeHandle.Equals(this.mergeHandle))
				{
					this.newPosX = _command.newPosX;
					this.newPosY = _command.newPosY;
					this.newPosZ = _command.newPosZ;
					this.newWidth = _command.newWidth;
					this.newHeight = _command.newHeight;
					this.newDepth = _command.newDepth;

					return true;
				}
			}

			return false;
		}



		protected override void ExecuteCore()
		{
			var _layout = this.layoutModel.GetLayout(this.layoutID);

			for (int i = 0; i < this.items.Length; ++i)
			{
				// Old values are read again on each execute, so a redo records the state it starts
				// from.
				var _element = _layout.Elements[this.items[i]];

				this.oldWidth[i] = _element.Width;
				this.oldHeight[i] = _element.Height;
				this.oldDepth[i] = _element.Depth;

				this.oldPosX[i] = _element.PosX;
				this.oldPosY[i] = _element.PosY;
				this.oldPosZ[i] = _element.PosZ;
			}

			_layout.Resize(this.items, this.newWidth, this.newHeight, this.newDepth);
			// MoveAbs runs after Resize, so the stored positions are the final ones whatever
			// Resize does to positions; undo uses the same order.
			_layout.MoveAbs(this.items, this.newPosX, this.newPosY, this.newPosZ);
		}

		protected override void UnExecuteCore()
		{
			var _layout = this.layoutModel.GetLayout(this.layoutID);
			_layout.Resize(this.items, this.oldWidth, this.oldHeight, this.oldDepth);
			_layout.MoveAbs(this.items, this.oldPosX, this.oldPosY, this.oldPosZ);
		}



		protected override bool CoreCanUnExecute()
		{
			return true;
		}



		private readonly int[] items;

		private readonly Guid layoutID;
		private readonly LayoutModel layoutModel;

		private readonly int mergeHandle;

		private readonly double[] oldWidth;
		private readonly double[] oldHeight;
		private readonly double[] oldDepth;

		private readonly double[] oldPosX;
		private readonly double[] oldPosY;
		private readonly double[] oldPosZ;

		private double[] newWidth;
		private double[] newHeight;
		private double[] newDepth;
		private double[] newPosX;
		private double[] newPosY;
		private double[] newPosZ;
	}
}
