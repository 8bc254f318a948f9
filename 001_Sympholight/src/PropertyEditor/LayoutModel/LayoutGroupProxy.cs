/*
 * Exposes one LayoutGroup to a property grid. Getters read the group's current values. Setters
 * never write the group directly; they record a ModifyLayoutGroupPropertyCommand with the command
 * manager, so each edit goes through undo and redo. The constructor subscribes to the group's name
 * and property events, and the handlers turn per-axis property names into change notifications for
 * the combined Name, Position, Rotation and Size properties. Rotation is shown in degrees while
 * the group stores radians.
 */
using System;
using System.ComponentModel;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;

namespace Sympholight.PropertyEditor.LayoutModel
{
	public sealed class LayoutGroupProxy : INotifyPropertyChanged, IDisposable
	{
		private readonly LayoutGroup layoutGroup;

		private bool isDisposed;

		private readonly ICommandManager commandManager;

		private readonly CommandManager.FocusDelegate setFocus;

		private static readonly double RAD_TO_DEG = 180.0 / Math.PI;

		private static readonly double DEG_TO_RAD = Math.PI / 180.0;

		[Category("Group Information")]
		[DisplayName("Name")]
		[Description("Gets or sets the name of the layout group.")]
		public string Name
		{
			get
			{
				return layoutGroup.Name;
			}
			set
			{
				// Only the new name is passed to the command; every other property slot is null.
				ModifyLayoutGroupPropertyCommand command = new ModifyLayoutGroupPropertyCommand(layoutGroup.Layout.ID, layoutGroup.ID, layoutGroup.Layout.Model, null, null, null, value, null, null, null, setFocus);
				commandManager.RecordCommand(command);
			}
		}

		[Category("Group Information")]
		[ReadOnly(true)]
		[Description("Shows the internal identifier of the layout group.")]
		public Guid ID => layoutGroup.ID;

		[Category("Group Effect Frame")]
		[DisplayName("Size X,Y,Z")]
		[Description("Gets or sets the size of the layout group effect frame.")]
		public Vector3D Size
		{
			get
			{
				return new Vector3D(layoutGroup.EffectFrameSizeX, layoutGroup.EffectFrameSizeY, layoutGroup.EffectFrameSizeZ);
			}
			set
			{
				// Size goes in the second slot of the command, Position in the first and Rotation
				// in the third. The entered vector is copied into a new Vector3D.
				ModifyLayoutGroupPropertyCommand command = new ModifyLayoutGroupPropertyCommand(layoutGroup.Layout.ID, layoutGroup.ID, layoutGroup.Layout.Model, null, new Vector3D(value.X, value.Y, value.Z), null, null, null, null, null, setFocus);
				commandManager.RecordCommand(command);
			}
		}

		[Category("Group Effect Frame")]
		[DisplayName("Position X,Y,Z")]
		[Description("Gets or sets the position of the layout group effect frame.")]
		public Vector3D Position
		{
			get
			{
				return new Vector3D(layoutGroup.EffectFramePosX, layoutGroup.EffectFramePosY, layoutGroup.EffectFramePosZ);
			}
			set
			{
				ModifyLayoutGroupPropertyCommand command = new ModifyLayoutGroupPropertyCommand(layoutGroup.Layout.ID, layoutGroup.ID, layoutGroup.Layout.Model, new Vector3D(value.X, value.Y, value.Z), null, null, null, null, null, null, setFocus);
				commandManager.RecordCommand(command);
			}
		}

		[Category("Group Effect Frame")]
		[DisplayName("Rotation X,Y,Z")]
		[Description("Gets or sets the rotation of the layout group effect frame.")]
		public Vector3D Rotation
		{
			get
			{
				// Stored radians are converted for display, so a stored π/2 shows as 90.
				return new Vector3D(Rad2Deg(layoutGroup.EffectFrameRotX), Rad2Deg(layoutGroup.EffectFrameRotY), Rad2Deg(layoutGroup.EffectFrameRotZ));
			}
			set
			{
				// Degrees entered by the user are converted back to radians before recording, so
				// 180 becomes π.
				ModifyLayoutGroupPropertyCommand command = new ModifyLayoutGroupPropertyCommand(layoutGroup.Layout.ID, layoutGroup.ID, layoutGroup.Layout.Model, null, null, new Vector3D(Deg2Rad(value.X), Deg2Rad(value.Y), Deg2Rad(value.Z)), null, null, null, null, setFocus);
				commandManager.RecordCommand(command);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		internal LayoutGroupProxy(LayoutGroup layoutGroup, ICommandManager commandManager, CommandManager.FocusDelegate setFocus)
		{
			this.commandManager = commandManager;
			this.setFocus = setFocus;
			this.layoutGroup = layoutGroup;
			// Both events are routed to overloads of OnLayoutGroupEvent; the compiler picks the
			// overload from each event's delegate signature.
			this.layoutGroup.NameChanged += OnLayoutGroupEvent;
			this.layoutGroup.PropertyChanged += OnLayoutGroupEvent;
		}

		public void Dispose()
		{
			// Passing true takes the branch that removes both event handlers.
			OnLayoutGroupEvent(disposing: true);
		}

		private void OnLayoutGroupEvent(bool disposing)
		{
			if (!isDisposed)
			{
				if (disposing)
				{
					// Removing the handlers stops the group's events from reaching this proxy and
					// from holding a reference to it.
					layoutGroup.PropertyChanged -= OnLayoutGroupEvent;
					layoutGroup.NameChanged -= OnLayoutGroupEvent;
				}
				isDisposed = false;
			}
		}

		private void OnLayoutGroupEvent(object sender, PropertyChangedEventArgs e)
		{
			// Events from any sender that is not a LayoutGroup are ignored.
			if (!(sender is LayoutGroup))
			{
				return;
			}
			// A change to any one of the three axes raises a single notification for the combined
			// vector property. Property names not listed here raise nothing.
			if (e.PropertyName == "EffectFramePosX" || e.PropertyName == "EffectFramePosY" || e.PropertyName == "EffectFramePosZ")
			{
				OnPropertyChanged("Position");
			}
			else if (e.PropertyName == "EffectFrameRotX" || e.PropertyName == "EffectFrameRotY" || e.PropertyName == "EffectFrameRotZ")
			{
				OnPropertyChanged("Rotation");
			}
			else if (e.PropertyName == "EffectFrameSizeX" || e.PropertyName == "EffectFrameSizeY" || e.PropertyName == "EffectFrameSizeZ")
			{
				OnPropertyChanged("Size");
			}
		}

		private static double Deg2Rad(double degree)
		{
			return DEG_TO_RAD * degree;
		}

		private static double Rad2Deg(double radian)
		{
			return RAD_TO_DEG * radian;
		}

		private void OnLayoutGroupEvent(object sender, ValueChangedEventArgs<string> e)
		{
			// Raised on every name change, whatever the old and new values are.
			OnPropertyChanged("Name");
		}

		private void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the event is null, so nothing is raised.
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
