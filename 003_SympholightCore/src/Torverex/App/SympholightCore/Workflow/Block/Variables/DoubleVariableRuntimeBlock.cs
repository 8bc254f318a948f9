/*
 * Holds a variable's value at runtime. Values come in through the input data port or the Set*
 * calls, are kept in mCurrent, and are pushed to the output data port; when set-on-load is on,
 * they are also written to the shared cache under the block's Id. On each run, RunInternal decides
 * whether to read the input port, whether to wait on upstream blocks, and which store, restore,
 * reset or clear action to queue. Property and port callbacks keep mCurrent, mSetOnLoad,
 * mIsFirstRun and the port references in step, most of them through QueueAction. The Get*Api
 * helpers read cached values back, convert them by their stored type name, and return null on any
 * failure.
 */
using System;
using System.Collections.Generic;

using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Workflow;

using SympholightCore.AppConfiguration;
using SympholightCore.Cache.ValueBlock;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

using SympholightCore.Workflow.Engine;
using System.Globalization;

namespace Torverex.App.SympholightCore.Workflow.Block.Variables
{
	sealed class DoubleVariableRuntimeBlock : VariableRuntimeBlock, IValueRuntimeBlock
	{
		/// <summary>
		/// Cache received from the factory; entries are keyed by this block's Id.
		/// </summary>
		readonly ValueBlockEditableCache mCache;
		RuntimeDataPort mDataPort = null;
		RuntimeDataPort mInDataPort = null;
		/// <summary>
		/// Last accepted value, written through queued actions; pushed when the input port does not
		/// supply a value.
		/// </summary>
		object mCurrent;
		/// <summary>
		/// When true, every value RunInternal pushes is also written to the cache.
		/// </summary>
		bool mSetOnLoad;
		/// <summary>
		/// Non-null after the input port reports pending upstream blocks; while it is set,
		/// OnCurrentValueChanged ignores all values.
		/// </summary>
		List<RuntimeBlock> mWaitingForBlocks;
		/// <summary>
		/// Set when the run comes from the input port or the in port descriptor; the next push then
		/// reads the input port. It is cleared once a value reaches the output port.
		/// </summary>
		bool mCacheValues = false;
		/// <summary>
		/// Until this is true, RunInternal pushes mCurrent instead of the value read from the input
		/// port.
		/// </summary>
		bool mFirstRun = false;
		/// <summary>
		/// True while an in port exists or the startup schedule flag is on; while it is true,
		/// pushes from RunInternal update the output port only on runs through the in port
		/// descriptor.
		/// </summary>
		bool mIsFirstRun = false;

		public DoubleVariableRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid designTimeId, object eventId, WorkflowScheduleModes scheduleMode, Guid designTimeBlockId,
										   ValueBlockEditableCache cache) :
			base(owner, notifyInitialized, DoubleVariableBlock.Type, designTimeId, eventId, scheduleMode, designTimeBlockId)
		{
			mCache = cache;
			// Both ports start out resolved as double ports; OnPortCreated later swaps in
			// whichever typed port is created.
			mDataPort = GetPort<double, double>(DoubleVariableBlock.DoubleOutPortDescriptor);
			mInDataPort = GetPort<double, double>(DoubleVariableBlock.DoubleInPortDescriptor);
		}

		public String ValueType => mDataPort.DataType.RuntimeValueType.Name;

		public Type GetValueType()
		{
			return mDataPort.DataType.RuntimeValueType;
		}

		/// <summary>
		/// Every Set* overload goes through CurrentValueToPort, which writes to the input port and
		/// never directly to the output port.
		/// </summary>
		public void SetValueAsObject(object value)
		{
			CurrentValueToPort(value);
		}

		public void SetValueAsString(string value)
		{
			CurrentValueToPort(value);
		}

		public void SetValueAsBool(bool value)
		{
			CurrentValueToPort(value);
		}

		public void SetValueAsLong(long value)
		{
			CurrentValueToPort(value);
		}

		public void SetValueAsDouble(double value)
		{
			CurrentValueToPort(value);
		}
		public void SetValueAsDateTime(DateTime value)
		{
			CurrentValueToPort(value);
		}

		public object GetValueAsObject()
		{
			return mDataPort.GetCurrentValue();
		}

		public string GetValueAsString()
		{
			return mDataPort.GetTextValue();
		}

