using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Base.Collections;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model;

/// <summary>
///   Represents the model with block properties
/// </summary>
public abstract class DesignTimeBlockProperty : InterchangeableInputContent, IDesignTimeBlockProperty, IDesignTimeDataTypeChangable
{
	private readonly IBlockDataType dataType;
	private readonly IDesignTimeWorkflowModel workflowKey;
	private readonly ObservableRangeCollection<object> designTimeChoices;
	private bool useChoicesDropdown = false;
	private readonly BlockPropertyDescriptor descriptor;
	private bool canUnsetValue = true;
	private bool areAvailableValuesUsed = false;

	/// <summary>
	///   Occurs when the property value is about to change
	/// </summary>
	public event EventHandler<DesignTimeBlockPropertyChangingEventArgs> PropertyChanging;

	/// <summary>
	///   Occurs when the property value is changed
	/// </summary>
	public event EventHandler<DesignTimeBlockPropertyEventArgs> PropertyChanged;

	/// <summary>
	///   Occurs when the property data type changes
	/// </summary>
	public event EventHandler<ValueChangedEventArgs<IBlockDataType>> DataTypeChanged;

	/// <summary>
	///   Occurs when the property can display a different value
	/// </summary>
	public event EventHandler DisplayValueChanged;

	/// <summary>
	///   Initializes a new instance of the DesignTimeBlockProperty class
	/// </summary>
	protected DesignTimeBlockProperty(BlockPropertyDescriptor propertyDescriptor, IDesignTimeBlock owner)
		: base(owner, propertyDescriptor.Identifier, propertyDescriptor.DisplayName)
	{
		this.workflowKey = owner.Owner;
		this.descriptor = propertyDescriptor;
		this.dataType = propertyDescriptor.Type;
		this.designTimeChoices = new ObservableRangeCollection<object>();
		this.AvailableValues = new ReadOnlyObservableCollection<object>(designTimeChoices);
	}

	/// <summary>
	///   Gets the BlockPropertyDescriptor of the property
	/// </summary>
	public BlockPropertyDescriptor Descriptor
	{
		get {return this.descriptor;}
	}

	/// <summary>
	///   Gets or sets the value
	/// </summary>
	public object Value
	{
		get { return this.GetValue(); }
		set { this.SetValue(value); }
	}

	/// <summary>
	///   Gets or sets the current data type of the property
	/// </summary>
	public IBlockDataType CurrentDataType
	{
		get
		{
			return this.dataType;
		}
		set
		{
			// Only a type listed in Descriptor.DataTypes is accepted, compared by reference. Any
			// other value, or the current one, is ignored silently with no event.
			if (value != this.dataType)
			{
				for (int i = 0; i < this.Descriptor.DataTypes.Length; i++)
				{
					IBlockDataType blockDataType = this.Descriptor.DataTypes[i];
					if (blockDataType == value)
					{
						IBlockDataType changedOldValue = this.dataType;
						// The owning block applies the switch before DataTypeChanged fires, so
						// handlers see the owner already updated.
						this.Owner.SetPropertyDataType(this, value);
						this.DataTypeChanged?.Invoke(this, new ValueChangedEventArgs<IBlockDataType>(changedOldValue, value));
						break;
					}
				}
			}
		}
	}

	/// <summary>
	///   Gets a collection of available values
	/// </summary>
	public ReadOnlyObservableCollection<object> AvailableValues
	{
		get;
	}

	/// <summary>
	///   Gets a value indicating whether or not <see cref="AvailableValues"/> is specific for the current design time block.
	/// </summary>
	/// <value>A value indicating whether or not the available values are specific for this design time block.</value>
	public bool AreAvailableValuesUsed
	{
		get
		{
			return this.areAvailableValuesUsed;
		}
		private set
		{
			this.areAvailableValuesUsed = value;
		}
	}

	/// <summary>
	///   Gets or sets a value indicating whether or not the current data type can unset the value (is not required).
	/// </summary>
	public bool CanUnsetValue
	{
		get
		{
			return this.canUnsetValue;
		}
		set
		{
			this.canUnsetValue = value;
		}
	}

	/// <summary>
	///   Gets or sets a value indicating whether or not the value can be edited as text.
	/// </summary>
	public bool CanEditText
	{
		get
		{
			// True only when block-specific choices exist, the flag written by the setter is set,
			// and the current type is Unknown. Setting the property alone does not make it true.
			return this.AreAvailableValuesUsed && this.useChoicesDropdown && this.CurrentDataType == BlockDataTypes.Unknown;
		}
		set
		{
			this.useChoicesDropdown = value;
		}
	}

	IBlockDataType[] IDesignTimeDataTypeChangable.AvailableDataTypes
	{
		get
		{
			return this.Descriptor.DataTypes;
		}
	}

