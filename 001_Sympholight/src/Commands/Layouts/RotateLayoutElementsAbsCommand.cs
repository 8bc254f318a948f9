/*
 * Sets the same absolute rotation on several layout elements, with undo. The constructor fills
 * per-item arrays with the given pan, tilt and roll. ExecuteCore records each element's current
 * rotation and applies the new arrays through RotateAbsolute, and UnExecuteCore applies the
 * recorded arrays the same way.
 */
using System;

using Torverex.Devices.Arrangement;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Command for rotating
	/// <see cref="ApplicationData.Layout.LayoutElement"/>s
	/// to specific rotation.
	/// </summary>
	public sealed class RotateLayoutElementsAbsCommand
		: AbstractCommand
	{
		public RotateLayoutElementsAbsCommand(Layout layout, int[] items, double pan, double tilt, double roll, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.model = layout.Model;
			this.layoutID = layout.ID;
			this.items = items;

			this.newPan = new double[items.Length];
			this.newTilt = new double[items.Length];
			this.newRoll = new double[items.Length];

			this.oldPan = new double[items.Length];
			this.oldTilt = new double[items.Length];
			this.oldRoll = new double[items.Length];

			// Every item gets the same angles: pan 90 for items {0, 3} gives newPan {90, 90}.
			for (int i = 0; i < items.Length; ++i)
			{
				this.newPan[i] = pan;
				this.newTilt[i] = tilt;
				this.newRoll[i] = roll;
			}
		}



		protected override void ExecuteCore()
		{
			var _layout = this.model.GetLayout(this.layoutID);
			for (int i = 0; i < this.items.Length; ++i)
			{
				// Pan is read from RotZ, tilt from RotY and roll from RotX, and the old arrays go
				// back in the same pan, tilt, roll order.
				this.oldPan[i] = _layout.Elements[this.items[i]].RotZ;
				this.oldTilt[i] = _layout.Elements[this.items[i]].RotY;
				this.oldRoll[i] = _layout.Elements[this.items[i]].RotX;
			}
			_layout.RotateAbsolute(this.items, this.newPan, this.newTilt, this.newRoll);
		}

		protected override void UnExecuteCore()
		{
			this.model.GetLayout(this.layoutID).RotateAbsolute(this.items, this.oldPan, this.oldTilt, this.oldRoll);
		}
		
		protected override bool CoreCanUnExecute()
		{
			return true;
		}



		private readonly int[] items;

		private readonly Guid layoutID;
		private readonly LayoutModel model;

		private readonly double[] newPan;
		private readonly double[] newTilt;
		private readonly double[] newRoll;

		private readonly double[] oldPan;
		private readonly double[] oldTilt;
		private readonly double[] oldRoll;
	}
}
