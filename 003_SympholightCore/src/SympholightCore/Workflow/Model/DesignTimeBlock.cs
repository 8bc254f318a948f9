#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;
using log4net;

#endregion

namespace SympholightCore.Workflow.Model
{
	/// <summary>
	/// Base class for all design time blocks.
	/// </summary>
	public abstract class DesignTimeBlock : IDesignTimeBlock, IDesignTimeBlockChangeHandler
	{
		#region Member Variables

		/// <summary>
		/// logging object used to track debug messages
		/// </summary>
		protected readonly ILog _notifier = LogManager.GetLogger("Dev.Workflow.WorkflowModel.DesignTimeBlock", "Dev.Workflow.WorkflowModel.DesignTimeBlock");

		private readonly List<IDesignTimeInterchangeableInput> _designTimeInterchangeableInputs;
		private readonly List<IDesignTimePort> _designTimePorts;
		private readonly List<IDesignTimeBlockProperty> _designTimeProperties;

		/// <summary>
		/// Backing field for IsDestroyed property.
		/// </summary>
		protected bool _isDestroyed;
		
		private string _displayName;
		private string _identifier;
		private string _targetId;
		private string _hardwareId;
		private string _targetDisplayName;
		private bool _isTargetValid;
		private bool _isValid;

		/// <summary>
		/// Criteria for scheduling the block.
		/// </summary>
		private WorkflowScheduleModes _scheduleMode;

		private double _positionX;
		private double _positionY;
		private readonly double _connectorNameMinWidth;
		private readonly Guid _blockId;
		private readonly IDesignTimeWorkflowModel _owner;
		private readonly IBlockType _blockType;
		private readonly ReadOnlyCollection<IDesignTimePort> _designTimePortsReadOnly;
		private readonly ReadOnlyCollection<IDesignTimeBlockProperty> _designTimePropertiesReadOnly;
		private readonly ReadOnlyCollection<IDesignTimeInterchangeableInput> _interchangeableInputsReadOnly;
		private Guid _showTab;
		private Guid _collaborationInstance;
		private bool _isLoading;
		/// <summary>
		/// A flag that will store if the block has any processing failures the last time it had a calculate.
		/// </summary>
		private bool _calculationFailed;

		private EventHandler<ValueChangedEventArgs<bool>> _calculationFailedChanged;
		private EventHandler<ValueChangedEventArgs<string>> _displayNameChanged;
		private EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>> _scheduleModeChanged;
		private EventHandler<ValueChangedEventArgs<string>> _identifierChanged;
		private EventHandler<ValueChangedEventArgs<string>> _targetIdChanged;
		private EventHandler<ValueChangedEventArgs<string>> _hardwareIdChanged;
		private EventHandler<ValueChangedEventArgs<string>> _targetDisplayNameChanged;
		private EventHandler<ValueChangedEventArgs<Guid>> _collaborationInstanceChanged;
		private EventHandler<ValueChangedEventArgs<bool>> _isValidChanged;
		private EventHandler<ValueChangedEventArgs<bool>> _isTargetValidChanged;
		private EventHandler<ValueChangedEventArgs<double>> _blockPositionXChanged;
		private EventHandler<ValueChangedEventArgs<double>> _blockPositionYChanged;
		private NotifyCollectionChangedEventHandler _portsChanged;
		private NotifyCollectionChangedEventHandler _propertiesChanged;
		private NotifyCollectionChangedEventHandler _interchangeableInputsChanged;
		private EventHandler<ValueChangedEventArgs<bool>> _updateTransactionChanged;
		private bool _isUpdating;
		private readonly object _securityToken = new object();