	/// <summary>
	///   Resets the property value to its default state
	/// </summary>
	public void ResetToInitialValue()
	{
		this.SetValue(this.Descriptor.GetInitialValue());
	}

	/// <summary>
	///   Notifies that the display value of the property has changed
	/// </summary>
	public void NotifyPotentialDisplayValueChanged()
	{
		this.DisplayValueChanged?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	///   Gets the property value
	/// </summary>
	public abstract object GetValue();

	/// <summary>
	///   Sets the property value
	/// </summary>
	public abstract void SetValue(object value);

	/// <summary>
	///   Loads a value from a persistent source
	/// </summary>
	public abstract bool LoadPersistentValue(IPersistentWorkflowProperty source);

	/// <summary>
	///   Gets the display value of the property
	/// </summary>
	public abstract string GetTextValue();

	/// <summary>
	///   Fires the property changing event
	/// </summary>
	protected void FirePropertyChanging(object newValue)
	{
		// Both change events are suppressed while the workflow model is in silent update.
		if (!this.workflowKey.SilentUpdate)
		{
			// This.Value still returns the old value here, because the new value is stored only
			// after this event in the typed setter.
			this.PropertyChanging?.Invoke(this, new DesignTimeBlockPropertyChangingEventArgs(this, this.Value, newValue));
		}
	}

	/// <summary>
	///   Fires the property changed event
	/// </summary>
	protected void FirePropertyChanged()
	{
		if (!this.workflowKey.SilentUpdate)
		{
			this.PropertyChanged?.Invoke(this, new DesignTimeBlockPropertyEventArgs(this));
		}
	}

	/// <summary>
	///   Sets the available values
	/// </summary>
	/// <param name="availableValues">A collection of available values</param>
	protected void SetAvailableValues(IList<object> availableValues)
	{
		// This flag is set once and is never cleared, even when an empty list is passed.
		this.AreAvailableValuesUsed = true;
		this.designTimeChoices.ReplaceRange(availableValues);
	}
}

/// <summary>
///   Extension of DesignTimeBlockProperty
/// </summary>
/// <typeparam name="TDesignTimeValueType">Type of the property</typeparam>
public abstract class DesignTimeBlockProperty<TDesignTimeValueType> : DesignTimeBlockProperty, IDesignTimeBlockProperty<TDesignTimeValueType>
{
	private readonly ObservableRangeCollection<TDesignTimeValueType> availableValues;
	private TDesignTimeValueType value;

	/// <summary>
	///   Initializes a new instance of the DesignTimeBlockProperty of type TDesignTimeValueType
	/// </summary>
	protected DesignTimeBlockProperty(BlockPropertyDescriptor propertyDescriptor, IDesignTimeBlock owner, TDesignTimeValueType initialValue)
		: base(propertyDescriptor, owner)
	{
		this.availableValues = new ObservableRangeCollection<TDesignTimeValueType>();
		this.AvailableValues = new ReadOnlyObservableCollection<TDesignTimeValueType>(this.availableValues);
		this.value = initialValue;
	}

	/// <summary>
	///   Gets or sets the value
	/// </summary>
	public new TDesignTimeValueType Value
	{
		get
		{
			return this.value;
		}
		set
		{
			// Uses the overridable Equals, so subclasses can treat values as equal and skip the
			// whole change sequence.
			if (!this.Equals(this.value, value))
			{
				object newValue = value;
				// The owning block may reject the change, which returns with no events and no
				// dirty flag. It may also replace the value through newValue.
				if (!((IDesignTimeBlockChangeHandler)this.Owner).OnPropertyIsChanging(this, ref newValue))
					return;
				// The order is fixed: the hook and the changing event run while the old value is
				// still stored, then the value is assigned, then the changed hook, the block
				// notification, the changed event and the dirty flag follow.
				this.OnValueChanging();
				this.FirePropertyChanging(newValue);
				if (!this.Equals(newValue, value))
				{
					// A replacement from the validator is cast back to the property type, so it
					// must be a TDesignTimeValueType. Otherwise an InvalidCastException is thrown
					// after the changing event has already fired.
					this.value = (TDesignTimeValueType)newValue;
				}
				else
				{
					this.value = value;
				}
				this.OnValueChanged();
				((IDesignTimeBlockChangeHandler)this.Owner).OnPropertyChanged(this);
				this.FirePropertyChanged();
				// The model is marked dirty even during silent update, when the events above are
				// suppressed.
				this.Owner.Owner.IsDirty = true;
			}
		}
	}

	/// <summary>
	///   Gets a value indicating if the objects are equal.
	/// </summary>
	public virtual bool Equals(object objA, object objB)
	{
		return object.Equals(objA, objB);
	}

	/// <summary>
	///   Gets a collection of available values
	/// </summary>
	public new ReadOnlyObservableCollection<TDesignTimeValueType> AvailableValues
	{
		get;
	}