		/// <summary>
		/// Convert throws when the port value can't be converted, for example a double to DateTime.
		/// </summary>
		public bool GetValueAsBool()
		{
			return Convert.ToBoolean(mDataPort.GetCurrentValue());
		}

		public long GetValueAsLong()
		{
			return Convert.ToInt64(mDataPort.GetCurrentValue());
		}

		public double GetValueAsDouble()
		{
			return Convert.ToDouble(mDataPort.GetCurrentValue());
		}

		public DateTime GetValueAsDateTime()
		{
			return Convert.ToDateTime(mDataPort.GetCurrentValue());
		}

		/// <summary>
		/// Pushes the current or input value to the output port for ordinary triggers. Reports
		/// pending upstream blocks through waitingForBlocks. API descriptors only queue their
		/// action.
		/// </summary>
		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			waitingForBlocks = null;
			// A run through the in port descriptor or through this block's own input data port
			// forces the input port to be read below.
			var resetCache = (initiatorDescriptor == VariableFactory.InPortDescriptor);
			var localInitiator = (mInDataPort == initiator);
			if (localInitiator || resetCache)
			{
				mCacheValues = true;
			}

			// Store, restore, reset and clear triggers skip the value push entirely.
			if (initiatorDescriptor != DoubleVariableBlock.StoreValueApiDescriptor &&
				initiatorDescriptor != DoubleVariableBlock.RestoreValueApiDescriptor &&
				initiatorDescriptor != DoubleVariableBlock.ResetValueApiDescriptor &&
				initiatorDescriptor != DoubleVariableBlock.ClearStoredValueApiDescriptor)
			{
				if (mDataPort != null)
				{
					// Without a forced read, the push happens only when the triggering output
					// descriptor matches the output port's runtime type, for example
					// LongOutPortDescriptor on a long port. For DateTime, the port's current value
					// is tested instead.
					if (mCacheValues || (initiatorDescriptor == DoubleVariableBlock.BoolOutPortDescriptor && mDataPort.DataType.RuntimeValueType == typeof(bool)) ||
						(initiatorDescriptor == DoubleVariableBlock.LongOutPortDescriptor && mDataPort.DataType.RuntimeValueType == typeof(long)) ||
						(initiatorDescriptor == DoubleVariableBlock.DoubleOutPortDescriptor && mDataPort.DataType.RuntimeValueType == typeof(double)) ||
						(initiatorDescriptor == DoubleVariableBlock.StringOutPortDescriptor && mDataPort.DataType.RuntimeValueType == typeof(string)) ||
						(initiatorDescriptor == DoubleVariableBlock.DateTimeOutPortDescriptor && mDataPort.CurrentValue is DateTime))
					{
						object value = mCurrent;
						if (mCacheValues)
						{
							// The read replaces the mCurrent default. A non-null mWaitingForBlocks
							// afterwards means upstream blocks have not produced data yet.
							mInDataPort.GetValue(mInDataPort, out value, out mWaitingForBlocks);
							if (resetCache && !mFirstRun)
							{
								mFirstRun = true;
							}
						}
						if (mWaitingForBlocks == null)
						{
							// The output port is updated when no in port is marked (mIsFirstRun
							// false) or when this run came through the in port descriptor.
							var isFirstRun = (!mIsFirstRun || resetCache);
							// Example: a connected input that reads 3.5 is pushed once mFirstRun
							// is set. On the first ordinary run, or with no connection or a null
							// read, mCurrent is pushed instead and mFirstRun becomes true.
							if (mInDataPort.Connections.Count > 0 && value != null && mFirstRun)
							{
								OnCurrentValueChanged(value, mSetOnLoad, isFirstRun);
							}
							else
							{
								OnCurrentValueChanged(mCurrent, mSetOnLoad, isFirstRun);
								mFirstRun = true;
							}
						}
						else if ((mWaitingForBlocks?.Count ?? 0) > 0)
						{
							// The pending blocks are copied into a new list for the caller.
							waitingForBlocks = new List<RuntimeBlock>();
							waitingForBlocks.AddRange(mWaitingForBlocks);
						}
					}
				}
			}

			// API actions are queued, not run inline.
			if (initiatorDescriptor == DoubleVariableBlock.StoreValueApiDescriptor)
			{
				QueueAction(StoreValueApi);
			}
			else if (initiatorDescriptor == DoubleVariableBlock.RestoreValueApiDescriptor)
			{
				QueueAction(RestoreValueApi);
			}
			else if (initiatorDescriptor == DoubleVariableBlock.ResetValueApiDescriptor)
			{
				QueueAction(ResetValueApi);
			}
			else if (initiatorDescriptor == DoubleVariableBlock.ClearStoredValueApiDescriptor)
			{
				QueueAction(ClearStoredValueApi);
			}

