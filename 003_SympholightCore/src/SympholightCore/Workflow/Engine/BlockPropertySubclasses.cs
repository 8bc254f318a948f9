using System;
using Torverex.Base.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine
{
	/// <summary>
	/// Can be used directly by block author for an enum block property
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal sealed class EnumBlockProperty<T> : RuntimeBlockProperty<T> where T : Torverex.Base.Data.ValueDescriptionPair
	{
		public EnumBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor descriptor, T value)
			: base(owner, descriptor, value)
		{ }
	}

	/// <summary>
	/// Runtime object for the enum block property
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal sealed class EnumPrimBlockProperty<T> : RuntimeBlockProperty<T> where T : struct, IConvertible
	{
		public EnumPrimBlockProperty(RuntimeBlock owner, EnumBlockPropertyDescriptor<T> descriptor, T value)
			: base(owner, descriptor, value)
		{ }
	}

	internal sealed class BooleanBlockProperty : RuntimeBlockProperty<bool>
	{
		public BooleanBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<bool, bool> descriptor, bool value)
			: base(owner, descriptor, value)
		{ }
	}

	/// <summary>
	/// Runtime object for DateTime block property
	/// </summary>
	internal sealed class DateTimeBlockProperty : RuntimeBlockProperty<System.DateTime>
	{
		public DateTimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<DateTime, DateTime> descriptor, DateTime value)
			: base(owner, descriptor, value)
		{ }
	}

	/// <summary>
	/// Runtime object for double block property
	/// </summary>
	internal sealed class DoubleBlockProperty : RuntimeBlockProperty<double>
	{
		public DoubleBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<double,double> descriptor, double value)
			: base(owner, descriptor, value)
		{ }
	}

	internal abstract class DeviceControlBlock : RuntimeBlock
	{
		protected DeviceControlBlock(RuntimeWorkflowModel owner, INotifyInitialized notIntialized, IBlockType blockType,
			Guid instanceName, Object propertyBag, WorkflowScheduleModes scheduleMode, Guid id)
			: base(owner, notIntialized, blockType, instanceName, propertyBag, scheduleMode, id, null)
		{ 
		}

		/// <summary>
		/// True only when the block was built with the static abort port.
		/// </summary>
		protected bool HasAbortPort()
		{
			return GetPort(WorkflowStaticPorts.s_AbortPortDescriptor) != null;
		}
	}

	/// <summary>
	/// Runtime object for long block property
	/// </summary>
	internal sealed class Int64BlockProperty : RuntimeBlockProperty<Int64>
	{
		public Int64BlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<Int64, Int64> descriptor, Int64 value)
			: base(owner, descriptor, value)
		{ }
	}

	internal sealed class DataConnection : WorkflowConnection<RuntimePort>
	{
		private long lastSetTime;

		public DataConnection(RuntimePort outPort, RuntimePort inPort)
			: base(outPort, inPort)
		{
			// Zero means no event has arrived yet; the value is otherwise a microsecond counter
			// reading.
			LastSetTime = 0L;
		}

		public long LastSetTime
		{
			get { return lastSetTime; }
			set { lastSetTime = value; }
		}
	}

	internal sealed class EventInPort : RuntimePort
	{
		public EventInPort(RuntimeBlock owner, EventInPortDescriptor descriptor, IPortAttribute[] portAttributes)
			: base(owner, descriptor, portAttributes)
		{ }

		/// <summary>
		/// Delivers this event to the owning block; the owner decides whether it is accepted, and
		/// the result is passed back to the sending out port.
		/// </summary>
		public bool Signal(EventOutPort sourcePort)
		{
			return Owner.Rerun(this, sourcePort);
		}
	}

	internal sealed class EventOutPort : RuntimePort
	{
		private readonly Object locker = new Object();

		public EventOutPort(RuntimeBlock owner, EventOutPortDescriptor descriptor, IPortAttribute[] portAttributes)
			: base(owner, descriptor, portAttributes)
		{ }

		/// <summary>
		/// Returns false when the workflow is paused, when there are no connections to deliver to,
		/// or when any receiver rejects the event.
		/// </summary>
		public bool Signal()
		{
			bool result = false;

			// Need to check to prevent activation of successors when paused.
			if (Owner.Owner.WorkflowPaused == false)
			{ 
				// Need synchronization to ensure the events are delively in the same order that they were generated,
				// especially if there are multiple threads derived from a single source block.
				lock (locker)
				{
					result = DeliverEvents();
				}
			}

			return result;
		}

		/// <summary>
		/// Must be called under the locker so that deliveries from several threads reach the
		/// receivers in the order they were signalled.
		/// </summary>
		bool DeliverEvents()
		{
			bool result = true;

			for (int i = 0; i < Connections.Count; ++i)
			{
				// Connections whose in port is not an EventInPort are skipped, and they do not
				// affect the result.
				RuntimeConnection conn = Connections[i];
				EventInPort inPort = conn.InPort as EventInPort;

				if (inPort == null)
				{
					continue;
				}

				// Say that the event has arrived at the receiver.
				conn.LastSetTime = Torverex.Base.Utils.HighResolutionCounter.MicrosValue;

				// Then deliver the event.
				// The result will be a composition of all the results from all the receivers on the event.
				if (inPort.Signal(this) == false)
				{
					result = false;
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Runtime object for string block property
	/// </summary>
	internal sealed class StringBlockProperty : RuntimeBlockProperty<string>
	{
		public StringBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<string,string> descriptor, String value)
			: base(owner, descriptor, value)
		{ }
	}
}
