/*
 * Rotates layout elements by relative angles around a fixed center and keeps a selection object's
 * group rotation in step, with undo. Execute applies the stored deltas and adds them to
 * fso.RotateGroup; undo applies their negatives, which are held in the last fields. Commands built
 * under the same static merge handle fold into one step whose deltas are summed, and
 * IncrementMergeHandle starts a new run.
 */
using System;

using Torverex.Devices.Arrangement;

using Sympholight.PropertyEditor.LayoutModel;

using WaveEngine.Common.Math;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Command for rotating multiple
	/// <see cref="ApplicationData.Layout.LayoutElement"/>s
	/// </summary>
	public sealed class RotateLayoutElementsCommand
		: AbstractCommand
	{
		public RotateLayoutElementsCommand(Layout layout, int[] items, double centerX, double centerY, double centerZ, double pan, double tilt, double roll, FixtureSelectionObject fso, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			mergeHandle = RotateLayoutElementsCommand.CurrentMergeHandle;

			this.model = layout.Model;
			this.layoutID = layout.ID;
			this.items = items;
			this.centerX = centerX;
			this.centerY = centerY;
			this.centerZ = centerZ;

			this.panz = pan;
			this.tiltx = tilt;
			this.rollx = roll;
			this.fso = fso;

			// The last values always hold the negated totals, so undo reverses exactly what
			// execute applied.
			this.lastPanz = -panz;
			this.lastTiltx = -tiltx;
			this.lastRollx = -rollx;
		}
		
		public override bool TryToMerge(ICommand followingCommand)
		{
			var _command = followingCommand as RotateLayoutElementsCommand;

			if (_command != null)
			{
				if (_command.mergeHandle.Equals(this.mergeHandle))
				{
					// The deltas are summed while this command's center and items are kept; for
					// example, pan 10 merged with pan 5 gives panz 15 and lastPanz -15.
					this.panz += _command.panz;
					this.tiltx += _command.tiltx;
					this.rollx += _command.rollx;

					this.lastPanz -= _command.panz;
					this.lastTiltx -= _command.tiltx;
					this.lastRollx -= _command.rollx;

					return true;
				}
			}

			return false;
		}


		protected override void ExecuteCore()
		{
			var _layout = this.model.GetLayout(this.layoutID);
			// The Vector3 takes roll, tilt and pan as X, Y and Z, while RotateRelativeWithCenter
			// takes pan, tilt, roll; the values are narrowed to float here.
			this.fso.RotateGroup = this.fso.RotateGroup + new Vector3((float)rollx, (float)tiltx, (float)panz);
			_layout.RotateRelativeWithCenter(this.items, this.centerX, this.centerY, this.centerZ, this.panz, this.tiltx, this.rollx);
		}

		protected override void UnExecuteCore()
		{
			var _layout = this.model.GetLayout(this.layoutID);
			this.fso.RotateGroup = this.fso.RotateGroup  + new Vector3((float)lastRollx, (float)lastTiltx, (float)lastPanz);
			_layout.RotateRelativeWithCenter(items, this.centerX, this.centerY, this.centerZ, this.lastPanz, this.lastTiltx, this.lastRollx);		
		}



		protected override bool CoreCanUnExecute()
		{
			return true;
		}

		private readonly int mergeHandle;
		private readonly int[] items;

		private double centerX;
		private double centerY;
		private double centerZ;

		private readonly Guid layoutID;
		private readonly LayoutModel model;

		private double panz;
		private double tiltx;
		private double rollx;

		private double lastPanz;
		private double lastTiltx;
		private double lastRollx;


		private readonly FixtureSelectionObject fso;

		/// <summary>
		/// Starts at 0 and changes only through IncrementMergeHandle.
		/// </summary>
		public static int CurrentMergeHandle { get; private set; }



		public static void IncrementMergeHandle()
		{
			RotateLayoutElementsCommand.CurrentMergeHandle++;
		}
	}
}
