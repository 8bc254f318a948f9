using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Workflow;
using log4net;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Describes a basic implementation of a runtime data port.
    /// </summary>
    public abstract class RuntimeDataPort : RuntimePort
    {
        /// <summary>
        /// Use this field to count port changes of any data port of the runtime
        /// This is a fast routine supposed to be called at all block appropriate
        /// ports to make better bookkeeping of port changes
        /// </summary>
        protected static ulong _portChangeCounter;
        /// <summary>
        /// Chosen once in the constructor from the descriptor and afterwards changed only to modes
        /// the descriptor allows.
        /// </summary>
        private PortMode portMode;
        private readonly DataPortDescriptor portDescriptor;
        private readonly IBlockDataType dataType;
        private long lastSetTime;
        private EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>> valueChanged;

        /// <summary>
        /// Indicates if a value is currently being set as the result of an internal operation (e.g., pass-through,
        /// dequeue.) This being false but PortMode equaling Passive indicates a value set by an upstream source.
        /// </summary>
        protected bool _isInternalChange;

        /// <summary>
        /// Gets the descriptor describing the port.
        /// </summary>
        public DataPortDescriptor PortDescriptor
        {
            get { return this.portDescriptor; }
        }

        /// <summary>
        /// Gets the current port mode. For <see cref="PortDirection.In"/> ports, this is automatically
        /// determined at runtime by the workflow. The <see cref="PortMode"/> only needs to be initialized on
        /// <see cref="PortDirection.Out"/> ports as it cannot change.
        /// </summary>
        public PortMode CurrentPortMode
        {
            get
            {
                return this.portMode;
            }
            set
            {
                // A mode the descriptor does not allow is silently ignored, and the port keeps its
                // previous mode. The cast relies on PortMode values matching the corresponding
                // AllowedPortModes flags.
                if (value != this.portMode &&
                    this.PortDescriptor.PortModes.HasFlag((AllowedPortModes)value))
                {
                    this.portMode = value;
                    // Switching to a valid new mode clears any earlier runtime error, since the
                    // error belonged to the old mode.
                    this.HasRuntimeError = false;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="IBlockDataType"/> of this port.
        /// </summary>
        public IBlockDataType DataType
        {
            get { return this.dataType; }
        }

        /// <summary>
        /// Gets the current value of the port.
        /// </summary>
        public object CurrentValue
        {
            get { return this.GetCurrentValue(); }
        }

        /// <summary>
        /// Gets the value how much time has passed while the set operation on <see cref="CurrentValue"/>
        /// has made during port mode active circuit.
        /// </summary>
        public long LastSetTime
        {
            get { return this.lastSetTime; }
            protected set { this.lastSetTime = value; }
        }

        /// <summary>
        /// Gets the number of queued values in the queue.
        /// </summary>
        public abstract int NumberOfQueuedValues { get; }

        /// <summary>
        /// Called by the block's engine thread to acknowledge the receipt of all value enqueued on the port. End users
        /// should not call this methods and instead can use properties like <see cref="CurrentValue"/> or
        /// <see cref="CurrentPortMode"/>.
        /// </summary>
        public abstract void Dequeue();

        /// <summary>
        /// Takes over the values still queued at another port of the same value type.
        /// </summary>
        internal abstract void CopyQueuedValues(RuntimePort source);
        /// <summary>
        /// Gets the value of the port as test.
        /// </summary>
        public abstract string GetTextValue();
        /// <summary>
        /// Parses a new value for the port from text asking its data type first and then processing it further
        /// on the port.
        /// </summary>
        /// <param name="newValue">New value for the port as text.</param>
        public abstract bool ParseTextValue(string newValue);
        /// <summary>
        /// Gets the current value of the port.
        /// </summary>
        public abstract object GetCurrentValue();
        /// <summary>
        /// Gets the value of the port if there is one port connected to it.
        /// </summary>
        public abstract bool GetValue(
            RuntimeDataPort requestingPort,
            out object value,
            out List<RuntimeBlock> waitingFor);
        /// <summary>
        /// Sets a new value on a port of another runtime block.
        /// </summary>
        public abstract void SetValue(
            Guid requestedBlockId,
            string requestedPortId,
            object value,
            long timeStamp);
        /// <summary>
        /// Gets the value of the port when connecting it.
        /// </summary>
        public abstract bool GetValueOnConnect(RuntimeDataPort requestingPort, out object value);
        /// <summary>
        /// Sets the value of the port when it is connected.
        /// </summary>
        public abstract void SetValueOnConnect(RuntimeBlock owner, object value, long timeStamp);
        /// <summary>
        /// Sets a value on a port after an action of a runtime block.
        /// </summary>
        public abstract void SetValueFromOwner(RuntimeBlock owner, object value);
        /// <summary>
        /// Sets a value on a port after an action over the API.
        /// </summary>
        public abstract void SetValueFromApi(object value, long timeStamp);
        /// <summary>
        /// Creates a new instance of <see cref="RuntimeDataPort"/> for a specific owner.
        /// </summary>
        /// <param name="owner">The owner of this port.</param>
        /// <param name="descriptor">The <see cref="DataPortDescriptor"/> describing the
        /// port properties.</param>
        /// <param name="dataType">The <see cref="IBlockDataType"/> of the port.</param>
        /// <param name="attributes">The port attributes to apply to this port.</param>
        protected RuntimeDataPort(
            RuntimeBlock owner,
            DataPortDescriptor descriptor,
            IBlockDataType dataType,
            IPortAttribute[] attributes)
            : base(owner, descriptor, attributes)
        {
            this.portDescriptor = descriptor;
            // In ports prefer Passive and out ports prefer Active; each falls back to the other
            // mode only when the preferred one is not allowed.
            if (descriptor.Direction == PortDirection.In)
            {
                this.portMode = descriptor.PortModes.HasFlag(AllowedPortModes.Passive)
                    ? PortMode.Passive
                    : PortMode.Active;
            }
            else
            {
                this.portMode = descriptor.PortModes.HasFlag(AllowedPortModes.Active)
                    ? PortMode.Active
                    : PortMode.Passive;
            }

            this.dataType = dataType;
            this.LastSetTime = 0L;
            this._isInternalChange = false;
        }

        /// <summary>
        /// Raised when something requests updates of clients that may be listening, e.g. a control,
        /// which is remoted to a client.
        /// </summary>
        public event EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>> ValueChanged
        {
            add
            {
                // Subscription is lock-free: the combined delegate is published only if no other
                // thread replaced the field in between, otherwise the loop retries with the newer
                // value.
                EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>> handler = this.valueChanged;

                EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>> comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this.valueChanged,
                        (EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>>)Delegate.Combine(comparand, value),
                        comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                // Removal uses the same compare-and-swap loop as add, so concurrent add and remove
                // calls never lose a handler.
                EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>> handler = this.valueChanged;

                EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>> comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this.valueChanged,
                        (EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>>)Delegate.Remove(comparand, value),
                        comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Invokes the <see cref="ValueChanged"/> event when the underlying value type changes, e.g. through value
        /// pass-through from an output port, a data set, etc.
        /// </summary>
        /// <param name="oldValue">Previous value.</param>
        /// <param name="newValue">New value.</param>
        protected void FireValueChanged(object oldValue, object newValue)
        {
            // No change events are raised before the owning block is initialized, so values set
            // during setup stay silent.
            if (this.Owner.Initialized)
            {
                EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>> eventHandler = this.valueChanged;
                if (eventHandler != null)
                {
                    eventHandler(
                        this,
                        new Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<object>(oldValue, newValue));
                }
            }
        }
    }

    /// <summary>
    /// Describes an implementation of <see cref="RuntimeDataPort"/> that stores a value of a specific runtime type.
    /// </summary>
    /// <typeparam name="TRuntimeValueType">The exact runtime type to store.</typeparam>
    public class RuntimeDataPort<TRuntimeValueType> : RuntimeDataPort, IRuntimeDataPort<TRuntimeValueType>
    {
        private readonly ILog log;
        private readonly object syncRoot;
        private readonly Queue<TRuntimeValueType> valueQueue;
        private TRuntimeValueType currentValue;

        /// <summary>
        /// Creates a new instance of <see cref="RuntimeDataPort{TRuntimeValueType}"/>.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="descriptor"></param>
        /// <param name="dataType"></param>
        /// <param name="attributes"></param>
        public RuntimeDataPort(
            RuntimeBlock owner,
            DataPortDescriptor descriptor,
            IBlockDataType dataType,
            IPortAttribute[] attributes) : base(owner, descriptor, dataType, attributes)
        {
            this.log = LogManager.GetLogger(nameof (RuntimeDataPort));
            this.syncRoot = new object();
            // The data type must produce exactly TRuntimeValueType, because every later cast to
            // IRuntimeBlockDataType of that type depends on it.
            if (!(dataType is IRuntimeBlockDataType<TRuntimeValueType>))
                throw new InvalidOperationException("DataType hat falschen Typ!");
            this.valueQueue = new Queue<TRuntimeValueType>();
        }

        /// <summary>
        /// Gets the number of queued values in the queue.
        /// </summary>
        public override int NumberOfQueuedValues
        {
            get { return this.valueQueue.Count; }
        }

        /// <summary>
        /// Gets the port value of a runtime type.
        /// </summary>
        public TRuntimeValueType CurrentValue
        {
            get
            {
                return this.currentValue;
            }
            protected set
            {
                // Passive in ports of an initialized block queue incoming values instead of taking
                // them at once, unless the port carries the unqueued-input attribute. The value
                // becomes current only when Dequeue is called, so the block sees each value in
                // order.
                if (this.PortDescriptor.Direction == PortDirection.In &&
                        !this.HasAttribute(PortInputValuesUnqueuedAttribute.AttributeID) &&
                        this.CurrentPortMode == PortMode.Passive &&
                        this.Owner.Initialized)
                {
                    // Locked against Dequeue, which the block's engine thread calls meanwhile.
                    lock (this.syncRoot)
                        this.valueQueue.Enqueue(value);
                }
                else
                {
                    // All other cases replace the value directly and raise ValueChanged with the
                    // old and new values.
                    TRuntimeValueType oldValue = this.currentValue;
                    this.currentValue = value;
                    this.FireValueChanged(oldValue, this.currentValue);
                }
            }
        }

        /// <summary>
        /// Called by the block's engine thread to acknowledge the receipt of all value enqueued on the port. End users
        /// should not call this methods and instead can use properties like <see cref="CurrentValue"/> or
        /// <see cref="RuntimeDataPort.CurrentPortMode"/>.
        /// </summary>
        public override void Dequeue()
        {
            // Only one value is taken per call; with three queued values the block needs three
            // Dequeue calls to reach the newest one.
            if (this.PortDescriptor.Direction == PortDirection.In && this.valueQueue.Count > 0)
            {
                TRuntimeValueType oldValue = this.currentValue;
                lock (this.syncRoot)
                    this.currentValue = this.valueQueue.Dequeue();
                this.FireValueChanged(oldValue, this.currentValue);
            }
        }

        /// <summary>
        /// Writes a debug log entry describing an action on this port.
        /// </summary>
        /// <param name="text">Text describing the action.</param>
        /// <param name="value">The value involved in the action.</param>
        public void LogPortAction(string text, TRuntimeValueType value)
        {
            // Debug logging only. Each call also increments the shared change counter, which is
            // not synchronized across threads.
            string[] parts = new string[19];
            parts[0] = text;
            parts[1] = " ";
            parts[2] = this.PortDescriptor.Direction.ToString().PadRight(3, ' ');
            parts[3] = " Port: ";
            parts[4] = this.PortDescriptor.DisplayName;
            parts[5] = " Value: ";
            parts[6] = value != null ? value.ToString() : null;
            parts[7] = " Id: ";
            parts[8] = this.Identifier;
            parts[9] = " Block: ";
            parts[10] = this.Owner.DisplayName;
            parts[11] = " BlockId: ";
            parts[12] = this.Owner.Id.ToString();
            parts[13] = " Change: ";
            parts[14] = (++RuntimeDataPort._portChangeCounter).ToString();
            parts[15] = " Queued: ";
            parts[16] = this.valueQueue.Count.ToString();
            parts[17] = " Initialized: ";
            parts[18] = this.Owner.Initialized.ToString();
            this.log.Debug(string.Concat(parts));
        }

        /// <summary>
        /// Gets the next queued value without removing it from the queue.
        /// </summary>
        public TRuntimeValueType PeekNextValue() => this.valueQueue.Peek();

        internal override void CopyQueuedValues(RuntimePort source)
        {
            if (source is RuntimeDataPort<TRuntimeValueType> typedSource)
            {
                foreach (var value in typedSource.valueQueue)
                    this.valueQueue.Enqueue(value);
            }
        }

        /// <summary>
        /// Flushes the value queue by forcing the port to take on the last value. This is mostly meant to be used
        /// for debugging and special situations.
        /// </summary>
        public void FlushValueQueue()
        {
            if (this.PortDescriptor.Direction != PortDirection.In || this.valueQueue.Count <= 0)
                return;
            TRuntimeValueType oldValue = this.currentValue;
            // The intermediate values are skipped, and ValueChanged is raised once with the value
            // held before the flush and the last queued value.
            do
            {
                lock (this.syncRoot)
                    this.currentValue = this.valueQueue.Dequeue();
            }
            while (this.valueQueue.Count > 0);

            this.FireValueChanged(oldValue, this.currentValue);
        }

        /// <summary>
        /// Gets the value of the port as test asking its data type first and then processing it further
        /// on the port.
        /// </summary>
        /// <returns>The current value by asking its data type like <see cref="IRuntimeBlockDataType{T}.GetTextValueForRuntime"/>.</returns>
        public override string GetTextValue() =>
            ((IRuntimeBlockDataType<TRuntimeValueType>)this.DataType).GetTextValueForRuntime(this.currentValue);

        /// <summary>
        /// Parses a new value for the port from text asking its data type first and then processing it further
        /// on the port.
        /// </summary>
        /// <param name="newValue">New value for the port as text.</param>
        /// <returns>The parsed value by asking its data type like
        /// <see cref="IRuntimeBlockDataType{T}.ParseTextValueForRuntime"/>.</returns>
        public override bool ParseTextValue(string newValue)
        {
            IRuntimeBlockDataType<TRuntimeValueType> dataType = (IRuntimeBlockDataType<TRuntimeValueType>)this.DataType;
            TRuntimeValueType runtimeValue;
            // A failed parse leaves the port untouched and returns false; on success the value is
            // treated as set by the owner and may be forwarded.
            if (dataType.ParseTextValueForRuntime(
                                    newValue,
                                    default(TRuntimeValueType),
                                    out runtimeValue))
            {
                this.SetOwnValue(runtimeValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the current value of the port.
        /// </summary>
        public override object GetCurrentValue()
        {
            return this.CurrentValue;
        }

        /// <summary>
        /// Gets the value of the port if there is one port connected to it.
        /// </summary>
        /// <param name="requestingPort">Tge port that is requesting a new value.</param>
        /// <param name="value">The new value copied by reference.</param>
        /// <param name="waitingFor">List of blocks to collect, when this port is involved in a
        /// different workflow to avoid deadlock situations where this port delivers its value
        /// to &lt;&lt;requestingPort&gt;&gt;.</param> 
        public override bool GetValue(
            RuntimeDataPort requestingPort,
            out object value,
            out List<RuntimeBlock> waitingFor)
        {
            bool waiting;
            TRuntimeValueType value1;
            waiting = this.GetValue(requestingPort, out value1, out waitingFor);
            value = (object)value1;
            return waiting;
        }

        /// <summary>
        /// Gets the value of the port when connecting it.
        /// </summary>
        /// <param name="requestingPort">Tge port that is requesting a new value.</param>
        /// <param name="value">The new value copied by reference.</param>
        public override bool GetValueOnConnect(RuntimeDataPort requestingPort, out object value)
        {
            // Returns the current value without pulling from connections, so connecting never
            // triggers upstream evaluation.
            value = this.CurrentValue as object;
            return true;
        }

        /// <summary>
        /// Pulls new values on ports that are&nbsp;<see cref="PortDirection.In"/>.
        /// </summary>
        /// <param name="requestingPort">Tge port that is requesting a new value.</param>
        /// <param name="value">The new value copied by reference.</param>
        /// <param name="waitingFor">List of blocks to collect, when this port is involved in a
        /// different workflow to avoid deadlock situations where this port delivers its value
        /// to &lt;&lt;requestingPort&gt;&gt;.</param>
        /// <remarks>
        /// This method is called when someone somewhere requests a new value on an in port. The method is written so that
        /// only ports of direction<c> in</c> accept this operation. Also, '<em>normal</em>' in ports (whose
        /// <c> PortMode</c> is <see cref="F:SympholightCore.Workflow.Model.PortMode.Passive" />) do not actively pull their
        /// input at all, which is why the value pulled onto the <c> in</c> port occurs only for <c>
        /// in</c> ports whose <c> PortMode</c> is <see cref="F:SympholightCore.Workflow.Model.PortMode.Active" />
        /// <em>and</em> only if the port's parent block is in the active workflow. When this method pulls in a new value,
        /// however, the many details of how that value is propagated through the system cannot be seen here. If there are
        /// other blocks in the active workflow that also need a value pulled on their <c> in</c> ports, that occurs
        /// first.
        /// </remarks>
        public bool GetValue(RuntimeDataPort requestingPort, out TRuntimeValueType value, out List<RuntimeBlock> waitingFor)
        {
            // waitingFor is always null here, so this overload always reports success.
            waitingFor = (List<RuntimeBlock>) null;
            if ((this.PortDescriptor.Direction & PortDirection.In) == PortDirection.In
                && this.CurrentPortMode == PortMode.Active)
            {
                // Only active in ports pull values. With several connections, every connection is
                // visited in turn, so later ones can overwrite values taken from earlier ones.
                for (int index = 0; index < this.Connections.Count; ++index)
                {
                    WorkflowConnection<RuntimePort> connection = (WorkflowConnection<RuntimePort>)this.Connections[index];
                    if (connection.OutPort is RuntimeDataPort outPort)
                    {
                        // An active upstream port is copied only if this port has no value yet or
                        // the upstream was set more recently than this port.
                        if (outPort.CurrentPortMode != PortMode.Passive)
                        {
                            object obj = this.CurrentValue as object;
                            if (obj == null)
                                this.CurrentValue = (TRuntimeValueType)(outPort.CurrentValue as object);
                            else if (this.LastSetTime < outPort.LastSetTime)
                                this.CurrentValue = (TRuntimeValueType)(outPort.CurrentValue as object);
                        }
                        else
                            this.CurrentValue = (TRuntimeValueType)(outPort.CurrentValue as object);
                    }
                }
            }
            value = this.CurrentValue;
            return waitingFor == null;
        }

        /// <summary>
        /// Sets a new value on a requested port.
        /// </summary>
        /// <param name="requestedBlockId">The unique ID of a runtime block.</param>
        /// <param name="requestedPortId">The identifier of the port within the runtime block.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="timeStamp">The timpestamp of the set operation.</param>
        public override void SetValue(
            Guid requestedBlockId,
            string requestedPortId,
            object value,
            long timeStamp)
        {
            // The target port is resolved through the owning workflow by block id and port id; if
            // either is unknown, only an error is logged.
            RuntimeDataPort requestedPort = (RuntimeDataPort)this.Owner.Owner.FindBlock(requestedBlockId)?.FindPort(requestedPortId);
            if (requestedPort != null)
            {
                try
                {
                    this.HasRuntimeError = false;
                    // Conversion errors are logged and mark the port with a runtime error instead
                    // of propagating; a later successful set clears the flag again.
                    this.SetValue(requestedPort, (TRuntimeValueType)this.DataType.ConvertRuntime<object>(value), timeStamp);
                }
                catch (Exception ex)
                {
                    this.log.Error((object)(string.Format("Fehler beim Parsen eines Wertes an Eingang \"{0}\" von Block \"{1}\": ", (object)this.Identifier, (object)requestedBlockId) + ex.Message), ex);
                    this.HasRuntimeError = true;
                }
            }
            else
                this.log.Error((object)("Fehler beim Setzen eines Wertes an Eingang \"" + requestedPortId + "\" Block-Id \"" + requestedBlockId.ToString()));
        }

        /// <summary>
        /// Sets the value of the port when it is connected.
        /// </summary>
        /// <param name="owner">Owning block of the port.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="timeStamp">The timpestamp of the set operation.</param>
        /// <exception cref="T:System.ArgumentException">If <paramref name="owner" /> is not the owner.</exception>
        public override void SetValueOnConnect(RuntimeBlock owner, object value, long timeStamp)
        {
            // Only the owning block may write its port this way. Ports without the In direction
            // ignore the call, and a null value leaves the port unchanged.
            if (!object.ReferenceEquals((object)owner, (object)this.Owner))
                throw new ArgumentException("Der Block ist nicht Besitzer dieses Ports.", "owner");
            if ((this.PortDescriptor.Direction & PortDirection.In) != PortDirection.In)
                return;
            try
            {
                if (value != null)
                {
                    this.HasRuntimeError = false;
                    this.CurrentValue = (TRuntimeValueType)this.DataType.ConvertRuntime<object>(value);
                    this.LastSetTime = timeStamp;
                    // Requires at least one connection; the first connection's out port is
                    // reported to the owner as the source.
                    this.Owner._Hook((RuntimePort)this, this.Connections[0].OutPort);
                }
            }
            catch (Exception ex)
            {
                this.log.Error((object)("Fehler beim Setzen eines Wertes an Port \"" + this.Identifier + "\": " + ex.Message), ex);
                this.HasRuntimeError = true;
            }
        }

        /// <summary>
        /// Sets a new value on the port, either as its own value or as a value received from a connected port.
        /// </summary>
        /// <param name="requestingPort">The port that asks for an action.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="timeStamp">The timpestamp of the set operation.</param>
        public void SetValue(RuntimeDataPort requestingPort, TRuntimeValueType value, long timeStamp)
        {
            // A port asking to set itself is treated as an owner write and forwards downstream;
            // any other requester is handled as an incoming connected value.
            if (object.ReferenceEquals(requestingPort, this))
            {
                this.SetOwnValue(value);
                return;
            }
            this.SetConnectedValue(value, timeStamp);
        }

        /// <summary>
        /// Sets a value on a port after an action of a runtime block.
        /// </summary>
        /// <param name="owner">Owning block of the port.</param>
        /// <param name="value">The value to set.</param>
        /// <exception cref="T:System.ArgumentException">If <paramref name="owner" /> is not the owner.</exception>
        public void SetValueFromOwner(RuntimeBlock owner, TRuntimeValueType value)
        {
            if (!object.ReferenceEquals(owner, this.Owner))
                throw new ArgumentException("Der Block ist nicht Besitzer dieses Ports.", "owner");
            this.SetOwnValue(value);
        }

        /// <summary>
        /// Sets a value on a port after an action of a runtime block.
        /// </summary>
        /// <param name="owner">Owning block of the port.</param>
        /// <param name="value">The value to set.</param>
        /// <exception cref="T:System.ArgumentException">If <paramref name="owner" /> is not the owner.</exception>
        public override void SetValueFromOwner(RuntimeBlock owner, object value)
        {
            if (!object.ReferenceEquals(owner, this.Owner))
                throw new ArgumentException("Der Block ist nicht Besitzer dieses Ports.", "owner");
            try
            {
                this.HasRuntimeError = false;
                this.SetOwnValue((TRuntimeValueType)this.DataType.ConvertRuntime<object>(value));
            }
            catch (Exception ex)
            {
                this.log.Error((object)("Fehler beim Setzen eines Wertes an Port \"" + this.Identifier + "\" von Block \"" + owner?.DisplayName + "\": " + ex.Message), ex);
                this.HasRuntimeError = true;
            }
        }

        /// <summary>
        /// Can be overriden to do casting or other prepatory work to the value before it is set into the port if it is
        /// intended for a remote port.
        /// </summary>
        /// <param name="remotePort">The remote port</param>
        /// <param name="valueToSet">Original value for the remote port.</param>
        /// <returns>The original value, an altered value or <c>null</c> if the value may not be set on the remote port.</returns>
        protected virtual object OnPrepareValueForRemotePort(
            RuntimeDataPort remotePort,
            object valueToSet)
        {
            return valueToSet;
        }

        /// <summary>
        /// Sets a new value on the requested port.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <param name="timeStamp">The timpestamp of the set operation.</param>
        public override void SetValueFromApi(object value, long timeStamp)
        {
            try
            {
                this.HasRuntimeError = false;

                this.SetApiValue((TRuntimeValueType)this.DataType.ConvertRuntime<object>(value), timeStamp);
            }
            catch (Exception ex)
            {
                this.log.Error((object)("Fehler beim Setzen eines Wertes an Port \"" + this.Identifier + "\": " + ex.Message), ex);
                this.HasRuntimeError = true;
            }
        }

        /// <summary>
        /// Sets a new value on the port sent by an api call.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <param name="timeStamp">The timpestamp of the set operation.</param>
        private void SetApiValue(TRuntimeValueType value, long timeStamp)
        {
            // The owner is notified only while the workflow is running and the block is
            // initialized; otherwise the value is stored silently.
            lock (this.syncRoot)
                this.CurrentValue = value;
            if (this.Owner.Owner.WorkflowPaused || !this.Owner.Initialized)
                return;
            this.Owner.Rerun((RuntimePort)this, (RuntimePort)null);
        }

        /// <summary>
        /// Sets a new value on the port and passes it on to the connected ports.
        /// </summary>
        /// <param name="value">The value to set.</param>
        private void SetOwnValue(TRuntimeValueType value)
        {
            // The flag records that the value was stored while the workflow was paused, so the
            // owner is notified outside the lock instead of the value being forwarded.
            bool flag = false;
            lock (this.syncRoot)
            {
                this.CurrentValue = value;
                if ((this.PortDescriptor.Direction & PortDirection.Out) == PortDirection.Out)
                {
                    if (!this.Owner.Owner.WorkflowPaused)
                    {
                        // Active out ports push the value to every connected data in port and
                        // stamp each connection with the port's own timestamp.
                        if (this.CurrentPortMode == PortMode.Active)
                        {
                            for (int index = 0; index < this.Connections.Count; ++index)
                            {
                                RuntimeConnection connection = this.Connections[index];
                                if (connection.InPort is RuntimeDataPort inPort)
                                {
                                    object valueToSet = this.OnPrepareValueForRemotePort(inPort, (object)this.currentValue);
                                    if (valueToSet != null)
                                    {
                                        connection.LastSetTime = this.LastSetTime;
                                        inPort.SetValue(this.Owner.Id, this.Identifier, valueToSet, this.LastSetTime);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Passive out ports do not push. They stamp the connections with the
                            // previous time and then take a fresh counter time, so pulling in
                            // ports can see the value as newer.
                            for (int index = 0; index < this.Connections.Count; ++index)
                                this.Connections[index].LastSetTime = this.LastSetTime;
                            this.LastSetTime = HighResolutionCounter.Microseconds;
                        }
                    }
                    else
                        flag = true;
                }
            }
            // The owner notification happens outside the lock so that a callback into this port
            // cannot deadlock on syncRoot.
            if (!flag || !this.Owner.Initialized)
                return;
            this.Owner.Rerun((RuntimePort)this, (RuntimePort)null);
        }

        /// <summary>
        /// Sets a new value on the port received from a connected port.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <param name="timeStamp">The timpestamp of the set operation.</param>
        private void SetConnectedValue(TRuntimeValueType value, long timeStamp)
        {
            // Incoming values are ignored on ports without the In direction. The timestamp is
            // recorded even when the value is only queued.
            if ((this.PortDescriptor.Direction & PortDirection.In) != PortDirection.In)
                return;
            this.CurrentValue = value;
            this.LastSetTime = timeStamp;
            // Only passive in ports notify the owner; active in ports wait until they pull. This
            // requires at least one connection.
            if (this.CurrentPortMode != PortMode.Passive)
                return;
            this.Owner.Rerun((RuntimePort)this, this.Connections[0].OutPort);
        }
    }
}
