/*
 * Runtime workflow blocks for a time-based trigger, a toggle that switches between two output
 * events, and UDP receive and send, plus the factories that create them and a pool that shares
 * bound UDP sockets. On each timer tick the time trigger moves through Waiting, Armed and Fired.
 * It fires its output at most once per stretch of matching schedule, and only while its enable
 * port is true. UDP blocks register as listeners with a UdpSocketPool, which keeps one socket per
 * address and port, runs a background receive thread for it, and closes it when its last listener
 * leaves. Property changes rebuild each block's addresses, ports, encodings and subscriptions.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Torverex.Base.Utils;
    using Torverex.Contracts.Internal.Data;
    using log4net;
    using SympholightCore.Workflow.Blocks.Data;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    internal partial class RuntimeTimeTriggerBlock : RuntimeBlock
    {
        /// <summary>
        /// Raised after the block fires. It is also raised on every schedule check that finds the
        /// current time past the end of today's window, so subscribers see it repeatedly while the
        /// window stays closed.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Source of the current time for every schedule check; each check reads Now several times
        /// rather than once.
        /// </summary>
        private readonly Torverex.Base.Utils.IDateTimeProvider dateTimeProvider;
        private readonly RuntimeEventOutPort triggerPort;
        private readonly RuntimeObjectDataPort objectPort;
        /// <summary>
        /// Chooses which of the Once, Daily, Weekly or Monthly rules IsWithinSchedule applies; any
        /// other value makes the schedule never match.
        /// </summary>
        private readonly SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<Period> periodProperty;
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty onceDateProperty;
        /// <summary>
        /// Day interval for the Daily rule; values below 1 match every day.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty dailyIntervalProperty;
        /// <summary>
        /// Reference date for the Daily and Weekly intervals; day and week counts are measured from
        /// it.
        /// </summary>
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty startDateProperty;
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weeklyIntervalProperty;
        /// <summary>
        /// Weekday bitmask with the same layout as monthlyDaysProperty: bit 0 is Monday through bit
        /// 6 for Sunday, so 5 means Monday and Wednesday.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weeklyDaysProperty;
        /// <summary>
        /// Month bitmask with bit 0 for January through bit 11 for December.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty monthsProperty;
        /// <summary>
        /// Selects between matching by day number (daysOfMonthProperty) and matching by week of
        /// month plus weekday.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.BooleanBlockProperty useDaysOfMonthProperty;
        /// <summary>
        /// Week-of-month bitmask: bits 0 to 3 select the first to fourth seven-day block of the
        /// month, and bit 4 (value 16) selects the last seven days.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty monthlyWeeksProperty;
        /// <summary>
        /// Day-number bitmask read as 64-bit, with bit 0 for day 1 through bit 30 for day 31.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty daysOfMonthProperty;
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty monthlyDaysProperty;
        /// <summary>
        /// Only the time of day of these two values is used; together they bound today's trigger
        /// window.
        /// </summary>
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty startTimeProperty;
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty endTimeProperty;

        /// <summary>
        /// Waiting means outside the schedule and Armed means inside it but not yet fired. Fired
        /// holds until the schedule is left, which limits firing to once per stretch of matching
        /// time.
        /// </summary>
        private enum TriggerState
        {
            Waiting,
            Armed,
            Fired
        }

        private TriggerState state;

        /// <summary>
        /// Runs the fire attempt outside the timer, so an Armed trigger that a false enable port
        /// held back can still fire on a later run; it always reports success.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            this.TryTrigger();
            return true;
        }

        /// <summary>
        /// Each tick re-evaluates the schedule; the tick time argument is ignored and the
        /// provider's Now is used instead.
        /// </summary>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            this.UpdateState();
        }

        private void TryTrigger()
        {
            // The enable port may be absent or have no value; both leave enabled null, which
            // blocks firing just as false does.
            bool? enabled = this.GetPort((SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor<bool, bool>)SympholightCore.Workflow.Model.Descriptors.CommonDescriptors.EnablePort)?.CurrentValue;
            if (this.state == TriggerState.Armed && enabled.HasValue && enabled.Value)
            {
                // State becomes Fired before the port is triggered, so anything reached through
                // the trigger already sees the block as fired.
                this.state = TriggerState.Fired;
                this.triggerPort.Trigger();
                this.StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void UpdateState()
        {
            // Only the Waiting-to-Armed edge attempts a fire. While Armed or Fired inside the
            // schedule, nothing happens here until the schedule is left.
            if (this.IsWithinSchedule())
            {
                if (this.state == TriggerState.Waiting)
                {
                    this.state = TriggerState.Armed;
                    this.TryTrigger();
                }
            }
            else
            {
                // Leaving the schedule resets any state, Fired included, so the next matching
                // window can arm again.
                this.state = TriggerState.Waiting;
            }
        }

        /// <summary>
        /// Checks the time of day against today's window first, then the date against the period
        /// rule.
        /// </summary>
        private bool IsWithinSchedule()
        {
            Period period = this.periodProperty.Value;
            DateTime windowStart = this.dateTimeProvider.Now.Date.Add(this.startTimeProperty.Value.TimeOfDay);
            DateTime windowEnd = this.dateTimeProvider.Now.Date.Add(this.endTimeProperty.Value.TimeOfDay);
            // A window whose end is not after its start runs past midnight: start 22:00 and end
            // 06:00 give today 22:00 to tomorrow 06:00, and equal times give a full 24 hours. The
            // window is always anchored at today's start time, so times earlier on the same day
            // fall outside it.
            if (windowEnd <= windowStart)
            {
                windowEnd = windowEnd.AddDays(1.0);
            }

            if (this.dateTimeProvider.Now < windowStart)
            {
                return false;
            }

            if (this.dateTimeProvider.Now > windowEnd)
            {
                // Notifies listeners on every check made after the window's end, not only the
                // first.
                this.StateChanged?.Invoke(this, EventArgs.Empty);
                return false;
            }

            DateTime startDate = this.startDateProperty.Value;
            switch (period)
            {
                case Period.Once:
                    return this.IsOnceDay();
                case Period.Daily:
                    return this.IsDailyMatch(startDate);
                case Period.Weekly:
                    return this.IsWeeklyMatch(startDate);
                case Period.Monthly:
                    return this.IsMonthlyMatch();
            }

            // Period values outside the four cases never match.
            return false;
        }

        private bool IsOnceDay()
        {
            // Compares calendar dates only, so the Once rule matches all of that day, still
            // limited by the time window.
            return this.onceDateProperty.Value.Date == this.dateTimeProvider.Now.Date;
        }

        private bool IsDailyMatch(DateTime startDate)
        {
            int interval = (int)this.dailyIntervalProperty.Value;
            // The start date keeps its time of day, so the difference can be fractional. It is
            // rounded to the nearest day, and the added 0.25 is cut off by the int cast. Example:
            // start on the 1st at 10:00 and today the 7th give 5.58 days, rounded to 6; interval 3
            // matches because 6 % 3 is 0.
            int elapsedDays = (int)(Math.Round((this.dateTimeProvider.Now.Date - startDate).TotalDays) + 0.25);
            // Intervals of 0 or below mean every day, and this check keeps a zero interval away
            // from the modulo.
            if (interval < 1)
            {
                return true;
            }

            // Dates before the start give a negative difference, and a negative multiple of the
            // interval also leaves remainder 0 in C#.
            return elapsedDays % interval == 0;
        }

        private bool IsWeeklyMatch(DateTime startDate)
        {
            int interval = (int)this.weeklyIntervalProperty.Value;
            int weekDays = (int)this.weeklyDaysProperty.Value;

            // Each step moves back 23.5 hours, which reaches the previous calendar day (or, for
            // late times of day, first the same day). The loop stops on the Monday of the start
            // week, and Date drops the leftover time drift.
            while (startDate.DayOfWeek != DayOfWeek.Monday)
            {
                startDate = startDate.Subtract(new TimeSpan(23, 30, 0));
            }

            DateTime startMonday = startDate.Date;

            // Same walk back for today, giving the Monday that begins the current week.
            DateTime currentMonday = this.dateTimeProvider.Now.Date;
            while (currentMonday.DayOfWeek != DayOfWeek.Monday)
            {
                currentMonday = currentMonday.Subtract(new TimeSpan(23, 30, 0));
            }

            currentMonday = currentMonday.Date;

            // Whole weeks between the two Mondays. Example: a start on a Wednesday with interval 2
            // makes that week's Monday week 0; the Monday 14 days later is week 2 and matches,
            // while the week between does not.
            int elapsedWeeks = (int)(Math.Round((currentMonday - startMonday).TotalDays / 7.0) + 0.25);
            // An interval below 1 makes every week match, and then only today's weekday bit
            // decides.
            if (interval < 1 || elapsedWeeks % interval == 0)
            {
                // Maps today to its weekday bit: on a Wednesday a weekDays of 5 (Monday and
                // Wednesday) tests bit value 4 and matches.
                switch (this.dateTimeProvider.Now.Date.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        return (weekDays & 1) != 0;
                    case DayOfWeek.Tuesday:
                        return (weekDays & 2) != 0;
                    case DayOfWeek.Wednesday:
                        return (weekDays & 4) != 0;
                    case DayOfWeek.Thursday:
                        return (weekDays & 8) != 0;
                    case DayOfWeek.Friday:
                        return (weekDays & 16) != 0;
                    case DayOfWeek.Saturday:
                        return (weekDays & 32) != 0;
                    case DayOfWeek.Sunday:
                        return (weekDays & 64) != 0;
                }
            }

            // Reached for weeks outside the interval.
            return false;
        }

        private bool IsMonthlyMatch()
        {
            // 1 << Month - 1 binds as 1 << (Month - 1), so March tests bit 2 (value 4).
            int months = (int)this.monthsProperty.Value;
            if ((months & 1 << this.dateTimeProvider.Now.Date.Month - 1) == 0)
            {
                return false;
            }

            // Day-number mode: day 15 tests bit 14. Bits for days a month lacks are simply never
            // tested.
            if (this.useDaysOfMonthProperty.Value)
            {
                long daysOfMonth = this.daysOfMonthProperty.Value;
                return (daysOfMonth & 1L << this.dateTimeProvider.Now.Date.Day - 1) != 0L;
            }

            // Otherwise both the weekday and the week of the month must match.
            int weeksOfMonth = (int)this.monthlyWeeksProperty.Value;
            int weekDays = (int)this.monthlyDaysProperty.Value;
            bool dayMatches = false;
            switch (this.dateTimeProvider.Now.Date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    dayMatches = (weekDays & 1) != 0;
                    break;
                case DayOfWeek.Tuesday:
                    dayMatches = (weekDays & 2) != 0;
                    break;
                case DayOfWeek.Wednesday:
                    dayMatches = (weekDays & 4) != 0;
                    break;
                case DayOfWeek.Thursday:
                    dayMatches = (weekDays & 8) != 0;
                    break;
                case DayOfWeek.Friday:
                    dayMatches = (weekDays & 16) != 0;
                    break;
                case DayOfWeek.Saturday:
                    dayMatches = (weekDays & 32) != 0;
                    break;
                case DayOfWeek.Sunday:
                    dayMatches = (weekDays & 64) != 0;
                    break;
            }

            if (!dayMatches)
            {
                return false;
            }

            // Several weeks may be selected; the date counts if any selected week or the last-week
            // flag fits it.
            bool weekMatches = false;
            for (int week = 0; week < 4; week++)
            {
                if ((weeksOfMonth & 1 << week) != 0 && this.IsNthWeekOfMonth(week + 1))
                {
                    weekMatches = true;
                }
            }

            // The last-week test can overlap the fourth week: in a 31-day month, day 25 lies in
            // days 22 to 28 and also within seven days of the month end.
            if ((weeksOfMonth & 16) != 0 && this.IsLastWeekOfMonth())
            {
                weekMatches = true;
            }

            return weekMatches;
        }

        /// <summary>
        /// Week n covers days 7(n-1)+1 to 7n, because going back n weeks leaves the month while
        /// going back n-1 weeks stays in it. Example: for day 10 and n 2, minus 14 days is in the
        /// previous month and minus 7 is day 3, so day 10 is in the second week.
        /// </summary>
        private bool IsNthWeekOfMonth(int week)
        {
            return this.dateTimeProvider.Now.Date.Subtract(new TimeSpan(week * 7, 0, 0, 0)).Month != this.dateTimeProvider.Now.Date.Month &&
                   this.dateTimeProvider.Now.Date.Subtract(new TimeSpan((week - 1) * 7, 0, 0, 0)).Month == this.dateTimeProvider.Now.Date.Month;
        }

        /// <summary>
        /// True for the last seven days of the month, since one week later already falls in the
        /// next month.
        /// </summary>
        private bool IsLastWeekOfMonth()
        {
            return this.dateTimeProvider.Now.Date.Add(new TimeSpan(7, 0, 0, 0)).Month != this.dateTimeProvider.Now.Date.Month;
        }
    }

    internal sealed class RuntimeTimeTriggerBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Passed unchanged to every block this factory creates, so all of its time triggers share
        /// one clock.
        /// </summary>
        private readonly Torverex.Base.Utils.IDateTimeProvider dateTimeProvider;

        public RuntimeTimeTriggerBlockFactory(Torverex.Base.Utils.IDateTimeProvider dateTimeProvider)
            : base(TimeTriggerBlock.Type)
        {
            this.dateTimeProvider = dateTimeProvider;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object data, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            return new RuntimeTimeTriggerBlock(model, initializer, id, data, scheduleMode, parentId, this.dateTimeProvider);
        }
    }

    internal sealed partial class RuntimeFlipFlopBlock : RuntimeBlock
    {
        /// <summary>
        /// Holds the current toggle state; both the input event and the bool property write it.
        /// </summary>
        private readonly RuntimeDataPort<bool> statePort;
        private readonly RuntimeEventOutPort onPort;
        private readonly RuntimeEventOutPort offPort;

        public RuntimeFlipFlopBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object data, WorkflowScheduleModes scheduleMode, Guid parentId, string name = null)
            : base(model, initializer, ToggleBlockDefinition.Type, id, data, scheduleMode, parentId, name)
        {
            this.statePort = this.GetPort<bool, bool>(ToggleBlockDefinition.aff);
            this.onPort = (RuntimeEventOutPort)this.GetPort(ToggleBlockDefinition.FirstOutputEventPort);
            this.offPort = (RuntimeEventOutPort)this.GetPort(ToggleBlockDefinition.SecondOutputEventPort);
        }

        /// <summary>
        /// Only an initiator that is the input event port toggles. Any other initiator leaves the
        /// state and outputs as they were and still returns true.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            if (ReferenceEquals(initiatorDescriptor, ToggleBlockDefinition.InputEventPort))
            {
                // The new state is the inverse of the port's current value; the on port fires for
                // true and the off port for false.
                bool newState = !this.statePort.CurrentValue;
                this.statePort.SetValueFromOwner(this, newState);
                if (newState)
                {
                    this.onPort.Trigger();
                }
                else
                {
                    this.offPort.Trigger();
                }
            }

            return true;
        }

        /// <summary>
        /// Setting the bool property forces the state to that value and fires the matching output,
        /// even when the state already had that value.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor.Identifier == ToggleBlockDefinition.BoolProperty.Identifier)
            {
                bool newState = ((RuntimeBlockProperty<bool>)property).Value;
                this.statePort.SetValueFromOwner(this, newState);
                if (newState)
                {
                    this.onPort.Trigger();
                }
                else
                {
                    this.offPort.Trigger();
                }
            }

            // Base handling runs after the block's own update.
            base.OnPropertyChanged(property);
        }
    }

    internal sealed class RuntimeFlipFlopBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// The constructor is private, so this field is the way to obtain the factory.
        /// </summary>
        public static RuntimeFlipFlopBlockFactory Instance = new RuntimeFlipFlopBlockFactory();

        private RuntimeFlipFlopBlockFactory()
            : base(ToggleBlockDefinition.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object data, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            return new RuntimeFlipFlopBlock(model, initializer, id, data, scheduleMode, parentId);
        }
    }

    internal sealed class UdpSocketPool : IDisposable
    {
        /// <summary>
        /// One bound UdpClient per address and port, shared by all listeners registered for that
        /// pair. Both the receive thread and the pool lock its Listeners list.
        /// </summary>
        private sealed class SharedSocket : ISharedUdpSocket
        {
            private readonly ILog log = LogManager.GetLogger(OPS.K(5983), OPS.K(4373));
            public readonly IPAddress Address;
            public readonly int Port;
            public readonly List<IUdpSocketListener> Listeners;
            private UdpClient client;
            private bool running;

            public SharedSocket(IPAddress address, int port)
            {
                this.Address = address;
                this.Port = port;
                // The socket binds here, so a bind failure throws out of the constructor, and
                // Subscribe turns that into a null result. The receive buffer is set to 32 MiB and
                // broadcast is enabled.
                this.client = new UdpClient(new IPEndPoint(address, port)) { Client = { ReceiveBufferSize = 33554432 }, EnableBroadcast = true };
                this.Listeners = new List<IUdpSocketListener>();
                this.running = true;
                // The receive thread starts at once; a failure to start it is only logged, and the
                // socket stays in the pool without a receive thread.
                Thread receiveThread = new Thread(this.ReceiveLoop) { Name = OPS.K(368709) };
                try
                {
                    receiveThread.Start();
                }
                catch (ThreadStateException ex)
                {
                    this.log.Error(OPS.K(368746) + ex.Message + OPS.K(6290) + ex.StackTrace);
                }
            }

            /// <summary>
            /// Clearing running before closing lets the exception that Close causes in the blocked
            /// Receive pass without logging and ends the receive loop. Once client is null, later
            /// calls do nothing.
            /// </summary>
            public void Close()
            {
                if (this.client != null)
                {
                    try
                    {
                        this.running = false;
                        this.client.Close();
                    }
                    catch (SocketException)
                    {
                    }

                    this.client = null;
                }
            }

            /// <summary>
            /// Returns 0 after Close instead of using the closed client; callers compare the result
            /// with the data length.
            /// </summary>
            public int Send(byte[] data, int length, IPEndPoint endPoint)
            {
                if (this.running)
                {
                    return this.client.Send(data, length, endPoint);
                }

                return 0;
            }

            private void ReceiveLoop()
            {
                // The loop keeps its own reference, so it still holds the client after Close sets
                // the field to null. The inner loop checks the field and stops once Close has run.
                UdpClient udpClient = this.client;
                while (this.running)
                {
                    try
                    {
                        IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                        while (this.client != null)
                        {
                            byte[] data = udpClient.Receive(ref remoteEndPoint);
                            // Listeners are called on this thread while the list is locked, so
                            // Subscribe and Unsubscribe for this socket wait until every listener
                            // has handled the datagram.
                            lock (this.Listeners)
                            {
                                for (int i = 0; i < this.Listeners.Count; i++)
                                {
                                    this.Listeners[i].HandleDatagram(data, remoteEndPoint);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // While running, errors are logged and the outer loop starts receiving
                        // again; after Close, running is false and the loop ends silently.
                        if (this.running)
                        {
                            this.log.ErrorFormat(OPS.K(368593), ex.Message);
                            this.log.Debug(OPS.K(368656), ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set once, so repeated Dispose calls close the sockets only once.
        /// </summary>
        private bool disposed;
        private readonly List<SharedSocket> sockets = new List<SharedSocket>();
        /// <summary>
        /// Guards the sockets list; each socket's Listeners list has its own lock.
        /// </summary>
        private readonly object syncRoot = new object();

        public UdpSocketPool()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Closes every pooled socket, which also stops their receive loops, and then empties the
        /// pool.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    lock (this.syncRoot)
                    {
                        for (int i = 0; i < this.sockets.Count; i++)
                        {
                            var socket = this.sockets[i];
                            socket.Close();
                        }

                        this.sockets.Clear();
                    }
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Returns the socket shared by all listeners of the same address and port, creating and
        /// binding it on first use. Addresses are compared with IPAddress.Equals. If creation
        /// throws, it returns null and the listener is not registered.
        /// </summary>
        public ISharedUdpSocket Subscribe(IUdpSocketListener listener, IPAddress address, int port)
        {
            SharedSocket found = null;
            lock (this.syncRoot)
            {
                for (int i = 0; i < this.sockets.Count; i++)
                {
                    var socket = this.sockets[i];
                    if (socket.Address.Equals(address) && socket.Port == port)
                    {
                        found = socket;
                        break;
                    }
                }

                if (found == null)
                {
                    try
                    {
                        found = new SharedSocket(address, port);
                        this.sockets.Add(found);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            // The listener is added under the socket's own list lock after the pool lock is
            // released; adding the same listener twice registers it twice.
            lock (found.Listeners)
            {
                found.Listeners.Add(listener);
            }

            return found;
        }

        /// <summary>
        /// Removes one registration of the listener from the first socket that holds it and stops,
        /// so a listener registered more than once needs one call per registration. If the socket
        /// is left without listeners, it is closed and dropped, and the next Subscribe for that
        /// address and port binds a new one.
        /// </summary>
        public void Unsubscribe(IUdpSocketListener listener)
        {
            lock (this.syncRoot)
            {
                for (int i = 0; i < this.sockets.Count; i++)
                {
                    SharedSocket socket = this.sockets[i];
                    lock (socket.Listeners)
                    {
                        int index = socket.Listeners.IndexOf(listener);
                        if (index > -1)
                        {
                            socket.Listeners.RemoveAt(index);
                            if (socket.Listeners.Count == 0)
                            {
                                socket.Close();
                                this.sockets.RemoveAt(i);
                                return;
                            }

                            break;
                        }
                    }
                }
            }
        }
    }

    internal sealed partial class RuntimeUdpReceiveBlock : RuntimeBlock, IUdpSocketListener
    {
        /// <summary>
        /// Pool handed in by the factory; the block is registered as a listener while it has a
        /// valid address.
        /// </summary>
        private readonly UdpSocketPool socketPool;
        private readonly RuntimeDataPort<string> messagePort;
        private readonly RuntimeDataPort<string> senderAddressPort;
        private readonly RuntimeDataPort<long> senderPortPort;
        private readonly RuntimeEventOutPort receivedPort;

        /// <summary>
        /// The destroyed flag makes teardown run once; unsubscribing stops further datagrams from
        /// reaching the block.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!this.destroyed)
            {
                base.OnDestroy();
                this.socketPool.Unsubscribe(this);
                this.destroyed = true;
            }
        }

        /// <summary>
        /// Written by property changes and read on the socket's receive thread inside
        /// HandleDatagram.
        /// </summary>
        private IPAddress address;
        private int port;
        private StringEncoding encoding;
        private string delimiter;
        /// <summary>
        /// The delimiter encoded with the current encoding. It is rebuilt whenever the delimiter
        /// text or the encoding changes, so the two properties can arrive in either order.
        /// </summary>
        private byte[] delimiterBytes;
        private bool destroyed;

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // Every address change first drops the old subscription. An address that does not
            // parse leaves the block unsubscribed until a valid one arrives.
            if (property.Descriptor == UdpReceiverBlockDefinition.AddressProperty)
            {
                this.socketPool.Unsubscribe(this);
                if (!IPAddress.TryParse(((RuntimeBlockProperty<string>)property).Value, out this.address))
                {
                    this.address = null;
                    return;
                }

                // Subscribes with whatever port is set at that moment. The result is not kept, so
                // a failed bind leaves the block without datagrams.
                this.socketPool.Subscribe(this, this.address, this.port);
            }
            else if (property.Descriptor == UdpReceiverBlockDefinition.PortProperty)
            {
                this.socketPool.Unsubscribe(this);
                // Ports are clamped to 0..65535, so 70000 becomes 65535 and -5 becomes 0.
                // Resubscribing needs an address, so a port set before the address is stored and
                // used once the address arrives.
                this.port = Math.Max(0, Math.Min(65535, (int)((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value));
                if (this.address != null)
                {
                    this.socketPool.Subscribe(this, this.address, this.port);
                }
            }
            else if (property.Descriptor == UdpReceiverBlockDefinition.EncodingProperty)
            {
                this.encoding = ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<StringEncoding>)property).Value;
                this.delimiterBytes = this.delimiter != null ? BinUtils.StringToBin(this.delimiter, this.encoding) : null;
            }
            else if (property.Descriptor == UdpReceiverBlockDefinition.TextProperty)
            {
                this.delimiter = ((RuntimeBlockProperty<string>)property).Value;
                this.delimiterBytes = this.delimiter != null ? BinUtils.StringToBin(this.delimiter, this.encoding) : null;
            }
        }

        /// <summary>
        /// Receiving is driven by datagrams rather than by runs, so a run does nothing and reports
        /// success.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        /// <summary>
        /// Runs on the pool's receive thread while the socket's listener list is locked. Datagrams
        /// are dropped while the block is disabled and when data is null.
        /// </summary>
        void IUdpSocketListener.HandleDatagram(byte[] data, IPEndPoint sender)
        {
            if (!this.Enabled)
            {
                return;
            }

            if (data == null)
            {
                return;
            }

            string message;
            // Ascii and Utf8 select those decoders; any other encoding value falls back to
            // Encoding.Default.
            switch (this.encoding)
            {
                case StringEncoding.Ascii:
                    message = Encoding.ASCII.GetString(data);
                    break;
                case StringEncoding.Utf8:
                    message = Encoding.UTF8.GetString(data);
                    break;
                default:
                    message = Encoding.Default.GetString(data);
                    break;
            }

            // Without a delimiter, each datagram becomes one message, published with the sender
            // address and port before the received event fires.
            if (this.delimiterBytes == null || this.delimiterBytes.Length == 0)
            {
                this.messagePort.SetValueFromOwner(this, message);
                ((RuntimeDataPort)this.senderAddressPort).SetValueFromOwner(this, sender.Address);
                this.senderPortPort.SetValueFromOwner(this, sender.Port);
                this.receivedPort.Trigger();
            }
            else
            {
                // With a delimiter, the raw bytes are searched for it, and each match triggers the
                // received port once with the whole decoded datagram as the message. This path
                // does not update the sender address and port, and a datagram without the
                // delimiter triggers nothing. Example: a one-byte newline delimiter in "a\nb\n"
                // gives two triggers.
                bool noMatch;
                int index = BinUtils.IndexOf(data, this.delimiterBytes, out noMatch, 0);
                if (noMatch)
                {
                    // The out flag, not the returned index, decides whether a match was found; -1
                    // ends the loop.
                    index = -1;
                }

                while (index > -1)
                {
                    this.messagePort.SetValueFromOwner(this, message);
                    this.receivedPort.Trigger();
                    // The next search begins at the byte following the matched delimiter.
                    index = BinUtils.IndexOf(data, this.delimiterBytes, out noMatch, index + this.delimiterBytes.Length);
                    if (noMatch)
                    {
                        index = -1;
                    }
                }
            }
        }
    }

    internal sealed class RuntimeUdpReceiveBlockFactory : RuntimeBlockFactory
    {
        private readonly UdpSocketPool socketPool;

        /// <summary>
        /// Every block this factory creates gets the same pool instance.
        /// </summary>
        public RuntimeUdpReceiveBlockFactory(UdpSocketPool socketPool)
            : base(UdpReceiverBlockDefinition.Type)
        {
            this.socketPool = socketPool;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object data, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            return new RuntimeUdpReceiveBlock(model, initializer, id, data, this.socketPool, scheduleMode, parentId);
        }
    }

    internal sealed partial class RuntimeUdpSendBlock : RuntimeBlock, IUdpSocketListener
    {
        private readonly UdpSocketPool socketPool;
        /// <summary>
        /// The block's own client, used when no pooled local socket is set; it is disposed in
        /// OnDestroy.
        /// </summary>
        private readonly UdpClient client;
        private readonly RuntimeEventOutPort sentPort;
        /// <summary>
        /// Pooled socket bound to the chosen local port. It is null when the local port is negative
        /// or Subscribe failed, and sends then go through client.
        /// </summary>
        private ISharedUdpSocket sharedSocket;
        private StringEncoding encoding;
        private IPAddress address;
        private int port;
        private IPEndPoint endPoint;
        private bool destroyed;
        /// <summary>
        /// -1 selects the block's own client; 0 to 65535 binds a pooled socket on all interfaces.
        /// </summary>
        private int localPort;

        /// <summary>
        /// The block joins the pool only to send from a bound local port, so datagrams it receives
        /// are ignored.
        /// </summary>
        public void HandleDatagram(byte[] data, IPEndPoint sender)
        {
        }

        /// <summary>
        /// Runs once: it leaves the pool and disposes the block's own client.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!this.destroyed)
            {
                base.OnDestroy();
                this.socketPool.Unsubscribe(this);
                this.client.Dispose();
                this.destroyed = true;
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == UdpSenderBlockDefinition.AddressProperty)
            {
                if (!IPAddress.TryParse(((RuntimeBlockProperty<string>)property).Value, out this.address))
                {
                    this.address = null;
                }

                // endPoint is rebuilt from address and port together, so either property may
                // arrive first; it stays null while the address is invalid.
                this.endPoint = this.address != null ? new IPEndPoint(this.address, this.port) : null;
            }
            else if (property.Descriptor == UdpSenderBlockDefinition.PortProperty)
            {
                // Clamped like the receive block's port: 70000 becomes 65535 and -5 becomes 0.
                this.port = Math.Max(0, Math.Min(65535, (int)((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value));
                this.endPoint = this.address != null ? new IPEndPoint(this.address, this.port) : null;
            }
            else if (property.Descriptor == UdpSenderBlockDefinition.EncodingProperty)
            {
                this.encoding = ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<StringEncoding>)property).Value;
            }
            else if (property.Descriptor == UdpSenderBlockDefinition.LocalPortProperty)
            {
                // The old pooled socket is released and sharedSocket cleared before the new port
                // is applied, so sends use the block's own client until a new socket is set.
                this.socketPool.Unsubscribe(this);
                this.sharedSocket = null;
                this.localPort = Math.Max(-1, Math.Min(65535, (int)((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value));
                if (this.localPort >= 0)
                {
                    // IPAddress.Any binds on all interfaces, so every registration for Any with
                    // the same local port shares one socket. A null result leaves sends on the
                    // block's own client.
                    this.sharedSocket = this.socketPool.Subscribe(this, IPAddress.Any, this.localPort);
                }
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // The endpoint is read once, so the null check and the send use the same value even if
            // the field is replaced meanwhile.
            IPEndPoint target = this.endPoint;
            // A destroyed block or a missing endpoint reports failure without sending.
            if (this.destroyed || target == null)
            {
                return false;
            }

            bool success = true;
            try
            {
                // Only a run started by a string data port sends; other initiators return true
                // without sending anything.
                if (initiator is RuntimeDataPort<string> inputPort)
                {
                    success = false;
                    // Null text is sent as an empty string, encoded with the current encoding.
                    string text = inputPort.CurrentValue ?? string.Empty;
                    byte[] data = BinUtils.StringToBin(text, this.encoding);
                    if (data != null)
                    {
                        ISharedUdpSocket socket = this.sharedSocket;
                        if (socket != null)
                        {
                            // Success requires the full byte count to be reported sent; a pooled
                            // socket returns 0 once closed, which counts as failure.
                            if (socket.Send(data, data.Length, target) == data.Length)
                            {
                                this.sentPort.Trigger();
                                success = true;
                            }
                        }
                        else
                        {
                            if (this.client.Send(data, data.Length, target) == data.Length)
                            {
                                this.sentPort.Trigger();
                                success = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from encoding or sending becomes a false result instead of
                // propagating.
                success = false;
            }

            return success;
        }
    }

    internal sealed class RuntimeUdpSendBlockFactory : RuntimeBlockFactory
    {
        private readonly UdpSocketPool socketPool;

        public RuntimeUdpSendBlockFactory(UdpSocketPool socketPool)
            : base(UdpSenderBlockDefinition.Type)
        {
            this.socketPool = socketPool;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object data, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            return new RuntimeUdpSendBlock(model, initializer, id, data, this.socketPool, scheduleMode, parentId);
        }
    }
}
