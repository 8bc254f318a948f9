/*
 * Non-generic base for the rows of the scene editor's device tree. Each item wraps a DeviceModel
 * and that device's channel controls. It keeps a list of sub-items, which generic subclasses add
 * themselves to, and it is bound to its own untouch command. The constructor uses the model's
 * group and single-element flags to pick the row's level, indicator and the key object it is
 * identified by. Touch state lives on the model and is pushed down the whole subtree. Name and
 * ItemIndex are refreshed from the model whenever the model raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Rendering;
using Torverex.OldRenderEngine.Rendering.Data;
using Sympholight.Common;
using Sympholight.Common.Utils;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	internal abstract class ModelTreeViewItem : NotifyChangeBase
	{
		#region Data members

		private readonly List<ModelTreeViewItem> _subDevices;
		private readonly ChannelInControl[] _channels;
		private int _level;
		protected readonly DeviceModel Model;
		protected bool ExpandedField;
		protected DeviceCategoryTreeViewItem CategoryField;
		private string _name;
		private string _itemIndex; // different from index in this.Channels
		private readonly ModelTreeViewItem _parent;
		private DeviceIndication _indicator;
		private readonly int[] _valueTargetIndices;
		private readonly UntouchCommand _untouchDeviceCommand;
		private readonly object _key;

		#endregion

		#region Constructors

		protected ModelTreeViewItem(DeviceModel model, ChannelInControl[] channels, ModelTreeViewItem parent,
			UntouchCommand untouchDeviceCommand)
			: base(null)
		{
			this.Model = model;
			_valueTargetIndices = model.TargetIndices;
			_channels = channels;
			_parent = parent;
			_name = this.Model.Name;
			_untouchDeviceCommand = untouchDeviceCommand;

			// The shared untouch command is pointed at this item, so running it acts on this row.
			UntouchDeviceCommand.Device = this;

			_subDevices = new List<ModelTreeViewItem>();
			// A model that is neither a group element nor a single element becomes a level-2
			// sequence item keyed by its device function. Every other model becomes a level-1
			// individual device keyed by the bus interface's device.
			if (!model.IsGroupElement && !model.IsSingleElement)
			{
				ItemIndex = model.ItemIndex;
				Level = 2;
				_key = model.DeviceFunction;
				Indicator = DeviceIndication.SequenceItem;
			}
			else
			{
				ItemIndex = Name;
				Level = 1;
				_key = model.DeviceFunction.BusInterface.Device;
				Indicator = DeviceIndication.IndividualDevice;
			}

			Model.PropertyChanged += Model_PropertyChanged;
		}

		#endregion

		#region Events

		/// <summary>
		/// Any model property change, whatever its name, resets both Name and ItemIndex to the
		/// model's name. For a level-2 item this replaces the model's ItemIndex that was set in the
		/// constructor.
		/// </summary>
		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Name = Model.Name;
			ItemIndex = Name;
		}

		#endregion

		#region Public methods

		public ModelTreeViewItem Parent
		{
			get { return _parent; }
		}

		public bool IsGroupElement
		{
			get { return this.Model.IsGroupElement; }
		}

		public string ItemIndex
		{
			get { return _itemIndex; }
			private set { this.SetProperty(ref _itemIndex, value); }
		}

		public DeviceIndication Indicator
		{
			get { return _indicator; }
			protected set { _indicator = value; }
		}

		public bool IsTouched
		{
			get { return this.Model.IsTouched; }
			// The new state is written to the model and then set on every sub-item, so a change
			// spreads through the whole subtree. Nothing happens when the value is unchanged.
			set
			{
				if (this.Model.IsTouched != value)
				{
					this.Model.IsTouched = value;
					foreach (var subDevice in this.SubDevices)
						subDevice.IsTouched = value;
					OnPropertyChanged("IsTouched");
				}
			}
		}

		public bool IsExpanded
		{
			get { return ExpandedField; }
			set { SetProperty(ref ExpandedField, value); }
		}

		public abstract void RefreshFromTargets();

		public ISystemDevice SystemDevice
		{
			get { return Model.DeviceFunction.BusInterface.Device; }
		}

		public List<ModelTreeViewItem> SubDevices
		{
			get { return _subDevices; }
		}

		public ChannelInControl[] Channels
		{
			get { return _channels; }
		}

		public string Name
		{
			get { return _name; }
			private set { SetProperty(ref _name, value); }
		}

		public int Level
		{
			get { return _level; }
			protected set { _level = value; }
		}

		public DeviceCategoryTreeViewItem ParentCategory
		{
			get { return CategoryField; }
			set { SetProperty(ref CategoryField, value); }
		}

		public int[] ValueTargetIndices
		{
			get { return _valueTargetIndices; }
		}

		public UntouchCommand UntouchDeviceCommand
		{
			get { return _untouchDeviceCommand; }
		}

		internal object Key
		{
			get { return _key; }
		}

		#endregion

		/// <summary>
		/// Returns the model's DeviceFunctions array directly.
		/// </summary>
		public IDeviceFunction[] DeviceFunctions()
		{
			return Model.DeviceFunctions;
		}
	}
}