		#endregion Member Variables
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks>
		/// Do not call DestroyDesignTimeBlock from within the constructor, or from any of the
		/// collection instantiator methods, e.g. CreateDesignTimePorts.
		/// </remarks>
		protected DesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, double connectorNameMinWidth = 80) : this(owner, type, null, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, connectorNameMinWidth)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks>
		/// Do not call DestroyDesignTimeBlock from within the constructor, or from any of the
		/// collection instantiator methods, e.g. CreateDesignTimePorts.
		/// </remarks>
		protected DesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, double connectorNameMinWidth = 80) : this(owner, type, targetId, null, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, connectorNameMinWidth)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks>
		/// Do not call DestroyDesignTimeBlock from within the constructor, or from any of the
		/// collection instantiator methods, e.g. CreateDesignTimePorts.
		/// </remarks>
		protected DesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, string hardwareId, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, double connectorNameMinWidth = 80)
		{
			// The fields are assigned first because the property setters used further down
			// (TargetId, X, DisplayName) read Owner, Type and the destroyed flag through
			// ChangeProperty.
			_blockId = blockId;
			_owner = owner;
			_blockType = type;
			_scheduleMode = scheduleMode;
			_collaborationInstance = scheduleInstance;
			_connectorNameMinWidth = connectorNameMinWidth;
			// CreateDesignTimePorts is a protected member that runs while derived constructors
			// have not yet run, so derived fields are still default there.
			_designTimePorts = CreateDesignTimePorts(type.Ports);

			// Data ports are subscribed here directly; the collection helpers such as AddPorts are
			// not used, so no PortsChanged event fires during construction.
			for (int i = 0; i < _designTimePorts.Count; i++)
			{
				if (_designTimePorts[i] is IDesignTimeDataPort asDataPort)
				{
					asDataPort.DataTypeChanged += DataPortDataTypeChanged;
				}
			}

			_designTimePortsReadOnly = _designTimePorts.AsReadOnly();

			_designTimeProperties = CreateDesignTimeProperties(type.Properties);
			_designTimePropertiesReadOnly = _designTimeProperties.AsReadOnly();

			// TargetId is set through the property, so the owner is told the target is in use
			// (UseTargetInstance) and OnTargetIdChanged runs even during construction. A null
			// targetId equals the initial null field, so nothing is called in that case.
			TargetId = targetId;
			HardwareId = hardwareId;
			// The backing fields are written directly so that no IsValid or IsTargetValid change
			// events fire for the initial values.
			_isTargetValid = true;
			_isValid = true;

			// Each InterchangeableInputDescriptor is converted to a design time instance, and
			// data type changes of inputs that currently hold a port are observed.
			_designTimeInterchangeableInputs = CreateDesignTimeInterchangableInputs(type.InterchangeableInputs);
			for (int i = 0; i < _designTimeInterchangeableInputs.Count; i++)
			{
				var input = _designTimeInterchangeableInputs[i];
				if (input.CurrentContentType == InterchangeableInputType.Port)
				{
					// A Port content is cast to IDesignTimeDataPort, so any port placed in an
					// interchangeable input must be a data port; otherwise this throws
					// InvalidCastException.
					var port = (IDesignTimeDataPort)input.CurrentContent;
					port.DataTypeChanged += DataPortDataTypeChanged;
				}
			}

			_interchangeableInputsReadOnly = _designTimeInterchangeableInputs.AsReadOnly();

			// Going through the setters clamps a negative start position to 0. Because the field
			// starts at 0, a posX of 0 raises no event and does not mark the owner dirty.
			X = posX;
			Y = posY;
			DisplayName = type.DisplayName;
			Identifier = type.Identifier;
			ShowTab = tabView;

			// This is the only subscription to the owner. NotifyDestroy removes it; without that,
			// the owner would keep a destroyed block alive and keep calling it.
			owner.SiblingsForTargetChanged += SiblingsForTargetChanged;
		}

		#endregion Constructor

		#region Public Properties

		/// <summary>
		/// Eases design time creation of fully reflected hardware blocks. Indicates what name and version of
		/// of hardware this targetId relates to, such as iLon Echelon 78.2.
		/// </summary>
		public string TargetDisplayName
		{
			get { return _targetDisplayName; }
			set
			{
				// The base value is replaced before OnTargetDisplayNameChanged runs, so the hook
				// reads the new value from the property as well as from its argument.
				if (value != _targetDisplayName)
				{
					var oldValue = _targetDisplayName;
					ChangeProperty(ref _targetDisplayName, _targetDisplayNameChanged, value);
					OnTargetDisplayNameChanged(oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the block's run schedule.
		/// </summary>
		public WorkflowScheduleModes ScheduleMode
		{
			get { return _scheduleMode; }
			set
			{
				if (value != _scheduleMode)
				{
					ChangeProperty(ref _scheduleMode, _scheduleModeChanged, value);
				}
			}
		}

		/// <summary>
		/// Gets or set the block's instance ID.  This is how the model merger knows that two differing model Ids should
		/// be treated as the same model run.
		/// </summary>
		public Guid CollaborationInstance
		{
			get { return _collaborationInstance; }
			set
			{
				if (value != _collaborationInstance)
				{
					ChangeProperty(ref _collaborationInstance, _collaborationInstanceChanged, value);
				}
			}
		}

		/// <summary>
		/// When the Workflow Editor displays a block, it will use this String as 
		/// a title. 
		/// </summary>
		public string DisplayName
		{
			get
			{
				return _displayName;
			}
			set
			{
				if (value != _displayName)
				{
					ChangeProperty(ref _displayName, _displayNameChanged, value);
					// Every display-name change marks the owner dirty, including the one made
					// during construction and loading.
					Owner.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets the block's identifier as a type ID.
		/// </summary>
		/// <remarks>
		/// This property is kept synchronized with <see cref="Type"/>, you can get the same
		/// information from <c>this.Type.Identifier</c>.
		/// </remarks>
		public string Identifier
		{
			get
			{
				return _identifier;
			}
			set
			{
				if (value != _identifier)
				{
					ChangeProperty(ref _identifier, _identifierChanged, value);
				}
			}
		}

		/// <summary>
		/// Gets an identifier of a target entity, such as a node in a lon network.
		/// </summary>
		public string TargetId
		{
			get
			{
				return _targetId;
			}
			set
			{
				if (value != _targetId)
				{
					// Order: the hook sees the old id, the old target is released, the field
					// changes and the change event fires, the new target is claimed, and then the
					// after-hook runs. The owner is never asked to hold both ids for this block at
					// once.
					var oldId = _targetId;
					OnTargetIdChanging(oldId, value);
					// The id is passed even when null or empty; how the owner treats those is up
					// to the owner.
					Owner.UnuseTargetInstance(Type, _targetId);
					ChangeProperty(ref _targetId, _targetIdChanged, value);
					Owner.UseTargetInstance(Type, _targetId);
					OnTargetIdChanged(oldId, value);
				}
			}
		}

		/// <summary>
		/// An identifier of the Sympholight driver, VISA identifier, etc. to allow
		/// Sympholight to interface to a given device.
		/// </summary>
		/// <remarks>
		/// Prominent example is a device using the Ni Visa Open Source driver. The ID is a
		/// VISA identifier like ASRL1::INSTR, GPIB1::2::Instr, etc. Each target can use
		/// a different driver to interface to the device. The blocks use the driver, target ID
		/// and hardware ID together.
		/// </remarks>
		public string HardwareId
		{
			get
			{
				return _hardwareId;
			}
			set
			{
				if (value != _hardwareId)
				{
					ChangeProperty(ref _hardwareId, _hardwareIdChanged, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a flag which lets observers know that this object's internal state is invalid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return _isValid;
			}
			protected set
			{
				if (value != _isValid)
				{
					ChangeProperty(ref _isValid, _isValidChanged, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a flag which lets observers know that this object's Target is invalid.
		/// </summary>
		public bool IsTargetValid
		{
			get
			{
				return _isTargetValid;
			}
			set
			{
				if (value != _isTargetValid)
				{
					ChangeProperty(ref _isTargetValid, _isTargetValidChanged, value);
				}
			}
		}

		/// <summary>
		/// The minimum width of text displayed on a connector.
		/// </summary>
		/// <remarks>
		/// Blocks are often in collaborative contexts, with long names. This is a useful tool to have blocks get wider
		/// so long names aren't cut off.
		/// </remarks>
		public double ConnectorNameMinWidth
		{
			get
			{
				return _connectorNameMinWidth;
			}
		}

		/// <summary>
		/// Gets or sets a block's X position on the canvas.
		/// </summary>
		public double X
		{
			get { return _positionX; }
			set
			{
				// Negative coordinates are clamped rather than rejected. For example, X = -12.5
				// stores 0.0 and raises the change only if X was not already 0.
				if (value < 0)
				{
					value = 0.0;
				}

				// double.Equals is used instead of != so that NaN compares equal to NaN. Setting
				// NaN twice therefore raises only one event.
				if (!value.Equals(_positionX))
				{
					ChangeProperty(ref _positionX, _blockPositionXChanged, value);
					Owner.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets a block's Y position on the canvas.
		/// </summary>
		public double Y
		{
			get { return _positionY; }
			set
			{
				if (value < 0)
				{
					value = 0.0;
				}

				if (!value.Equals(_positionY))
				{
					ChangeProperty(ref _positionY, _blockPositionYChanged, value);
					Owner.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets a unique identifier for this block.
		/// </summary>
		/// <remarks>
		/// This is not the block's instance identifier (unless this block is the only
		/// instance of a type).
		///
		/// To get the instance id, call <c>Owner.GetIDForReferencedBlock(block)</c>.
		/// </remarks>
		public Guid Id
		{
			get
			{
				return _blockId;
			}
		}

		/// <summary>
		/// Gets the design time object model that this design time block belongs to.
		/// </summary>
		public IDesignTimeWorkflowModel Owner
		{
			get
			{
				return _owner;
			}
		}

		/// <summary>
		/// Gets the block type which defines the block's runtime behavior.
		/// </summary>
		public IBlockType Type
		{
			get
			{
				return _blockType;
			}
		}

		/// <summary>
		/// Gets the design-time block's ports.
		/// </summary>
		public ReadOnlyCollection<IDesignTimePort> Ports
		{
			get
			{
				return _designTimePortsReadOnly;
			}
		}

		/// <summary>
		/// Gets the design-time block's properties.
		/// </summary>
		public ReadOnlyCollection<IDesignTimeBlockProperty> Properties
		{
			get
			{
				return _designTimePropertiesReadOnly;
			}
		}

		/// <summary>
		/// Gets the design-time block's interchangeable inputs.
		/// </summary>
		public ReadOnlyCollection<IDesignTimeInterchangeableInput> InterchangeableInputs
		{
			get
			{
				return _interchangeableInputsReadOnly;
			}
		}

		/// <summary>
		/// Gets an object that one may use to securly lock the design time block from changes.
		/// </summary>
		public object SecurityToken
		{
			get
			{
				return _securityToken;
			}
		}

		/// <summary>
		/// The tab GUID that this block was on when being edited.
		/// </summary>
		public Guid ShowTab
		{
			get
			{
				return _showTab;
			}
			set
			{
				// No event and no dirty flag are raised, so a tab change alone does not mark the
				// model as modified.
				_showTab = value;
			}
		}

		/// <summary>
		/// Gets a flag indicating if the block is loading from a persistent block.
		/// </summary>
		public bool IsLoading
		{
			get { return _isLoading; }
			private set { _isLoading = value; }
		}
		
		/// <summary>
        /// Gets or sets a flag that if true, indicates that the last time the block was tried to Calculated, it failed.
        /// </summary>
        public bool CalculationFailed
        {
            get { return _calculationFailed; }
            set
            {
				if (_calculationFailed != value)
				{
					ChangeProperty(ref _calculationFailed, _calculationFailedChanged, value);
                }
            }
        }

		/// <summary>
		/// Gets a flag indicating whether property, port, and interchangeable ports changes are updating.
		/// </summary>
		/// <remarks>
		/// If designers are changing multiple properties and do not want listeners reacting to each change,
		/// they may call <see cref="BeginUpdate"/>. Remember to call <see cref="EndUpdate"/> afterwards.
		/// </remarks>
		protected bool IsUpdating
		{
			get { return _isUpdating; }
			private set { _isUpdating = value; }
		}
		
		#endregion Public Properties
		#region Events

		/// <summary>
		/// Indicates that the <see cref="CalculationFailed"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<bool>> CalculationFailedChanged
		{
			// Lock-free add: the combined delegate is stored only when the field still holds the
			// handler it was built from; otherwise the loop retries with the fresh value.
			// Concurrent adds and removes are therefore never lost. Every accessor below follows
			// the same pattern.
			add
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _calculationFailedChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _calculationFailedChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _calculationFailedChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _calculationFailedChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="DisplayName"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _displayNameChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _displayNameChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _displayNameChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _displayNameChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="ScheduleMode"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>> ScheduleModeChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>> storedHandler;
				EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>> wasStored;
				do
				{
					storedHandler = _scheduleModeChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _scheduleModeChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>> storedHandler;
				EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>> wasStored;
				do
				{
					storedHandler = _scheduleModeChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _scheduleModeChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="Identifier"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<string>> IdentifierChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _identifierChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _identifierChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _identifierChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _identifierChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}
		
		/// <summary>
		/// Indicates that the <see cref="TargetId"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<string>> TargetIdChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _targetIdChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _targetIdChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _targetIdChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _targetIdChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="HardwareId"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<string>> HardwareIdChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _hardwareIdChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _hardwareIdChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _hardwareIdChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _hardwareIdChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="TargetDisplayName"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<string>> TargetDisplayNameChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _targetDisplayNameChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _targetDisplayNameChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<string>> storedHandler;
				EventHandler<ValueChangedEventArgs<string>> wasStored;
				do
				{
					storedHandler = _targetDisplayNameChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<string>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _targetDisplayNameChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}
		
		/// <summary>
		/// Indicates that the <see cref="CollaborationInstance"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<Guid>> CollaborationInstanceChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<Guid>> storedHandler;
				EventHandler<ValueChangedEventArgs<Guid>> wasStored;
				do
				{
					storedHandler = _collaborationInstanceChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<Guid>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _collaborationInstanceChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<Guid>> storedHandler;
				EventHandler<ValueChangedEventArgs<Guid>> wasStored;
				do
				{
					storedHandler = _collaborationInstanceChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<Guid>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _collaborationInstanceChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="IsValid"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<bool>> IsValidChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _isValidChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _isValidChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _isValidChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _isValidChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="IsTargetValid"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<bool>> IsTargetValidChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _isTargetValidChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _isTargetValidChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _isTargetValidChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _isTargetValidChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="X"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<double>> BlockPositionXChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<double>> storedHandler;
				EventHandler<ValueChangedEventArgs<double>> wasStored;
				do
				{
					storedHandler = _blockPositionXChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<double>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _blockPositionXChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<double>> storedHandler;
				EventHandler<ValueChangedEventArgs<double>> wasStored;
				do
				{
					storedHandler = _blockPositionXChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<double>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _blockPositionXChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the <see cref="Y"/> property has changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<double>> BlockPositionYChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<double>> storedHandler;
				EventHandler<ValueChangedEventArgs<double>> wasStored;
				do
				{
					storedHandler = _blockPositionYChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<double>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _blockPositionYChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<double>> storedHandler;
				EventHandler<ValueChangedEventArgs<double>> wasStored;
				do
				{
					storedHandler = _blockPositionYChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<double>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _blockPositionYChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the "Ports" collection has changed.
		/// </summary>
		public event NotifyCollectionChangedEventHandler PortsChanged
		{
			add
			{
				NotifyCollectionChangedEventHandler storedHandler;
				NotifyCollectionChangedEventHandler wasStored;
				do
				{
					storedHandler = _portsChanged;
					var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _portsChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				NotifyCollectionChangedEventHandler storedHandler;
				NotifyCollectionChangedEventHandler wasStored;
				do
				{
					storedHandler = _portsChanged;
					var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _portsChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the "Properties" collection has changed.
		/// </summary>
		public event NotifyCollectionChangedEventHandler PropertiesChanged
		{
			add
			{
				NotifyCollectionChangedEventHandler storedHandler;
				NotifyCollectionChangedEventHandler wasStored;
				do
				{
					storedHandler = _propertiesChanged;
					var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _propertiesChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				NotifyCollectionChangedEventHandler storedHandler;
				NotifyCollectionChangedEventHandler wasStored;
				do
				{
					storedHandler = _propertiesChanged;
					var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _propertiesChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Indicates that the "InterchangeableInputs" collection has changed.
		/// </summary>
		public event NotifyCollectionChangedEventHandler InterchangeableInputsChanged
		{
			add
			{
				NotifyCollectionChangedEventHandler storedHandler;
				NotifyCollectionChangedEventHandler wasStored;
				do
				{
					storedHandler = _interchangeableInputsChanged;
					var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _interchangeableInputsChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				NotifyCollectionChangedEventHandler storedHandler;
				NotifyCollectionChangedEventHandler wasStored;
				do
				{
					storedHandler = _interchangeableInputsChanged;
					var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _interchangeableInputsChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="IsUpdating"/> is changed.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<bool>> UpdateTransactionChanged
		{
			add
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _updateTransactionChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Combine(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _updateTransactionChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
			remove
			{
				EventHandler<ValueChangedEventArgs<bool>> storedHandler;
				EventHandler<ValueChangedEventArgs<bool>> wasStored;
				do
				{
					storedHandler = _updateTransactionChanged;
					var newHandler = (EventHandler<ValueChangedEventArgs<bool>>)Delegate.Remove(storedHandler, value);
					wasStored = System.Threading.Interlocked.CompareExchange(ref _updateTransactionChanged, newHandler, storedHandler);
				}
				while (wasStored != storedHandler);
			}
		}

		#endregion Events
		#region Public Methods
		
		/// <summary>
		/// Loads the values of this block from a persistent block.
		/// </summary>
		/// <param name="source">The source from which to load the block.</param>
		/// <param name="logTarget">Log object to use for logging any errors. This defaults to <see cref="IDesignTimeWorkflowModel.Log"/> if not set.</param>
		/// <param name="withoutTargetId">If true, will not load TargetId.</param>
		/// <returns>Returns true if successful, else false.</returns>
		public bool LoadPersistentBlock(IPersistentWorkflowBlock source, log4net.ILog logTarget = null, bool withoutTargetId = false)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			if (logTarget == null)
			{
				logTarget = this.Owner.Log;
			}

			// This flag is true only while this method runs. The finally block at 1298 clears it
			// on every path that enters the second try, including the early returns inside it.
			_isLoading = true;
			try
			{
				OnPreBlockLoading(source);
			}
			catch (Exception ex)
			{
				// When the saved display name is empty, the type's display name is used in the
				// log, matching what line 1086 would apply.
				logTarget.Error(string.Format(
					"An exception occurred while attempting to load the Block.\n\tBlockType: {0}\n\tDisplayName: {1}\n\tGUID: {2}\n\tException: {3}",
					source.Type,
					string.IsNullOrEmpty(source.DisplayName) ? this.Type.DisplayName : source.DisplayName,
					this.Id, ex.Message), ex);
				return false;
			}


			try
			{
				// An empty or null saved name falls back to the block type's display name, so a
				// block never loads with an empty title.
				this.DisplayName = string.IsNullOrEmpty(source.DisplayName) ? this.Type.DisplayName : source.DisplayName;
				this.Identifier = source.Type;

				#region Properties
				// The outer loop walks the block's properties and the inner loop walks the saved
				// ones. Every saved entry whose identifier matches is applied, so a duplicate
				// saved identifier loads twice and the last one wins.
				for (int i = 0; i < this.Properties.Count; i++)
				{
					for (int j = 0; j < source.Properties.Count; j++)
					{
						if (this.Properties[i].Identifier != source.Properties[j].Identifier)
						{
							continue;
						}
						// When loading without the target id, the property that holds it is skipped.
						if (withoutTargetId && this.Properties[i].Descriptor == ScriptingBlockPropertyManager.TargetId)
						{
							continue;
						}
						var sourceProp = source.Properties[j];
						// The property is looked up again by identifier instead of using
						// Properties[i], because the lookup also covers properties held by
						// interchangeable inputs.
						var targetProp = this.FindPropertyByIdentifier(sourceProp.Identifier);

						if (targetProp == null)
						{
							logTarget.Error(String.Format(
								"While attempting to load a model file, a property value was found that does not correspond to a property on the block.\n\tPropertyIdentifier: {0}\n\tBlockId: {1} ", sourceProp.Identifier, this.Id));
							return false;
						}

						// Properties whose descriptor is marked not serializable keep their
						// current value even when the file holds one.
						if (targetProp.Descriptor.HasAttribute(BlockPropertyPropertyNotSerializableAttribute.AttributeID))
						{
							continue;
						}

						// Data types are compared by name only. A saved name that matches none of
						// the descriptor's DataTypes fails the whole load.
						if (sourceProp.ValueType != targetProp.CurrentDataType.Name)
						{
							//type has changed between versions. If one of the supported data types has the saved name,
							//switch to it and load anyway.
							bool dataTypeFound = false;
							if (targetProp.Descriptor.DataTypes != null)
							{
								for (int dtIndex = 0; dtIndex < targetProp.Descriptor.DataTypes.Length; dtIndex++)
								{
									//look through supported data types for one with a name that matches the source type
									if (targetProp.Descriptor.DataTypes[dtIndex].Name == sourceProp.ValueType)
									{
										//found a supported data types with a matching name, attempt to load anyway!
										dataTypeFound = true;
										// Setting CurrentDataType can go through
										// SetPropertyDataType, which swaps in a new property
										// instance, so the old reference would be stale.
										targetProp.CurrentDataType = targetProp.Descriptor.DataTypes[dtIndex];
										//changing the data type may replace the property, so look it up again
										targetProp = this.FindPropertyByIdentifier(sourceProp.Identifier);
										break;
									}
								}
							}

							if (dataTypeFound == false)
							{
								logTarget.ErrorFormat(string.Format("Overwriting the data type of block property {0} in block id: {1} with value of type {2}. The dataType was expected to be of type {3} and the programer decided it should not be changed.",
									targetProp.DisplayName, this.Id, sourceProp.ValueType, targetProp.CurrentDataType.Name));

								return false;
							}
						}

						bool success;

						// A derived block may take over loading of this one property. When it
						// reports failure, the whole block load fails; when it succeeds, the
						// standard LoadPersistentValue is skipped.
						if (this.OnOverridePropertyLoading(sourceProp, targetProp, out success))
						{
							if (success)
							{
								OnPropertyLoaded(targetProp, sourceProp);
								continue;
							}
							else
							{
								logTarget.Error(String.Format(
									"An exception occurred while attempting to load a model file, the block property could not be loaded.\n\tPropertyIdentifier: {0}\n\tBlockId: {1} ", sourceProp.Identifier, this.Id));
								return false;
							}
						}

						if (targetProp.LoadPersistentValue(sourceProp))
						{
							OnPropertyLoaded(targetProp, sourceProp);
							continue;
						}
						else
						{
							logTarget.Error(String.Format(
								"An exception occurred while attempting to load a model file, the block property could not be loaded.\n\tPropertyIdentifier: {0}\n\tBlockId: {1} ", sourceProp.Identifier, this.Id));
							return false;
						}
					}
				}

				OnPropertiesLoaded(source.Properties);

				#endregion Properties
				#region Interchangeable Inputs

				// Needs to be processed before persistent ports so that any connectors to input
				// ports can be correctly restored.
				// A interchangeable input is an input can be used to replace the port.

				List<IDesignTimeInterchangeableInput> postProcessInterchangeableInputs = new List<IDesignTimeInterchangeableInput>(this.InterchangeableInputs);

				for (int i = 0; i < postProcessInterchangeableInputs.Count; i++)
				{
					IDesignTimeInterchangeableInput boolProp = postProcessInterchangeableInputs[i];
					IPersistentWorkflowInterchangeableInput sourceInput = null;

					for (int j = 0; j < source.InterchangeableInputs.Count; j++)
					{
						IPersistentWorkflowInterchangeableInput temp = source.InterchangeableInputs[j];

						// A saved input is matched by its port identifier when it was saved as a
						// port, otherwise by its property identifier. An entry with neither is not
						// handled here.
						string tempValue = (temp.Port != null) ? temp.Port.Identifier : temp.Property.Identifier;
						if (boolProp.Identifier == tempValue)
						{
							sourceInput = source.InterchangeableInputs[j];
							break;
						}
					}

					// A block input with no saved counterpart keeps its constructed defaults and
					// is not an error.
					if (sourceInput != null && postProcessInterchangeableInputs[i].LoadPersistentInput(sourceInput, this, logTarget) == false)
					{
						logTarget.Error(String.Format(
							"An exception occurred while attempting to load a model file, the block interchangeable input could not be loaded.\n\tBlock Identifier: {0}\n\tBlock Display Name: {1}\n\tBlockId: {2} ", Identifier, DisplayName, Id));
						return false;
					}
				}

				// Since we're supposed to load inputs before ports, this will
				// force connectors to reconnect from interchangeable ports after they
				// initialize.
				SetInterchangeableInputs(postProcessInterchangeableInputs, true);

				OnInterchangeableInputsLoaded(source.InterchangeableInputs);

				#endregion Interchangeable Inputs
				#region Ports

				// Every port visited by the first pass is recorded, whether or not a saved port
				// matched it.
				HashSet<IDesignTimePort> loadedPorts = new HashSet<IDesignTimePort>();
				for (int i = 0; i < Ports.Count; i++)
				{
					IDesignTimePort port = Ports[i];
					IPersistentWorkflowPort sourcePersistentPort = null;

					// This is added before the match, so a port without saved data still counts as
					// handled in this pass.
					loadedPorts.Add(port);

					for (int j = 0; j < source.Ports.Count; j++)
					{
						if (port.Identifier == source.Ports[j].Identifier)
						{
							sourcePersistentPort = source.Ports[j];
							break;
						}
					}

					// A port with no saved counterpart is skipped in this pass. In the second pass
					// below, LoadPersistentPort is called for a port with null.
					if (sourcePersistentPort != null && port.LoadPersistentPort(sourcePersistentPort, logTarget) == false)
					{
						logTarget.Error(String.Format(
							"An exception occurred while attempting to load a model file, the block port could not be loaded.\n\tBlock Identifier: {0}\n\tBlock Display Name: {1}\n\tBlock GUID: {2}\n\tPort Identifier: {3}", Identifier, DisplayName, Id, port.DisplayName));
						return false;
					}
				}

				OnPortsLoaded(source.Ports);

				#endregion Ports

				OnBlockLoaded();

				// Load ports that were not loaded above, so that their default values are initialized.
				if (this.Ports.Count > loadedPorts.Count)
				{
					for (int i = 0; i < Ports.Count; i++)
					{
						IDesignTimePort port = Ports[i];
						if (!loadedPorts.Contains(port))
						{
							// Port wasn't already loaded in last step
							IPersistentWorkflowPort sourcePersistentPort = null;

							for (int j = 0; j < source.Ports.Count; j++)
							{
								if (port.Identifier == source.Ports[j].Identifier)
								{
									sourcePersistentPort = source.Ports[j];
									break;
								}
							}
							if (sourcePersistentPort == null)
							{
								logTarget.Warn(String.Format(
								"LoadPersistentBlock() could not find a PersistentWorkflow port matching Port with identifier {3}. Loading port with null PersistentWorkflowPort." +
								"\n\tBlockIdentifier: {0}\n\tBlockDisplayName: {1}\n\tBlockGuid: {2}",
								this.Identifier, this.DisplayName, this.Id, port.DisplayName));
							}
							// A failure here is logged as a warning and loading still returns
							// true.
							if (port.LoadPersistentPort(sourcePersistentPort, logTarget) == false)
							{
								// Use warn here instead of error, as this is just to get more data TO raise through test suites, and not indicate a problem. 
								logTarget.Warn(String.Format(
								"While attempting to initialize a port after a data type mismatch to attempt to reload default values, an exception occurred while attempting to load a model file, the block port could not be loaded." +
								"\n\tPortIdentifier: {3} \n\tBlockIdentifier: {0}\n\tBlockDisplayName: {1}\n\tBlockGuid: {2}",
								this.Identifier, this.DisplayName, this.Id, port.DisplayName));
							}
						}
					}
				}
				return true;
			}
			finally
			{
				_isLoading = false;
			}
		}

		/// <summary>
		/// Locates a property via the provided <paramref name="descriptor"/>.
		/// </summary>
		/// <param name="descriptor">The descriptor used to find the block property/</param>
		/// <returns>Returns the design time block property or null if no matching identifier was found.</returns>
		public IDesignTimeBlockProperty GetProperty(BlockPropertyDescriptor descriptor)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			IDesignTimeBlockProperty returnValue = null;
			for (int i = 0; i < _designTimeProperties.Count; i++)
			{
				if (_designTimeProperties[i].Descriptor.Equals(descriptor))
				{
					returnValue = _designTimeProperties[i];
					break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Gets a property from the block's properties by their descriptor. Syntax sugar for the function
		/// <see cref="DesignTimeBlock.GetProperty(BlockPropertyDescriptor)"/> to make the static type change appropriately.
		/// </summary>
		/// <typeparam name="TDesignTimeValueType">The design time value type associated with the descriptor.</typeparam>
		/// <typeparam name="TRuntimeValueType">The runtime value type associated with the descriptor.</typeparam>
		/// <param name="descriptor">The descriptor used to look up the property.</param>
		/// <returns>Returns the block's property or null if said property couldn't be found.</returns>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		public IDesignTimeBlockProperty<TDesignTimeValueType> GetProperty<TDesignTimeValueType, TRuntimeValueType>(BlockPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var uncastResult = this.GetProperty((BlockPropertyDescriptor)descriptor);
			// The result is null when the property exists but is not of the requested generic
			// type, and GetPropertyValue then throws ArgumentException.
			return uncastResult as IDesignTimeBlockProperty<TDesignTimeValueType>;
		}

		/// <summary>
		/// Gets the value of a property by using a descriptor. Syntax sugar function to make the value return the correct static type.
		/// </summary>
		/// <typeparam name="TDesignTimeValueType">The design time value type associated with the descriptor.</typeparam>
		/// <typeparam name="TRuntimeValueType">The runtime value type associated with the descriptor.</typeparam>
		/// <param name="descriptor">The descriptor used to look up the property.</param>
		/// <returns>Returns the design time value of the property.</returns>
		public TDesignTimeValueType GetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(BlockPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var prop = this.GetProperty<TDesignTimeValueType, TRuntimeValueType>(descriptor);

			if (prop == null)
			{
				// A missing property throws here instead of returning a default value.
				throw new ArgumentException("Attempt to get property value by a descriptor that doesn't exist on the block.");
			}

			return prop.Value;
		}

		/// <summary>
		/// Sets the value of a property by using a descriptor. Syntax sugar function to make the passed in value have the correct static type.
		/// </summary>
		/// <typeparam name="TDesignTimeValueType">The design time value type associated with the descriptor.</typeparam>
		/// <typeparam name="TRuntimeValueType">The runtime value type associated with the descriptor.</typeparam>
		/// <param name="descriptor">The descriptor used to look up the property.</param>
		/// <param name="value">The value to set.</param>
		public void SetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(BlockPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TDesignTimeValueType value)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var prop = this.GetProperty<TDesignTimeValueType, TRuntimeValueType>(descriptor);

			if (prop == null)
			{
				throw new ArgumentException("Attempt to set property value by a descriptor that doesn't exist on the block.");
			}

			prop.Value = value;
		}

		/// <summary>
		/// Gets a reference to the port or interchangeable port with the matching identifier.
		/// </summary>
		/// <param name="identifier">The string identifier to match.</param>
		/// <returns>The port with the matching identifier, or null if no port found.</returns>
		public IDesignTimePort FindPortByIdentifier(string identifier)
		{
			int portIndx;
			return FindPortByIdentifier(identifier, out portIndx);
		}

		/// <summary>
		/// Gets a reference to the port or interchangeable port with the matching identifier.
		/// </summary>
		/// <param name="identifier">The string identifier to match.</param>
		/// <param name="portIndex">Index of the interchangeable input holding the found port, or -1.</param>
		/// <returns>The port with the matching identifier, or null if no port found.</returns>
		public IDesignTimePort FindPortByIdentifier(string identifier, out int portIndex)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			// portIndex is set only when the port is found inside an interchangeable input. A port
			// found in Ports, or no port at all, leaves it at -1.
			portIndex = -1;
			IDesignTimePort foundPort = null;

			for (int i = 0; i < Ports.Count; i++)
			{
				var port = Ports[i];
				if (port.Identifier == identifier)
				{
					foundPort = port;
					break;
				}
			}

			if (foundPort == null)
			{
				for (int i = 0; i < InterchangeableInputs.Count; i++)
				{
					var input = InterchangeableInputs[i];
					if (input.CurrentContentType == InterchangeableInputType.Port)
					{
						// For interchangeable inputs the input's own identifier is matched, not
						// the identifier of the port it holds.
						if (input.Identifier == identifier)
						{
							var port = (IDesignTimePort)input.CurrentContent;
							foundPort = port;
							portIndex = i;
							break;
						}
					}
				}
			}

			return foundPort;
		}

		/// <summary>
		/// Gets a reference to the interchangeable input or interchangeable input as a property with the matching identifier.
		/// </summary>
		/// <param name="identifier">The string identifier to match.</param>
		/// <param name="foundPropertyIndex">The index of the found property in the Property collection, if found. -1 if it was not found.</param>
		/// <param name="foundInterchangeableIndex">The index of the found property in the Interchangeable Inputs collection, if found. -1 if it was not found.</param>
		/// <returns>The interchangeable input as a property with the matching identifier, or null if no property found.</returns>
		/// <remarks>In general, if your block doesn't have interchangeable properties, you don't need to use the
		/// index parameters as the parameterless call (meaning just the identifier parameter) will be sufficient.</remarks>
		public IDesignTimeBlockProperty FindPropertyByIdentifier(string identifier, out int foundPropertyIndex, out int foundInterchangeableIndex)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			foundPropertyIndex = -1;
			foundInterchangeableIndex = -1;

			IDesignTimeBlockProperty foundProperty = null;

			for (int i = 0; i < _designTimeProperties.Count; i++)
			{
				// Descriptor.Identifier.Equals throws NullReferenceException if a descriptor has a
				// null identifier. Matching here is case-sensitive and ordinal.
				if (_designTimeProperties[i].Descriptor.Identifier.Equals(identifier))
				{
					foundProperty = _designTimeProperties[i];
					foundPropertyIndex = i;
					break;
				}
			}

			if (foundProperty == null)
			{
				for (int i = 0; i < InterchangeableInputs.Count; i++)
				{
					IDesignTimeInterchangeableInput input = InterchangeableInputs[i];
					// Inputs currently holding a port are skipped even if their identifier
					// matches.
					if (input.CurrentContentType == InterchangeableInputType.Property)
					{
						if (input.Identifier == identifier)
						{
							var inputAsProperty = (IDesignTimeBlockProperty)input.CurrentContent;
							foundProperty = inputAsProperty;
							foundInterchangeableIndex = i;
							break;
						}
					}
				}
			}
			return foundProperty;
		}

		/// <inheritdoc cref="FindPropertyByIdentifier(string, out int, out int)"/>
		public IDesignTimeBlockProperty FindPropertyByIdentifier(string identifier)
		{
			int notUsed;
			int notUsed2;

			return FindPropertyByIdentifier(identifier, out notUsed, out notUsed2);
		}

		/// <summary>
		/// Gets a reference to the interchangeable input with the matching identifier.
		/// </summary>
		/// <param name="identifier">The string identifier to match.</param>
		/// <returns>The interchangeable input with the matching identifier, or null if no input found.</returns>
		public IDesignTimeInterchangeableInput FindInputByIdentifier(string identifier)
		{
			int notUsed;
			return FindInputByIdentifier(identifier, out notUsed);
		}

		/// <summary>
		/// Gets a reference to the interchangeable input with the matching identifier.
		/// </summary>
		/// <param name="identifier">The string identifier to match.</param>
		/// <param name="index">The index of the found interchangeable input.</param>
		/// <returns>The interchangeable input with the matching identifier, or null if no input found.</returns>
		public IDesignTimeInterchangeableInput FindInputByIdentifier(string identifier, out int index)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			index = -1;
			IDesignTimeInterchangeableInput foundInput = null;

			for (int i = 0; i < InterchangeableInputs.Count; i++)
			{
				IDesignTimeInterchangeableInput input = InterchangeableInputs[i];

				if (input.Identifier == identifier)
				{
					foundInput = input;
					index = i;
					break;
				}
			}

			return foundInput;
		}

		/// <summary>
		/// Gets a reference to the port or interchangeable port with the matching descriptor.
		/// </summary>
		/// <param name="descriptor">The port descriptor to match.</param>
		/// <returns>The port with the matching descriptor, or null if no port found.</returns>
		public IDesignTimePort GetPort(IPortDescriptor descriptor)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			IDesignTimePort port = null;

			for (int i = 0; i < Ports.Count; i++)
			{
				var possiblePort = Ports[i];
				// Descriptors are compared by reference here.
				if (possiblePort.PortDescriptor == descriptor)
				{
					port = possiblePort;
					break;
				}
			}

			if (port == null)
			{
				for (int i = 0; i < InterchangeableInputs.Count; i++)
				{
					var input = InterchangeableInputs[i];
					if (input.CurrentContentType == InterchangeableInputType.Port)
					{
						var possiblePort = (IDesignTimePort)input.CurrentContent;
						if (possiblePort.PortDescriptor == descriptor)
						{
							port = possiblePort;
							break;
						}
					}
				}
			}

			return port;
		}

		/// <summary>
		/// Gets a reference to the interchangeable input with the provided input descriptor.
		/// </summary>
		/// <param name="descriptor">The input descriptor to match.</param>
		/// <returns>The interchangeable input with the matching descriptor, or null if no input found.</returns>
		public IDesignTimeInterchangeableInput GetInput(InterchangeableInputDescriptor descriptor)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			IDesignTimeInterchangeableInput input = null;

			// There is no break, so when several inputs match, the last one is returned.
			for (int i = 0; i < _designTimeInterchangeableInputs.Count; i++)
			{
				if (_designTimeInterchangeableInputs[i].InputDescriptor.Equals(descriptor))
				{
					input = _designTimeInterchangeableInputs[i];
				}
			}

			return input;
		}

		/// <summary>
		/// Overrides a property that was just loaded by modifying it from its saved state. Used in special cases.
		/// </summary>
		/// <param name="property">The loaded, currently design-time property.</param>
		/// <param name="savedValue">A reference to the value that was saved on disk and just loaded into the property.
		/// If left unchanged, the loaded value will remain unchanged.</param>
		public virtual void OverrideSavedPropertyValue(IDesignTimeBlockProperty property, ref string savedValue)
		{

		}

		/// <summary>
		/// Called after all elements on a model have been loaded.
		/// </summary>
		public virtual void OnParentModelLoaded()
		{

		}

		/// <summary>
		/// Tells the block to being a collection of transactions which may update ports, interchangeable inputs, and/or properties.
		/// </summary>
		/// <remarks>
		/// This signals the block that signal flags should not necessarily be updated on each port/interchangeable input/property
		/// change, and blocks may defer updates/calculations until <see cref="EndUpdate"/> is called.<para></para>
		/// If your class updates calculations during one of the changes, be sure to check <see cref="IsUpdating"/> as it will be true
		/// if you are between the BeginUpdate/EndUpdate calls.
		/// </remarks>
		public void BeginUpdate()
		{
			// This is a flag, not a counter. Nested BeginUpdate calls are not tracked, and the
			// first EndUpdate clears IsUpdating. Each call notifies listeners even when the value
			// was already set; the old value is reported as the negation of the new one.
			IsUpdating = true;
			_updateTransactionChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!IsUpdating, IsUpdating));
		}

		/// <summary>
		/// Tells the block it should end the collection of transactions by setting IsUpdating to false.
		/// </summary>
		public void EndUpdate()
		{
			IsUpdating = false;
			_updateTransactionChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!IsUpdating, IsUpdating));
		}

		/// <summary>
		/// Replaces a property, or the interchangeable input holding it, with one that uses <paramref name="newDataType"/>.
		/// </summary>
		/// <param name="property">The property we are replacing the data type for.</param>
		/// <param name="newDataType">The new data type.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		public void SetPropertyDataType(IDesignTimeBlockProperty property, IBlockDataType newDataType)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			// Reference lookup comes first. When that fails, the property is matched by identifier
			// so that a stale reference still finds its slot.
			int propIndx = this._designTimeProperties.IndexOf(property);
			if (propIndx < 0)
			{
				propIndx = this._designTimeProperties.FindIndex(prop => prop.Identifier == property.Identifier);
			}

			// This is the index of the interchangeable input currently holding this exact property
			// instance, or -1.
			var interchangeableIndx = this._designTimeInterchangeableInputs.FindIndex(input => input.CurrentContent == property);
			// A null descriptor result means the conversion is not possible, and nothing changes.
			var newDescriptor = newDataType.CreateConvertedDescriptor(property.Descriptor);

			if (newDescriptor != null)
			{
				// Replace the property with one of the new data type.
				if (propIndx != -1)
				{
					var oldProp = this._designTimeProperties[propIndx];
					// A new property instance is created with default values. Only the display
					// name is carried over, so callers that need the old value must restore it, as
					// LoadPersistentBlock does by loading afterward.
					var newProp = newDescriptor.CreateDesignTimeInstance(this);
					newProp.DisplayName = oldProp.DisplayName;
					this._designTimeProperties[propIndx] = newProp;
					this.OnPropertyDataTypeChanged(newProp);
					this._propertiesChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, this._designTimeProperties[propIndx], oldProp));
				}
				else if (interchangeableIndx != -1)
				{
					// Replace the interchangeableInput with it's new type.
					var oldInterchangeable = this._designTimeInterchangeableInputs[interchangeableIndx];
					// The new input keeps the old port descriptor and content type and only swaps
					// the property descriptor.
					var newInterchangeableDescriptor = new InterchangeableInputDescriptor(oldInterchangeable.InputDescriptor.PortDescriptor, newDescriptor, oldInterchangeable.CurrentContentType);
					var newInputProperty = newInterchangeableDescriptor.CreateDesignTimeInterchangeableInput(this, oldInterchangeable.CurrentContentType);
					this._designTimeInterchangeableInputs[interchangeableIndx] = newInputProperty;
					// The new input is expected to hold a property after the swap, since this cast
					// does not check.
					this.OnPropertyDataTypeChanged((IDesignTimeBlockProperty)newInputProperty.CurrentContent);
					if (this._owner.SilentUpdate == false)
					{
						this._interchangeableInputsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, this._designTimeInterchangeableInputs[interchangeableIndx], oldInterchangeable));
					}
				}
			}
		}

		#endregion Public Methods
		#region Protected Methods, Properties, And Event Triggers

		/// <summary>
		/// Override this method to provide different handling for individual properties loaded from a file.
		/// </summary>
		/// <param name="source">The persistent source from which the property was loaded.</param>
		/// <param name="target">The target that should receive the new value.</param>
		/// <param name="success">Out. Set this to true if property load was successful.</param>
		/// <returns>
		/// Return true only if overridden the loading of the property. If this method returns
		/// false, standard property loading will continue.
		/// </returns>
		protected virtual bool OnOverridePropertyLoading(IPersistentWorkflowProperty source, IDesignTimeBlockProperty target, out bool success)
		{
			// By default the method declines the override, so the standard load runs. The success
			// value is ignored when the method returns false.
			success = true;
			return false;
		}

		/// <summary>
		/// Override this method to provide special handling for a property when it is loaded.
		/// </summary>
		/// <param name="property">The target that should receive the new value.</param>
		/// <param name="persistentProperty">The new property value.</param>
		protected virtual void OnPropertyLoaded(IDesignTimeBlockProperty property, IPersistentWorkflowProperty persistentProperty)
		{

		}

		/// <summary>
		/// Override this method and return true to allow the model to modify a property in
		/// its design time state.  This also allows you to modify the value in some cases.
		/// </summary>
		/// <param name="property">Property that is changing.</param>
		/// <param name="newValue">
		/// New value to change to.  Set this value to your own if you would like a pre-setter adjustment.
		/// </param>
		/// <returns>Returns true if property change should proceed, else false.</returns>
		protected virtual bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
		{
			return true;
		}

		/// <summary>
		/// Called once a IDesignTimeBlockProperty changes some value.
		/// </summary>
		/// <param name="property">The property that changed.</param>
		protected virtual void OnPropertyChanged(IDesignTimeBlockProperty property)
		{

		}

		/// <summary>
		/// Called just before the type changes on an interchangeable input.
		/// </summary>
		/// <param name="interchangeableInput">The interchangeable input that is changing.</param>
		/// <param name="newValue">
		/// The new <see cref="InterchangeableInputType"/> enum value.
		/// </param>
		protected virtual void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, object newValue)
		{

		}

		/// <summary>
		/// Called immediately after an interchangeable input type has been switched.
		/// </summary>
		/// <param name="interchangeableInput">The interchangeable input that has changed types.</param>
		/// <param name="oldContent">The content that was stored in the interchangeable input before the type change.</param>
		protected virtual void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
		{

		}

		/// <summary>
		/// Called once a port's data type is changed.
		/// </summary>
		/// <param name="port">The port that changed data type.</param>
		protected virtual void OnPortDataTypeChanged(IDesignTimeDataPort port)
		{
			// Templates override this
		}

		/// <summary>
		/// Called once a property's data type is changed.
		/// </summary>
		/// <param name="property">The property that changed data type.</param>
		protected virtual void OnPropertyDataTypeChanged(IDesignTimeBlockProperty property)
		{
			// Templates override this
		}
		
		/// <summary>
		/// Called before loading any processes.
		/// </summary>
		/// <param name="source">The persistent design-time block loaded.</param>
		/// <remarks>
		/// Note that this is called before the block is loaded.  If you need to load the additional
		/// property information before the block is loaded, do that here.  This is typically
		/// used to deal with Dynamic Blocks.
		/// </remarks>
		protected virtual void OnPreBlockLoading(IPersistentWorkflowBlock source)
		{

		}

		/// <summary>
		/// Called after all properties have been loaded.
		/// </summary>
		/// <param name="persistentProperties">The persistent properties that were loaded from
		/// which properties were derived.</param>
		/// <remarks>
		/// Note that this is called immediately after all of the properties have been loaded, but before
		/// interchangeable inputs, ports, and the block have loaded.
		/// </remarks>
		protected virtual void OnPropertiesLoaded(IList<IPersistentWorkflowProperty> persistentProperties)
		{

		}

		/// <summary>
		/// Called after all of the block's interchangeable inputs have been loaded.
		/// </summary>
		/// <param name="persistentInputs">The persistent interchangeable inputs that
		/// interchangeable inputs were derived from.</param>
		/// <remarks>
		/// Note that this is called immediately after all of the interchangeable inputs have been loaded, but
		/// before ports and the block have loaded.
		/// </remarks>
		protected virtual void OnInterchangeableInputsLoaded(IList<IPersistentWorkflowInterchangeableInput> persistentInputs)
		{

		}

		/// <summary>
		/// Called after all of the block's ports have been loaded.
		/// </summary>
		/// <param name="persistentPorts">The persistent ports that
		/// ports were derived from.</param>
		/// <remarks>
		/// Note that this is called immediately after all of the ports have been loaded, but
		/// before the block has finished loading.
		/// </remarks>
		protected virtual void OnPortsLoaded(IList<IPersistentWorkflowPort> persistentPorts)
		{

		}

		/// <summary>
		/// Called after just after a block has been loaded.
		/// </summary>
		protected virtual void OnBlockLoaded()
		{

		}
		
		/// <summary>
		/// Override to provide notification of when the target display name has changed.
		/// </summary>
		/// <param name="oldValue">Old Value</param>
		/// <param name="newValue">New Value</param>
		protected virtual void OnTargetDisplayNameChanged(string oldValue, string newValue)
		{
			// Template functions override
		}

		/// <summary>
		/// Called after the backing field for <see cref="TargetId"/> is changed.
		/// </summary>
		/// <param name="oldTargetId">Old id value.</param>
		/// <param name="newTargetId">New id value.</param>
		protected virtual void OnTargetIdChanged(string oldTargetId, string newTargetId)
		{
			// Template functions override
		}

		/// <summary>
		/// If a target is assigned to a block, it will lock the target so only one block can use a target.
		/// This method gets called just before that happens.
		/// </summary>
		/// <param name="oldTargetId">Old target ID</param>
		/// <param name="newTargetId">New target ID</param>
		protected virtual void OnTargetIdChanging(string oldTargetId, string newTargetId)
		{

		}
		
		/// <summary>
		/// Called after a sibling is added.
		/// </summary>
		/// <param name="sibling">Sibling who was added.</param>
		protected virtual void SiblingAdded(IDesignTimeBlock sibling)
		{
			// Template functions override
		}

		/// <summary>
		/// Called after a sibling is removed.
		/// </summary>
		/// <param name="sibling">Sibling who was removed.</param>
		protected virtual void SiblingRemoved(IDesignTimeBlock sibling)
		{
			// Template functions override
		}

		/// <summary>
		/// Gets a reference to the port or interchangeable port with the matching descriptor identifier.
		/// </summary>
		/// <param name="identifier">The string identifier to match.</param>
		/// <returns>The port with the matching identifier, or null if no port found.</returns>
		protected IDesignTimePort GetPort(string identifier)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			IDesignTimePort foundPort = null;

			for (int i = 0; i < Ports.Count; i++)
			{
				var port = Ports[i];
				// This matches the port descriptor's identifier, not the port's own identifier as
				// FindPortByIdentifier does.
				if (port.PortDescriptor.Identifier == identifier)
				{
					foundPort = port;
					break;
				}
			}

			if (foundPort == null)
			{
				for (int i = 0; i < InterchangeableInputs.Count; i++)
				{
					var input = InterchangeableInputs[i];
					if (input.CurrentContentType == InterchangeableInputType.Port)
					{
						var port = (IDesignTimePort)input.CurrentContent;
						if (port.PortDescriptor.Identifier == identifier)
						{
							foundPort = port;
							break;
						}
					}
				}
			}

			return foundPort;
		}

		/// <summary>
		/// Gets a reference to the interchangeable input with the matching identifier.
		/// </summary>
		/// <param name="identifier">The string identifier to match.</param>
		/// <returns>The interchangeable input with the matching identifier, or null if no input found.</returns>
		protected IDesignTimeInterchangeableInput GetInput(string identifier)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			IDesignTimeInterchangeableInput foundInput = null;

			// There is no break, so the last input with a matching identifier wins.
			for (int i = 0; i < _designTimeInterchangeableInputs.Count; i++)
			{
				var input = _designTimeInterchangeableInputs[i];

				if (input.InputDescriptor.Identifier == identifier)
				{
					foundInput = input;
				}
			}

			return foundInput;
		}

		/// <summary>
		/// Method that will be called before actually removing a block. Allows the block to disconnect anything connected
		/// without confirming with the user.
		/// </summary>
		protected virtual void OnPreDestroy()
		{
			// Template functions overwrite this.
		}

		/// <summary>
		/// Called when the block is removed.
		/// </summary>
		protected virtual void OnDestroy()
		{
			// Template functions overwrite this.
		}

		/// <summary>
		/// Creates a list of design time ports specified by a list of design-time port descriptors.
		/// </summary>
		/// <param name="portDescriptors">A list of design-time ports used to create the list.</param>
		/// <returns>A list of design time ports.</returns>
		protected List<IDesignTimePort> CreateDesignTimePorts(IList<IPortDescriptor> portDescriptors)
		{
			// In the constructor the destroyed flag is still false, so these checks never fire
			// there.
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var returnValue = new List<IDesignTimePort>();

			for (int i = 0, ct = portDescriptors.Count; i < ct; i++)
			{
				// The block passes itself as owner before its derived constructor has run.
				returnValue.Add(portDescriptors[i].CreateDesignTimePort(this));
			}

			return returnValue;
		}

		/// <summary>
		/// Creates a list of design time properties specified by a list of design-time property descriptors.
		/// </summary>
		/// <param name="propertyDescriptors">A list of design-time property descriptors used to create the list.</param>
		/// <returns>A list of design time properties.</returns>
		protected List<IDesignTimeBlockProperty> CreateDesignTimeProperties(IList<BlockPropertyDescriptor> propertyDescriptors)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var returnValue = new List<IDesignTimeBlockProperty>();

			for (int i = 0, ct = propertyDescriptors.Count; i < ct; i++)
			{
				returnValue.Add(propertyDescriptors[i].CreateDesignTimeInstance(this));
			}

			return returnValue;
		}

		/// <summary>
		/// Creates design time input objects from a list of <paramref name="interchangeableInputDescriptors"/>.
		/// </summary>
		/// <param name="interchangeableInputDescriptors">A list of descriptors.</param>
		/// <returns>A list of design time inputs.</returns>
		protected List<IDesignTimeInterchangeableInput> CreateDesignTimeInterchangableInputs(IList<InterchangeableInputDescriptor> interchangeableInputDescriptors)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var returnValue = new List<IDesignTimeInterchangeableInput>();

			for (int i = 0, ct = interchangeableInputDescriptors.Count; i < ct; i++)
			{
				returnValue.Add(interchangeableInputDescriptors[i].CreateDesignTimeInterchangeableInput(this, interchangeableInputDescriptors[i].InitialType));
			}

			return returnValue;
		}

		/// <summary>
		/// Sets the collection of ports specified by <paramref name="newPorts"/>.
		/// </summary>
		/// <param name="newPorts">The list to replace the current list of ports.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		/// <remarks>
		/// Ports not in the new list will disconnect. All signal flags will be removed from ports no
		/// longer in the list. Notifications of the DataTypeChanged event from ports will stay connected
		/// for reused ports, but will disconnect for removed ports.
		/// </remarks>
		protected void SetPorts(IList<IDesignTimePort> newPorts)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			// If the new list holds the same port instances in the same order, the method returns
			// without disconnecting ports and without raising an event.
			if (_designTimePorts.Count == newPorts.Count)
			{
				bool areSame = true;
				for (int i = 0, ct = _designTimePorts.Count; i < ct; i++)
				{
					if (_designTimePorts[i] != newPorts[i])
					{
						areSame = false;
						break;
					}
				}

				if (areSame)
				{
					// Nothing to do.
					return;
				}
			}

			for (int i = 0; i < _designTimePorts.Count; i++)
			{
				var port = _designTimePorts[i];

				// Ports kept in the new list stay connected and keep their signal flags.
				if (!newPorts.Contains(port))
				{
					port.Disconnect();

					// Clean up any signal flags that may exist on the block.
					var flags = port.SignalFlags.ToList();

					foreach (var signalFlag in flags)
					{
						port.RemoveSignalFlag(signalFlag);
					}
				}

				// Every old data port is unsubscribed, including kept ones. The loop at 2139
				// subscribes them again, leaving exactly one subscription per port.
				if (port is IDesignTimeDataPort asDataPort)
				{
					asDataPort.DataTypeChanged -= DataPortDataTypeChanged;
				}
			}

			var oldItemsTemp = new List<IDesignTimePort>(this._designTimePorts);
			this._designTimePorts.Clear();
			this._designTimePorts.AddRange(newPorts);

			for (int i = 0; i < _designTimePorts.Count; i++)
			{
				if (_designTimePorts[i] is IDesignTimeDataPort asDataPort)
				{
					asDataPort.DataTypeChanged += DataPortDataTypeChanged;
				}
			}

			// The backing list is updated even when the owner is in silent update; only the
			// notification is suppressed. This applies to every collection helper below.
			if (!Owner.SilentUpdate)
			{
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new List<IDesignTimePort>(newPorts), oldItemsTemp));
			}
		}

		/// <summary>
		/// Adds a collection of ports specified by <paramref name="newPorts"/> to the
		/// collection of ports.
		/// </summary>
		/// <param name="newPorts">The list to add to the current list of ports.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void AddPorts(IList<IDesignTimePort> newPorts)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var index = this._designTimePorts.Count;
			this._designTimePorts.AddRange(newPorts);
			// Only the appended range is subscribed, so ports already present are not subscribed
			// twice.
			for (int i = index; i < _designTimePorts.Count; i++)
			{
				if (_designTimePorts[i] is IDesignTimeDataPort asDataPort)
				{
					asDataPort.DataTypeChanged += DataPortDataTypeChanged;
				}
			}

			if (!Owner.SilentUpdate)
			{
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IDesignTimePort>(newPorts)));
			}
		}

		/// <summary>
		/// Inserts a port at the specified index.
		/// </summary>
		/// <param name="index">Index to insert at. If index is greater than port count (Count-1), it will throw an exception.</param>
		/// <param name="newPort">New port to insert.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void InsertPort(int index, IDesignTimePort newPort)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			// An index equal to Count is rejected, so this method cannot append to the end;
			// AddPorts does that. The call also throws on an empty port list.
			if (index < 0 || index >= _designTimePorts.Count)
			{
				throw new IndexOutOfRangeException();
			}

			this._designTimePorts.Insert(index, newPort);

			if (newPort is IDesignTimeDataPort asDataPort)
			{
				asDataPort.DataTypeChanged += DataPortDataTypeChanged;
			}

			if (!Owner.SilentUpdate)
			{
				// The Add notification carries no index, so listeners learn which port was added
				// but not where.
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IDesignTimePort>() { newPort }));
			}
		}
		
		/// <summary>
		/// Inserts a port at the specified index.
		/// </summary>
		/// <param name="index">Index to insert at. If index is greater than port count (Count-1), it will throw an exception.</param>
		/// <param name="newPorts">List of ports to insert.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void InsertPorts(int index, IList<IDesignTimePort> newPorts)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			if (index < 0 || index >= _designTimePorts.Count)
			{
				throw new IndexOutOfRangeException();
			}

			this._designTimePorts.InsertRange(index, newPorts);

			for (int i = 0; i < newPorts.Count; i++)
			{
				if (newPorts[i] is IDesignTimeDataPort asDataPort)
				{
					asDataPort.DataTypeChanged += DataPortDataTypeChanged;
				}
			}

			if (!Owner.SilentUpdate)
			{
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IDesignTimePort>(newPorts)));
			}
		}

		/// <summary>
		/// Removes a collection of ports.
		/// </summary>
		/// <param name="ports">The collection of ports to remove.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		/// <remarks>
		/// Signal flags of removed out ports are removed from the model. Ports will be disconnected and
		/// DataTypeChanged notification will be disconnected for removed ports.
		/// </remarks>
		protected void RemovePorts(IList<IDesignTimePort> ports)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var removedPorts = new List<IDesignTimePort>();

			for (int i = 0; i < ports.Count; i++)
			{
				var port = ports[i];
				// The index is looked up again for each port because every removal shifts later
				// indices. Ports not on the block are skipped silently and are not reported.
				var currentIndex = this._designTimePorts.IndexOf(port);
				if (currentIndex != -1)
				{
					// Unlike SetPorts, signal flags are removed through the owner (see RemovePort)
					// rather than through the port.
					RemovePort(port, currentIndex, removedPorts);
				}
			}

			if (!Owner.SilentUpdate)
			{
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedPorts));
			}
		}

		/// <summary>
		/// Removes a number of ports starting at <paramref name="startIndex"/>.
		/// </summary>
		/// <param name="startIndex">The beginning index from which the removal will take place.</param>
		/// <param name="count">The number of ports that will be removed.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		/// <remarks>
		/// Signal flags of removed out ports are removed from the model. Ports will be disconnected and
		/// DataTypeChanged notification will be disconnected for removed ports.
		/// </remarks>
		protected void RemovePorts(int startIndex, int count)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var removedPorts = new List<IDesignTimePort>();
			// startIndex stays fixed because each removal shifts the next port into that slot. For
			// example, start 2 and count 3 removes the ports originally at 2, 3 and 4. A count
			// past the end stops at the last port, and zero or a negative count removes nothing
			// but still raises an empty Remove notification.
			while (count > 0)
			{
				if (startIndex >= this._designTimePorts.Count)
				{
					break;
				}

				IDesignTimePort designTimePort = this._designTimePorts[startIndex];
				RemovePort(designTimePort, startIndex, removedPorts);
				count--;
			}

			if (!Owner.SilentUpdate)
			{
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedPorts));
			}
		}

		/// <summary>
		/// Swaps the position of design time ports in the block.
		/// </summary>
		/// <param name="fromIndex">The index of the item being bumped up and swapped.</param>
		/// <param name="toIndex">The index being moved to.</param>
		/// <returns>True if they were swapped successfully, else false.</returns>
		protected bool SwapPortPosition(int fromIndex, int toIndex)
		{
			// Any rejected move returns false without throwing.
			if (fromIndex == toIndex)
			{
				return false;
			}

			if (fromIndex >= _designTimePorts.Count || fromIndex < 0)
			{
				return false;
			}

			if (toIndex >= _designTimePorts.Count || toIndex < 0)
			{
				return false;
			}

			var wasPort = _designTimePorts[fromIndex];
			if (wasPort == null)
			{
				return false;
			}

			// This is a move, not a swap. For example, [A,B,C,D] moving from 0 to 2 gives
			// [B,C,A,D]. No PortsChanged event is raised, so listeners must be refreshed by the
			// caller.
			_designTimePorts.RemoveAt(fromIndex);
			_designTimePorts.Insert(toIndex, wasPort);

			return true;
		}

		/// <summary>
		/// Sorts the list of ports ordinally by their identifier.
		/// </summary>
		protected void SortPortsByIdentifier()
		{
			// Ordinal comparison gives a culture-independent order. List.Sort is not stable, and
			// no change event is raised.
			this._designTimePorts.Sort((x, y) => string.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));
		}

		/// <summary>
		/// Changes the order of all ports by the order of the input list. Other operations use the backing list, so we
		/// for efficiency provide the backing list's buffered collection observable events to mitigate UI layer updates.
		/// </summary>
		/// <param name="newPortOrder">The new list of design time ports.</param>
		protected void ChangePortOrder(IList<IDesignTimePort> newPortOrder)
		{
			// The new order must be a permutation of ports owned by this block: same count, owner
			// is this block, and no duplicates. Ports are checked by owner, not by membership in
			// the current list.
			if (newPortOrder.Count != this._designTimePorts.Count)
			{
				throw new ArgumentException("An exception was thrown while attempting to update port order.\n\tPorts must have the same number as in the block's port array.", "newPortOrder");
			}

			for (int i = 0; i < newPortOrder.Count; ++i)
			{
				if (newPortOrder[i].Owner != this)
				{
					throw new ArgumentException(string.Format("An exception was thrown while attempting to update port order.\n\tPorts in target collection must be owned by this block.\n\tPort Index: {0}", i), "newPortOrder");
				}
			}

			// Distinct uses default equality, so this catches the same port instance listed twice.
			if (newPortOrder.Distinct().Count() != newPortOrder.Count)
			{
				throw new ArgumentException("An exception was thrown while attempting to update port order.\n\tThere may not be duplicate ports.", "newPortOrder");
			}

			var oldItemsTemp = new List<IDesignTimePort>(this._designTimePorts);
			this._designTimePorts.Clear();

			// Listeners get Remove of all old ports followed by Add of all ports, not a Move. No
			// ports are disconnected and subscriptions stay as they are.
			if (!Owner.SilentUpdate)
			{
				// Remove all of the ports that will be placed back later.
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItemsTemp));
			}

			this._designTimePorts.AddRange(newPortOrder);

			if (!Owner.SilentUpdate)
			{
				// The live backing list is passed, so a listener that stores the event's item list
				// sees later changes to it.
				this._portsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this._designTimePorts));
			}
		}

		/// <summary>
		/// Sets the interchangeable inputs to a new collection specified by <paramref name="newInterchangeableInputs"/>
		/// </summary>
		/// <param name="newInterchangeableInputs">New collection to replace the old interchangeable inputs.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		/// <remarks>
		/// Ports owned by interchangeable inputs that are no longer in the collection will be disconnected.
		/// DataTypeChanged stays connected for ports of reused inputs and is disconnected for removed ones.
		/// </remarks>
		protected void SetInterchangeableInputs(IList<IDesignTimeInterchangeableInput> newInterchangeableInputs)
		{
			SetInterchangeableInputs(newInterchangeableInputs, false);
		}

		/// <summary>
		/// Adds a collection of interchangeable inputs specified by <paramref name="newInterchangeableInputs"/> to the
		/// collection of interchangeable inputs.
		/// </summary>
		/// <param name="newInterchangeableInputs">The list to add to the current list of interchangeable inputs.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void AddInterchangeableInputs(IList<IDesignTimeInterchangeableInput> newInterchangeableInputs)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var count = this._designTimeInterchangeableInputs.Count;
			this._designTimeInterchangeableInputs.AddRange(newInterchangeableInputs);
			// Only the appended inputs holding data ports are subscribed.
			for (int i = count; i < _designTimeInterchangeableInputs.Count; i++)
			{
				var input = _designTimeInterchangeableInputs[i];
				if (input.CurrentContentType == InterchangeableInputType.Port)
				{
					if (input.CurrentContent is IDesignTimeDataPort port)
					{
						port.DataTypeChanged += DataPortDataTypeChanged;
					}
				}
			}

			if (!Owner.SilentUpdate)
			{
				this._interchangeableInputsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IDesignTimeInterchangeableInput>(newInterchangeableInputs)));
			}
		}

		/// <summary>
		/// Removes a collection of interchangeable inputs.
		/// </summary>
		/// <param name="interchangeableInputs">The collection of interchangeable inputs to remove.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void RemoveInterchangeableInputs(IList<IDesignTimeInterchangeableInput> interchangeableInputs)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var removedPorts = new List<IDesignTimeInterchangeableInput>();

			for (int i = 0; i < interchangeableInputs.Count; i++)
			{
				IDesignTimeInterchangeableInput current = interchangeableInputs[i];
				// The index is looked up again for each input because removals shift later
				// indices. Inputs not on the block are skipped and are not reported.
				var currentIndex = this._designTimeInterchangeableInputs.IndexOf(current);
				if (currentIndex != -1)
				{
					// The port is unsubscribed before being disconnected, so no data-type change
					// triggered by the disconnect reaches OnPortDataTypeChanged.
					if (current.CurrentContentType == InterchangeableInputType.Port)
					{
						var port = (IDesignTimePort)current.CurrentContent;
						if (port is IDesignTimeDataPort asDataPort)
						{
							asDataPort.DataTypeChanged -= DataPortDataTypeChanged;
						}
						port.Disconnect();
					}

					this._designTimeInterchangeableInputs.RemoveAt(currentIndex);
					removedPorts.Add(current);
				}
			}

			if (!Owner.SilentUpdate)
			{
				this._interchangeableInputsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedPorts));
			}
		}

		/// <summary>
		/// Removes a number of interchangeable inputs starting at <paramref name="startIndex"/>.
		/// </summary>
		/// <param name="startIndex">The beginning index from which the removal will take place.</param>
		/// <param name="count">The number of interchangeable inputs that will be removed.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		/// <remarks>
		/// All ports owned by the interchangeable inputs will also be disconnected. In addition
		/// the DataTypeChanged handler will be disconnected from the port if it is a IDesignTimeDataPort.
		/// </remarks>
		protected void RemoveInterchangeableInputs(int startIndex, int count)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var removedInterchangeableInputs = new List<IDesignTimeInterchangeableInput>();
			// startIndex stays fixed as later inputs shift down into it; the stop rules match
			// RemovePorts(int, int).
			while (count > 0)
			{
				if (startIndex >= this._designTimeInterchangeableInputs.Count)
				{
					break;
				}

				IDesignTimeInterchangeableInput input = this._designTimeInterchangeableInputs[startIndex];
				if (input.CurrentContentType == InterchangeableInputType.Port)
				{
					var port = (IDesignTimePort)input.CurrentContent;
					if (port is IDesignTimeDataPort asDataPort)
					{
						asDataPort.DataTypeChanged -= DataPortDataTypeChanged;
					}
					port.Disconnect();
				}

				removedInterchangeableInputs.Add(input);
				this._designTimeInterchangeableInputs.RemoveAt(startIndex);
				count--;
			}

			if (!Owner.SilentUpdate)
			{
				this._interchangeableInputsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedInterchangeableInputs));
			}
		}

		/// <summary>
		/// Changes the order of all inputs by the order of the input list. Other operations use the backing list, so we
		/// for efficiency provide the backing list's buffered collection observable events to mitigate UI layer updates.
		/// </summary>
		/// <param name="newInputOrder">The new list of design time interchangeable inputs.</param>
		protected void ChangeInterchangeableInputOrder(IList<IDesignTimeInterchangeableInput> newInputOrder)
		{
			// The same permutation rules as ChangePortOrder apply. The exceptions name
			// "inputOrder" as the parameter.
			if (newInputOrder.Count != this._designTimeInterchangeableInputs.Count)
			{
				throw new ArgumentException("An exception was thrown while attempting to update interchangeable input order.\n\tInputs must have the same number as in the block's input array.", "inputOrder");
			}

			for (int i = 0; i < newInputOrder.Count; ++i)
			{
				if (newInputOrder[i].Owner != this)
				{
					throw new ArgumentException(string.Format("An exception was thrown while attempting to update interchangeable input order.\n\tInputs in target collection must be owned by this block.\n\tInput Index: {0}", i), "inputOrder");
				}
			}

			if (newInputOrder.Distinct().Count() != newInputOrder.Count)
			{
				throw new ArgumentException("An exception was thrown while attempting to update interchangeable input order.\n\tThere may not be duplicate inputs.", "inputOrder");
			}

			var oldInputsTemp = new List<IDesignTimeInterchangeableInput>(this._designTimeInterchangeableInputs);
			this._designTimeInterchangeableInputs.Clear();

			if (!Owner.SilentUpdate)
			{
				// Remove all of the inputs that will be placed back later.
				this._interchangeableInputsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldInputsTemp));
			}

			this._designTimeInterchangeableInputs.AddRange(newInputOrder);

			if (!Owner.SilentUpdate)
			{
				this._interchangeableInputsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this._designTimeInterchangeableInputs));
			}
		}

		/// <summary>
		/// Sets the collection of properties specified by <paramref name="newProperties"/>.
		/// </summary>
		/// <param name="newProperties">The list to replace the current list of properties.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void SetProperties(IList<IDesignTimeBlockProperty> newProperties)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			// The same instances in the same order cause an early return with no event. Properties
			// need no unsubscribe here because the block does not subscribe to them.
			if (_designTimeProperties.Count == newProperties.Count)
			{
				bool areSame = true;
				for (int i = 0, ct = _designTimeProperties.Count; i < ct; i++)
				{
					if (_designTimeProperties[i] != newProperties[i])
					{
						areSame = false;
						break;
					}
				}

				if (areSame)
				{
					// Nothing to do.
					return;
				}
			}

			var oldItemsTemp = new List<IDesignTimeBlockProperty>(_designTimeProperties);

			this._designTimeProperties.Clear();
			this._designTimeProperties.AddRange(newProperties);

			if (!Owner.SilentUpdate)
			{
				this._propertiesChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new List<IDesignTimeBlockProperty>(newProperties), oldItemsTemp));
			}
		}

		/// <summary>
		/// Adds a collection of properties specified by <paramref name="newProperties"/> to the
		/// collection of properties.
		/// </summary>
		/// <param name="newProperties">The list to add to the current list of properties.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void AddProperties(IList<IDesignTimeBlockProperty> newProperties)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			// Properties are appended without a duplicate check, so a property already present
			// would appear twice and the identifier lookups would return the first one.
			this._designTimeProperties.AddRange(newProperties);

			if (!Owner.SilentUpdate)
			{
				this._propertiesChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IDesignTimeBlockProperty>(newProperties)));
			}
		}

		/// <summary>
		/// Changes a value from one value to another, and signals a notification event.
		/// </summary>
		/// <typeparam name="TValueType">The type of the value we are changing.</typeparam>
		/// <param name="target">A reference to the value we are changing.</param>
		/// <param name="handler">The handler that indicates the property is changing.</param>
		/// <param name="newValue">The new value for target.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		/// <remarks>
		/// Derived classes should use this function when changing the backing variable of a
		/// property.
		/// </remarks>
		protected void ChangeProperty<TValueType>(ref TValueType target, EventHandler<ValueChangedEventArgs<TValueType>> handler, TValueType newValue)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			// There is no equality check here. Every call stores the value and notifies listeners,
			// so the public setters compare before calling. The value is stored even during silent
			// update; only the event is skipped.
			TValueType oldValue = target;
			target = newValue;

			if (!Owner.SilentUpdate && handler != null)
			{
				handler(this, new ValueChangedEventArgs<TValueType>(oldValue, newValue));
			}
		}

		/// <summary>
		/// Removes a number of properties starting at <paramref name="startIndex"/>.
		/// </summary>
		/// <param name="startIndex">The beginning index from which the removal will take place.</param>
		/// <param name="count">The number of properties that will be removed.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void RemoveProperties(int startIndex, int count)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			var removedProperties = new List<IDesignTimeBlockProperty>();
			// startIndex stays fixed as later properties shift down, so a count past the end stops
			// at the last property.
			while (count > 0)
			{
				if (startIndex >= this._designTimeProperties.Count)
				{
					break;
				}

				IDesignTimeBlockProperty current = this._designTimeProperties[startIndex];

				this._designTimeProperties.RemoveAt(startIndex);
				removedProperties.Add(current);

				count--;
			}

			if (!Owner.SilentUpdate)
			{
				this._propertiesChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedProperties));
			}
		}

		/// <summary>
		/// Removes the properties in the list specified.
		/// </summary>
		/// <param name="propertiesToRemove">The list of properties to remove.</param>
		/// <exception cref="System.InvalidOperationException">Thrown if the block has already been destroyed.</exception>
		protected void RemoveProperties(IList<IDesignTimeBlockProperty> propertiesToRemove)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			for (int i = 0; i < propertiesToRemove.Count; i++)
			{
				// Properties not on the block are ignored by Remove, yet the notification still
				// lists every requested property.
				this._designTimeProperties.Remove(propertiesToRemove[i]);
			}

			if (!Owner.SilentUpdate)
			{
				this._propertiesChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<IDesignTimeBlockProperty>(propertiesToRemove)));
			}
		}

		#endregion Protected Methods, Properties, And Event Triggers
		#region Private Methods

		/// <summary>
		/// Called by the owner to allow for cleanup before being destroyed.
		/// </summary>
		internal void NotifyPreDestroy()
		{
			OnPreDestroy();
		}

		/// <summary>
		/// Called by the owner when the block is being destroyed.
		/// </summary>
		internal void NotifyDestroy()
		{
			// Order matters: the owner subscription is removed first, then OnDestroy runs, then
			// the block is removed from the owner. The destroyed flag is set last so that
			// OnDestroy and the removal can still call members that check it.
			this.Owner.SiblingsForTargetChanged -= SiblingsForTargetChanged;
			OnDestroy();

			this.Owner.RemoveDesignTimeBlock(this);
			this._isDestroyed = true;
		}

		/// <summary>
		/// The caller supplies an index that must point at current. The data port is unsubscribed
		/// before the disconnect so that its data-type events no longer reach this block.
		/// </summary>
		private void RemovePort(IDesignTimePort current, int currentIndex, List<IDesignTimePort> removedPorts)
		{
			if (current is IDesignTimeDataPort asDataPort)
			{
				asDataPort.DataTypeChanged -= DataPortDataTypeChanged;
			}

			current.Disconnect();

			// If it is an out port, notify the model that the port is being removed and that
			// any signal flags from the port should be cleaned up.
			if (current.Direction == PortDirection.Out)
			{
				for (int j = 0; j < current.SignalFlags.Count; j++)
				{
					Owner.RemoveSignalFlag(current.SignalFlags[j]);
				}
			}

			this._designTimePorts.RemoveAt(currentIndex);
			removedPorts.Add(current);
		}

		/// <summary>
		/// Both public SetInterchangeableInputs and the load path come here. With setRegardless
		/// true, the same-list shortcut is skipped, so the Replace notification is raised and every
		/// port's DataTypeChanged subscription is rebuilt even when the list is unchanged.
		/// </summary>
		private void SetInterchangeableInputs(IList<IDesignTimeInterchangeableInput> newInterchangeableInputs, bool setRegardless)
		{
			if (this._isDestroyed)
			{
				throw new InvalidOperationException("Attempt to use a design time block after it was destroyed.");
			}

			if (this._designTimeInterchangeableInputs.Count == newInterchangeableInputs.Count && !setRegardless)
			{
				bool areSame = true;
				for (int i = 0, ct = this._designTimeInterchangeableInputs.Count; i < ct; i++)
				{
					if (this._designTimeInterchangeableInputs[i] != newInterchangeableInputs[i])
					{
						areSame = false;
						break;
					}
				}

				if (areSame)
				{
					// Nothing to do.
					return;
				}
			}

			// Every old input's data port is unsubscribed, including inputs that stay. The loop at
			// 2824 subscribes all new inputs again, so a reused port ends up with exactly one
			// subscription.
			for (int i = 0; i < this._designTimeInterchangeableInputs.Count; i++)
			{
				var input = this._designTimeInterchangeableInputs[i];

				// Contains uses the list's equality. Only inputs absent from the new list are
				// disconnected; reused inputs keep their connections.
				if (!newInterchangeableInputs.Contains(input))
				{
					// we are removing this input port from list of possible input.
					// we need to disconnect it IF it is connected to a port.
					if (input.CurrentContentType == InterchangeableInputType.Port)
					{
						((IDesignTimePort)input.CurrentContent).Disconnect();
					}
				}

				if (input.CurrentContent is IDesignTimeDataPort asDataPort)
				{
					asDataPort.DataTypeChanged -= DataPortDataTypeChanged;
				}
			}

			// The old items are copied before Clear so the Replace notification can report them.
			var oldItemsTemp = new List<IDesignTimeInterchangeableInput>(this._designTimeInterchangeableInputs);
			this._designTimeInterchangeableInputs.Clear();
			this._designTimeInterchangeableInputs.AddRange(newInterchangeableInputs);

			for (int i = 0; i < _designTimeInterchangeableInputs.Count; i++)
			{
				var input = this._designTimeInterchangeableInputs[i];

				if (input.CurrentContent is IDesignTimeDataPort asDataPort)
				{
					asDataPort.DataTypeChanged += DataPortDataTypeChanged;
				}
			}

			if (!Owner.SilentUpdate)
			{
				this._interchangeableInputsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new List<IDesignTimeInterchangeableInput>(newInterchangeableInputs), oldItemsTemp));
			}
		}
		#endregion Private Methods
		#region Helper Classes

		bool IDesignTimeBlockChangeHandler.OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
		{
			return this.OnPropertyIsChanging(property, ref newValue);
		}

		void IDesignTimeBlockChangeHandler.OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			this.OnPropertyChanged(property);
		}

		/// <summary>
		/// The old port content is unsubscribed before the input switches away from it, and line
		/// 2868 subscribes the new content once the switch is done. This keeps exactly one
		/// subscription for whatever port the input holds. Port content must be a data port, or the
		/// cast throws.
		/// </summary>
		void IDesignTimeBlockChangeHandler.OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, InterchangeableInputType newValue)
		{
			if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
			{
				var port = (IDesignTimeDataPort)interchangeableInput.CurrentContent;
				port.DataTypeChanged -= DataPortDataTypeChanged;
			}

			OnInterchangeableInputTypeIsChanging(interchangeableInput, newValue);
		}

		void IDesignTimeBlockChangeHandler.OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
		{
			if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
			{
				var port = (IDesignTimeDataPort)interchangeableInput.CurrentContent;
				port.DataTypeChanged += DataPortDataTypeChanged;
			}

			OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
		}

		private void DataPortDataTypeChanged(object sender, ValueChangedEventArgs<IBlockDataType> e)
		{
			// The sender is cast directly, so this handler must only be attached to data ports.
			OnPortDataTypeChanged((IDesignTimeDataPort)sender);
		}

		private void SiblingsForTargetChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Blocks without a target never receive sibling callbacks.
			if (!string.IsNullOrEmpty(TargetId))
			{
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					// Only the first item of the change is examined, so an owner raising a
					// multi-item Add or Remove reports just one sibling. Siblings must match both
					// target id and block type.
					var newSibling = (IDesignTimeBlock)e.NewItems[0];

					if (newSibling.TargetId == this.TargetId && newSibling.Type == this.Type)
					{
						SiblingAdded(newSibling);
					}
				}
				else if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					var oldSibling = (IDesignTimeBlock)e.OldItems[0];

					if (oldSibling.TargetId == this.TargetId && oldSibling.Type == this.Type)
					{
						SiblingRemoved(oldSibling);
					}
				}
			}
		}

		#endregion Helper Classes
	}
}