	/// <summary>
	///   Gets the value as an object
	/// </summary>
	public sealed override object GetValue()
	{
		return this.value;
	}

	/// <summary>
	///   Sets the value as an object
	/// </summary>
	public sealed override void SetValue(object value)
	{
		// The cast throws for a value of another type. For a value-type TDesignTimeValueType, null
		// throws as well.
		this.Value = (TDesignTimeValueType)value;
	}

	/// <summary>
	///   Loads a value from a persistent source
	/// </summary>
	public override bool LoadPersistentValue(IPersistentWorkflowProperty source)
	{
		return this.OnAssignPersistentValue(source);
	}

	/// <summary>
	///   Gets the display value of the property
	/// </summary>
	public sealed override string GetTextValue()
	{
		return ((IDesignTimeBlockDataType<TDesignTimeValueType>)this.CurrentDataType).GetTextValueForDesignTime(this.value);
	}

	/// <summary>
	///   Assigns the value from a persistent source
	/// </summary>
	protected virtual bool OnAssignPersistentValue(IPersistentWorkflowProperty source)
	{
		bool success;
		TDesignTimeValueType parsedValue;
		// Array types are parsed from the list of persisted values, other types from the single
		// persisted value. In both cases the descriptor's initial value is passed to the parser.
		if (typeof(TDesignTimeValueType).IsArray)
			success = ((IDesignTimeBlockArrayDataType<TDesignTimeValueType>)this.CurrentDataType).ParseTextValuesForDesignTime(source.Values, ((IDesignTimeBlockPropertyDescriptor<TDesignTimeValueType>)this.Descriptor).InitialValue, out parsedValue);
		else
			success = ((IDesignTimeBlockDataType<TDesignTimeValueType>)this.CurrentDataType).ParseTextValueForDesignTime(source.Value, ((IDesignTimeBlockPropertyDescriptor<TDesignTimeValueType>)this.Descriptor).InitialValue, out parsedValue);

		// On a failed parse the current value is left as it was and false is returned.
		if (success)
		{
			this.Value = parsedValue;
		}
		return success;
	}

	/// <summary>
	///   Called before the value changes
	/// </summary>
	protected virtual void OnValueChanging()
	{
	}

	/// <summary>
	///   Called after the value has changed
	/// </summary>
	protected virtual void OnValueChanged()
	{
	}

	internal void UpdateAvailableValues(IList<TDesignTimeValueType> availableValues)
	{
		if (availableValues != null)
		{
			// The untyped and typed choice collections are filled from the same list, so
			// AvailableValues on the base and the derived class stay in step.
			object[] objs = new object[availableValues.Count];
			for (int i = 0; i < availableValues.Count; i++)
			{
				objs[i] = availableValues[i];
			}
			this.SetAvailableValues(objs);
			this.availableValues.ReplaceRange(availableValues);
		}
		else
		{
			// Null is treated as an empty choice list, but AreAvailableValuesUsed still becomes
			// true.
			this.SetAvailableValues(new object[0]);
			this.availableValues.Clear();
		}
	}
}

/// <summary>
///   Provides information of the design-time block property
/// </summary>
public sealed class DesignTimeBlockPropertyEventArgs : EventArgs
{
	private readonly IDesignTimeBlockProperty property;

	/// <summary>
	///   Initializes a new DesignTimeBlockPropertyEventArgs object
	/// </summary>
	public DesignTimeBlockPropertyEventArgs(IDesignTimeBlockProperty property)
	{
		this.property = property;
	}

	/// <summary>
	///   Gets the IDesignTimeBlockProperty targeted by the event
	/// </summary>
	public IDesignTimeBlockProperty Property
	{
		get {return this.property;}
	}
}

/// <summary>
///   Provides information of the changing value of the property
/// </summary>
public sealed class DesignTimeBlockPropertyChangingEventArgs : EventArgs
{
	private readonly IDesignTimeBlockProperty property;
	private readonly object oldValue;
	private readonly object newValue;

	/// <summary>
	///   Initializes a new DesignTimeBlockPropertyChangingEventArgs object
	/// </summary>
	public DesignTimeBlockPropertyChangingEventArgs(IDesignTimeBlockProperty property, object oldValue, object newValue)
	{
		this.property = property;
		this.oldValue = oldValue;
		this.newValue = newValue;
	}

	/// <summary>
	///   Gets the IDesignTimeBlockProperty targeted by the event
	/// </summary>
	public IDesignTimeBlockProperty Property
	{
		get {return this.property;}
	}

	/// <summary>
	///   Gets the old property value
	/// </summary>
	public object OldValue
	{
		get {return this.oldValue;}
	}

	/// <summary>
	///   Gets the new property value
	/// </summary>
	public object NewValue
	{
		get {return this.newValue;}
	}
}