			// Always returns true; waiting is signalled only through waitingForBlocks.
			return true;
		}

		protected override void OnPropertyCreated(RuntimeBlockProperty property)
		{
			base.OnPropertyCreated(property);

			// When the initial value property appears and override persistence is on, the cached
			// value wins; otherwise the property value is used.
			if (property.Descriptor.Identifier == VariableFactory.InitialValueProperty.Descriptor.Identifier)
			{
				object current = null;
				var readExistingValue = (BooleanRuntimeBlockProperty)GetProperty(DoubleVariableBlock.OverridePersistenceProperty.Identifier);
				if (readExistingValue.Value)
				{
					current = CurrentValueFromPort() ?? property.Value;
				}

				if (current == null)
				{
					current = property.Value;
				}

				var runtimeDataPort = GetPort(VariableFactory.InPortDescriptor);

				// With no in port, the value goes through the type check into mCurrent without
				// touching the port, and the block is scheduled. With an in port, it is only kept
				// in mCurrent for the first run.
				if (runtimeDataPort == null)
				{
					mIsFirstRun = false;
					OnCurrentValueChanged(current, false, false);
					Owner.ScheduleBlock(this);
				}
				else
				{
					mCurrent = current;
				}
			}
		}

		/// <summary>
		/// Ports may have been added or removed during the update, so mIsFirstRun is recomputed
		/// afterwards.
		/// </summary>
		protected override void OnModelUpdateEnded()
		{
			base.OnModelUpdateEnded();
			OnConnectionChanged();
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			// The startup schedule flag sets mIsFirstRun directly; turning it off schedules the
			// block, and that run then writes the output port.
			if (property.Descriptor == VariableFactory.IncludeStartupBlockScheduleProperty)
			{
				if (property.Value is bool nLoad)
				{
					mIsFirstRun = nLoad;
					if (!mIsFirstRun)
					{
						Owner.ScheduleBlock(this);
					}
				}
				else
				{
					// A non-bool value counts as false and does not schedule the block.
					mIsFirstRun = false;
				}
			}
			else
			{
				if (property.Descriptor.Identifier == VariableFactory.InitialValueProperty.Descriptor.Identifier)
				{
					QueueAction(() =>
					{
						// Once the block is initialized, the new initial value reaches the output
						// port only when mIsFirstRun is false.
						if (Initialized)
						{
							OnCurrentValueChanged(property.Value, false, !mIsFirstRun);
						}
						else
						{
							object current;
							var readExistingValue = (BooleanRuntimeBlockProperty)GetProperty(DoubleVariableBlock.OverridePersistenceProperty.Identifier);
							if (readExistingValue.Value)
							{
								current = CurrentValueFromPort() ?? property.Value;
							}
							else
							{
								current = property.Value;
							}

							// In this branch Initialized was just found false, so only mCurrent is
							// set and the port is left unchanged.
							OnCurrentValueChanged(current, false, (!mIsFirstRun && Initialized));
						}
					});
				}
				else if (property.Descriptor.Identifier == DoubleVariableBlock.SetOnLoadProperty.Identifier)
				{
					// The value is captured before queuing, so the action uses the value from the
					// time of the change; a non-bool value counts as false.
					var isSetOnLoad = property.Value as bool?;
					QueueAction(() =>
					{
						if (isSetOnLoad.HasValue)
						{
							mSetOnLoad = isSetOnLoad.Value;
						}
						else
						{
							mSetOnLoad = false;
						}
					});
				}
			}
		}

		protected override void OnPropertyRemoved(RuntimeBlockProperty property)
		{
			base.OnPropertyRemoved(property);

			// Removing the initial value clears mCurrent; removing set-on-load stops cache writes
			// from RunInternal.
			if (property.Descriptor.Identifier == VariableFactory.InitialValueProperty.Descriptor.Identifier)
			{
				QueueAction(() => mCurrent = null);
			}
			else if (property.Descriptor.Identifier == DoubleVariableBlock.SetOnLoadProperty.Identifier)
			{
				QueueAction(() => mSetOnLoad = false);
			}
		}

		protected override void OnPortCreated(RuntimePort port)
		{
			// Any typed output port becomes mDataPort and any typed input port becomes
			// mInDataPort, replacing the constructor's double ports through a queued swap.
			if (port.PortDescriptor == DoubleVariableBlock.StringOutPortDescriptor ||
				port.PortDescriptor == DoubleVariableBlock.BoolOutPortDescriptor ||
				port.PortDescriptor == DoubleVariableBlock.DoubleOutPortDescriptor ||
				port.PortDescriptor == DoubleVariableBlock.LongOutPortDescriptor ||
				port.PortDescriptor == DoubleVariableBlock.DateTimeOutPortDescriptor)
			{
				QueueAction(() => mDataPort = (RuntimeDataPort)port);
				var value = GetPort(VariableFactory.InPortDescriptor);
				// Without an in port, the block is scheduled right away.
				if (value == null)
				{
					Owner.ScheduleBlock(this);
				}
			}
			else if (port.PortDescriptor == DoubleVariableBlock.StringInPortDescriptor || port.PortDescriptor == DoubleVariableBlock.BoolInPortDescriptor ||
					 port.PortDescriptor == DoubleVariableBlock.DoubleInPortDescriptor || port.PortDescriptor == DoubleVariableBlock.LongInPortDescriptor ||
					 port.PortDescriptor == DoubleVariableBlock.DateTimeInPortDescriptor)
			{
				QueueAction(() => mInDataPort = (RuntimeDataPort)port);
				var inValue = GetPort(VariableFactory.InPortDescriptor);
				if (inValue == null)
				{
					Owner.ScheduleBlock(this);
				}
			}
		}

		protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
		{
			base.OnPortDisconnected(ownPort, targetPort);
			OnConnectionChanged();
		}

		protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
		{
			base.OnPortConnected(connection);
			OnConnectionChanged();
			// When one of the output ports is connected while mIsFirstRun is false, mCurrent is
			// pushed to the port again.
			if (connection.OutPort?.PortDescriptor == DoubleVariableBlock.DoubleOutPortDescriptor ||
				connection.OutPort?.PortDescriptor == DoubleVariableBlock.LongOutPortDescriptor ||
				connection.OutPort?.PortDescriptor == DoubleVariableBlock.BoolOutPortDescriptor ||
				connection.OutPort?.PortDescriptor == DoubleVariableBlock.StringOutPortDescriptor ||
				connection.OutPort?.PortDescriptor == DoubleVariableBlock.DateTimeOutPortDescriptor)
			{
				if (!mIsFirstRun)
					QueueAction(OnPortConnected);
			}
		}

		protected override void OnPortRemoved(RuntimePort port)
		{
			// Only the output port reference is cleared, and only if it is the removed port.
			QueueAction(() =>
			{
				if (mDataPort == port)
				{
					mDataPort = null;
				}
			});
		}

		/// <summary>
		/// mIsFirstRun follows whether the in port exists, not how many connections it has.
		/// </summary>
		void OnConnectionChanged()
		{
			var value = GetPort(VariableFactory.InPortDescriptor);
			if (value != null)
			{
				mIsFirstRun = true;
			}
			else
			{
				mIsFirstRun = false;
			}
		}

		/// <summary>
		/// All pushes pass through here. Null values are ignored, as is everything while upstream
		/// blocks are pending. A value is accepted only when its runtime type equals the port's
		/// type or the port takes object; for example, a long 5 is dropped on a double port.
		/// </summary>
		void OnCurrentValueChanged(object value, bool storeInCache, bool updatePort)
		{
			if (value == null || mWaitingForBlocks != null)
			{
				return;
			}

			if (mDataPort != null)
			{
				if (mDataPort.DataType.RuntimeValueType == value.GetType() || mDataPort.DataType.RuntimeValueType == typeof(object))
				{
					QueueAction(() => { mCurrent = value; });
					if (updatePort)
					{
						// Writing the output clears mCacheValues, so later runs fall back to
						// mCurrent until the input triggers again.
						mDataPort.SetValueFromOwner(this, value);
						mCacheValues = false;
					}
					if (storeInCache)
					{
						// The value is stored as text under Id, with the type name chosen by
						// SwitchType.
						mCache.AddDataCacheElement(Id, Convert.ToString(value), SwitchType(value, mDataPort.DataType.Name));
					}
				}
			}
		}

		/// <summary>
		/// A DateTime value on a DateTime port is recorded under the long type name; every other
		/// value keeps the port's type name.
		/// </summary>
		string SwitchType(object value, string dataType)
		{
			if (dataType == DateTimeBlockPortDataType.Type.Name && value is DateTime)
			{
				return LongBlockPortDataType.Type.Name;
			}
			return dataType;
		}

		/// <summary>
		/// Reads the cached value converted to the output port's type. The work runs inside
		/// QueueAction, so the method returns whatever the action has assigned by the time
		/// QueueAction returns, and null otherwise.
		/// </summary>
		object CurrentValueFromPort()
		{
			object currentValue = null;
			QueueAction(() =>
			{
				if (mDataPort != null)
				{
					var type = mDataPort.DataType;
					if (type == LongBlockPortDataType.LongType)
					{
						currentValue = GetValueAsLongApi();
					}
					else if (type == DoubleDataType.DoubleType)
					{
						currentValue = GetValueAsDoubleApi();
					}
					else if (type == BooleanBlockPortDataType.BooleanType)
					{
						currentValue = GetValueAsBoolApi();
					}
					else if (type == StringBlockPortDataType.StringType)
					{
						currentValue = GetValueAsStringApi();
					}
					else if (type == DateTimeBlockPortDataType.DateTimeType)
					{
						// A DateTime is read back only when the initial value property is declared
						// with the DateTime property type.
						var overrideType = GetProperty(VariableFactory.InitialValueProperty.Descriptor.Identifier);
						if (overrideType.Descriptor.Type == StandardBlockPropertyDataType.DateTimeType)
						{
							currentValue = GetValueAsDateTimeApi();
						}
					}
				}
			});
			return currentValue;
		}

		/// <summary>
		/// Returns the cached object for this block's Id together with its stored type name.
		/// </summary>
		object GetCurrentValueToString(out string dataTypeName)
		{
			dataTypeName = string.Empty;
			return mCache.GetDataCacheValue(Id, out dataTypeName);
		}

		/// <summary>
		/// Each Get*Api helper converts by the stored type name; a missing entry, an unknown type
		/// name or any exception yields null.
		/// </summary>
		DateTime? GetValueAsDateTimeApi()
		{
			DateTime? value = null;
			try
			{
				string dataTypeName;
				var currentValue = GetCurrentValueToString(out dataTypeName);
				if (currentValue != null)
				{
					if (dataTypeName == DateTimeBlockPortDataType.Type.Name)
					{
						value = ((DateTime)currentValue);
					}
					else if (dataTypeName == StringBlockPortDataType.Type.Name)
					{
						value = (Convert.ToDateTime((string)currentValue));
					}
					else if (dataTypeName == LongBlockPortDataType.Type.Name)
					{
						value = (Convert.ToDateTime((long)currentValue));
					}
				}
			}
			catch (Exception e)
			{
			}
			return value;
		}

		bool? GetValueAsBoolApi()
		{
			bool? value = null;
			try
			{
				string dataTypeName;
				var currentValue = GetCurrentValueToString(out dataTypeName);

				if (currentValue != null)
				{
					if (dataTypeName == BooleanBlockPortDataType.Type.Name)
					{
						value = ((bool)currentValue);
					}
					else if (dataTypeName == DoubleBlockProperty.Type.Name)
					{
						value = (Convert.ToBoolean(currentValue));
					}
					else if (dataTypeName == LongBlockPortDataType.Type.Name)
					{
						value = (Convert.ToBoolean((long)currentValue));
					}
					else if (dataTypeName == StringBlockPortDataType.Type.Name)
					{
						value = (Convert.ToBoolean((string)currentValue));
					}
				}
			}
			catch (Exception e)
			{
			}
			return value;
		}

		double? GetValueAsDoubleApi()
		{
			double? value = null;
			try
			{
				string dataTypeName;
				var currentValue = GetCurrentValueToString(out dataTypeName);
				if (currentValue != null)
				{
					if (dataTypeName == BooleanBlockPortDataType.Type.Name)
					{
						value = (Convert.ToDouble((bool)currentValue));
					}
					else if (dataTypeName == DoubleBlockProperty.Type.Name)
					{
						value = ((double)currentValue);
					}
					else if (dataTypeName == LongBlockPortDataType.Type.Name)
					{
						value = (Convert.ToDouble((long)currentValue));
					}
					else if (dataTypeName == StringBlockPortDataType.Type.Name)
					{
						value = (Convert.ToDouble((string)currentValue));
					}
				}
			}
			catch (Exception e)
			{
			}
			return value;
		}

		string GetValueAsStringApi()
		{
			string value = null;
			try
			{
				string dataTypeName;
				var currentValue = GetCurrentValueToString(out dataTypeName);
				if (currentValue != null)
				{
					if (dataTypeName == StringBlockPortDataType.Type.Name)
						value = ((string)currentValue);
					else if (dataTypeName == BooleanBlockPortDataType.Type.Name)
						value = (Convert.ToString(currentValue));
					else if (dataTypeName == DateTimeBlockPortDataType.Type.Name)
						value = (Convert.ToString((DateTime)currentValue, CultureInfo.InvariantCulture));
					else if (dataTypeName == DoubleBlockProperty.Type.Name)
						value = (Convert.ToString((double)currentValue, CultureInfo.InvariantCulture));
					else if (dataTypeName == LongBlockPortDataType.Type.Name)
						value = (Convert.ToString((long)currentValue));
				}
			}
			catch (Exception e)
			{
			}
			return value;
		}

		long? GetValueAsLongApi()
		{
			long? value = null;
			try
			{
				string dataTypeName;
				var currentValue = GetCurrentValueToString(out dataTypeName);

				if (currentValue != null)
				{
					if (dataTypeName == LongBlockPortDataType.Type.Name)
					{
						value = ((long)currentValue);
					}
					else if (dataTypeName == BooleanBlockPortDataType.Type.Name)
					{
						value = (Convert.ToInt64((bool)currentValue));
					}
					else if (dataTypeName == DateTimeBlockPortDataType.Type.Name)
					{
						value = (Convert.ToInt64((DateTime)currentValue));
					}
					else if (dataTypeName == DoubleBlockProperty.Type.Name)
					{
						// Convert.ToInt64(double) rounds to the nearest integer, with ties going
						// to even: 2.5 gives 2 and 3.5 gives 4.
						value = (Convert.ToInt64((double)currentValue));
					}
					else if (dataTypeName == StringBlockPortDataType.Type.Name)
					{
						value = (Convert.ToInt64((string)currentValue));
					}
				}
			}
			catch (Exception e)
			{
			}
			return value;
		}

		/// <summary>
		/// Writes to the input port with a microsecond timestamp, then queues copying the port's
		/// resulting value into mCurrent; a null value leaves mCurrent unchanged.
		/// </summary>
		void CurrentValueToPort(object value)
		{
			mInDataPort.SetValueFromApi(value, HighResolutionCounter.Microseconds);
			QueueAction(() =>
			{
				if (value != null)
				{
					mCurrent = mInDataPort.CurrentValue;
				}
			});
		}

		/// <summary>
		/// Stores the output port's current value as text under Id; does nothing when there is no
		/// output port.
		/// </summary>
		void StoreValueApi()
		{
			if (mDataPort != null)
			{
				string name = Convert.ToString(mDataPort.CurrentValue);
				mCache.AddDataCacheElement(Id, name, SwitchType(mDataPort.CurrentValue, mDataPort.DataType.Name));
			}
		}

		/// <summary>
		/// Restores the cached value, falling back to the initial value property, and pushes it to
		/// the output port without storing it again.
		/// </summary>
		void RestoreValueApi()
		{
			object currentValue = CurrentValueFromPort();
			if (currentValue == null)
			{
				var currentProperty = GetProperty(VariableFactory.InitialValueProperty.Descriptor.Identifier);
				currentValue = (currentProperty?.Value);
			}
			if (currentValue != null)
			{
				OnCurrentValueChanged(currentValue, false, true);
			}
		}

		/// <summary>
		/// Pushes the initial value property and ignores the cache; the cached entry is left in
		/// place.
		/// </summary>
		void ResetValueApi()
		{
			var currentProperty = GetProperty(VariableFactory.InitialValueProperty.Descriptor.Identifier);
			object currentValue = (currentProperty?.Value);
			if (currentValue != null)
			{
				OnCurrentValueChanged(currentValue, false, true);
			}
		}

		/// <summary>
		/// After this, a restore falls back to the initial value property.
		/// </summary>
		void ClearStoredValueApi()
		{
			mCache.RemoveDataCacheElement(Id);
		}

		/// <summary>
		/// Queued from the connection handler; pushes mCurrent to the output port again.
		/// </summary>
		void OnPortConnected()
		{
			OnCurrentValueChanged(mCurrent, false, true);
		}
	}
}
