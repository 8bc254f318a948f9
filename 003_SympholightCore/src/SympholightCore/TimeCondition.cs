/*
 * Provides workflow runtime blocks and the factories that create them: a time-window condition,
 * UDP receive and send blocks built on a shared socket pool, a boolean AND, an astronomic edge
 * trigger and a value comparison. Factories that need shared dependencies, such as a date-time
 * provider or the UdpSocketPool, hold one instance and pass it into every block they create.
 * Blocks publish results by setting values on their own output ports and firing event ports when
 * the engine calls RunInternal. Several blocks ask their owner to schedule them again when
 * properties or connections change. UDP blocks register with the pool as listeners, and each
 * pooled socket runs its own receive thread that hands every datagram to all of its listeners.
 */
namespace SympholightCore
{
    using Torverex.Base.Data;
    using Torverex.Base.Utils;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using SympholightCore.Workflow.Blocks.Data;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    internal partial class TimeConditionRuntimeBlock : RuntimeBlock
    {
        /// <summary>
        /// Source of the current time. Every date and time test reads Now from it rather than from
        /// the system clock, and reads it again for each test.
        /// </summary>
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly RuntimeDataPort<bool> output;
        /// <summary>
        /// When true, RunInternal publishes the negation of IsActive.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.BooleanBlockProperty invert;
        /// <summary>
        /// Selects which check IsActive applies once the time-of-day window has passed: Once,
        /// Daily, Weekly or Monthly.
        /// </summary>
        private readonly SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<Period> period;
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty onceDate;
        /// <summary>
        /// Daily repeat interval in days, counted from startDate. Values below 1 match every day.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty dailyInterval;
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty startDate;
        /// <summary>
        /// Weekly repeat interval in weeks, counted from the Monday of startDate's week. Values
        /// below 1 match every week.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weeklyInterval;
        /// <summary>
        /// Bit mask of weekdays, from Monday as bit value 1 to Sunday as bit value 64.
        /// monthWeekDays uses the same layout.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weekDays;
        /// <summary>
        /// Bit mask of months, where bit 0 is January and bit 11 is December.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty months;
        /// <summary>
        /// In Monthly mode, true selects the daysOfMonth mask; false selects the weeksOfMonth and
        /// monthWeekDays pair.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.BooleanBlockProperty useDaysOfMonth;
        /// <summary>
        /// Bit values 1, 2, 4 and 8 select the first to fourth week of the month; the value 16
        /// selects the last seven days.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weeksOfMonth;
        /// <summary>
        /// Bit 0 is day 1 of the month, so day 31 is bit 30.
        /// </summary>
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty daysOfMonth;
        private readonly SympholightCore.Workflow.Engine.Int64BlockProperty monthWeekDays;
        /// <summary>
        /// Only the time-of-day parts of startTime and endTime are used; their dates are ignored.
        /// </summary>
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty startTime;
        private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty endTime;
        /// <summary>
        /// Backing delegate for the EA event. It is raised after each evaluation in RunInternal,
        /// and also from IsActive when the current time is past the window end.
        /// </summary>
        private EventHandler evaluated;
        public event EventHandler EA
        {
            // Synchronized locks on the block instance, so concurrent subscribe and unsubscribe
            // calls cannot lose handlers during Delegate.Combine or Delegate.Remove.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.evaluated = (EventHandler)Delegate.Combine(this.evaluated, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.evaluated = (EventHandler)Delegate.Remove(this.evaluated, value);
            }
        }

        /// <summary>
        /// Evaluates the condition, writes it to the output port, then notifies EA subscribers. It
        /// never waits on other blocks and always reports success.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool active = this.invert.Value ? !this.IsActive() : this.IsActive();
            this.output.SetValueFromOwner(this, active);
            if (this.evaluated != null)
            {
                this.evaluated(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Checks the daily time-of-day window first and only then the period-specific date rule. A
        /// matching date outside the window is therefore still inactive.
        /// </summary>
        private bool IsActive()
        {
            Period period = this.period.Value;
            DateTime start, end, referenceDate;
            DateTime dateTime = this.dateTimeProvider.Now;

            // Today's date combined with the configured times gives concrete start and end
            // instants to compare with Now.
            start = dateTime.Date.Add(this.startTime.Value.TimeOfDay);
            dateTime = this.dateTimeProvider.Now;
            end = dateTime.Date.Add(this.endTime.Value.TimeOfDay);
            // A window whose end is at or before its start is taken to run past midnight. Example:
            // 22:00 to 06:00 ends at 06:00 tomorrow, or, before 06:00, started at 22:00 yesterday.
            if (end <= start)
            {
                if (this.dateTimeProvider.Now < end)
                    start = start.AddDays(-1);
                else
                    end = end.AddDays(1);
            }

            // The window is inclusive at both ends, so Now equal to start or end counts as inside.
            if (this.dateTimeProvider.Now < start)
                return false;
            else if (this.dateTimeProvider.Now > end)
            {
                if (this.evaluated != null)
                    this.evaluated(this, EventArgs.Empty);
                return false;
            }

            // startDate anchors the Daily and Weekly repeat intervals; Once and Monthly do not use
            // it.
            referenceDate = this.startDate.Value;
            switch (period)
            {
                case Period.Once:
                    return IsOnceDate();
                case Period.Daily:
                    return IsDailyMatch(referenceDate);
                case Period.Weekly:
                    return IsWeeklyMatch(referenceDate);
                case Period.Monthly:
                    return IsMonthlyMatch();
            }
            // An unrecognised Period value never matches.
            return false;
        }

        /// <summary>
        /// Matches only on the calendar day of onceDate, regardless of its time part.
        /// </summary>
        private bool IsOnceDate()
        {
            return this.onceDate.Value.Date == this.dateTimeProvider.Now.Date;
        }

        /// <summary>
        /// Counts whole days from referenceDate to today and matches every interval-th day.
        /// Example: with referenceDate ten days ago and interval 5, days is 10 and 10 % 5 == 0, so
        /// it matches; with interval 3 it does not.
        /// </summary>
        private bool IsDailyMatch(DateTime referenceDate)
        {
            DateTime today = this.dateTimeProvider.Now.Date;
            int interval = (int)this.dailyInterval.Value;
            // Rounding absorbs any time-of-day part in referenceDate, since today is a bare date.
            int days = (int)(Math.Round((today - referenceDate).TotalDays) + 0.25);
            if (interval < 1)
                return true;
            else
                return days % interval == 0;
        }

        /// <summary>
        /// Matches when today's week is a multiple of the interval away from referenceDate's week
        /// and today's weekday bit is set in weekDays.
        /// </summary>
        private bool IsWeeklyMatch(DateTime referenceDate)
        {
            int interval = (int)this.weeklyInterval.Value;
            int dayMask = (int)this.weekDays.Value;
            DateTime startMonday = referenceDate;
            // Each step of 23 hours 30 minutes moves back at most one calendar day, so no weekday
            // is skipped on the way back to Monday. The following .Date drops the leftover time.
            while (startMonday.DayOfWeek != DayOfWeek.Monday)
                startMonday = startMonday.Subtract(new TimeSpan(23, 30, 0));
            startMonday = startMonday.Date;
            DateTime currentMonday = this.dateTimeProvider.Now.Date;
            while (currentMonday.DayOfWeek != DayOfWeek.Monday)
                currentMonday = currentMonday.Subtract(new TimeSpan(23, 30, 0));
            currentMonday = currentMonday.Date;
            // Weeks between the two Mondays. Example: Mondays 21 days apart give 3 weeks, which
            // matches interval 3 but not interval 2.
            int weeks = (int)(Math.Round((currentMonday - startMonday).TotalDays / 7.0) + 0.25);
            if (interval >= 1 && weeks % interval != 0)
                return false;
            // Only today's weekday is tested, so a week that passes the interval check still needs
            // today's day bit.
            switch (this.dateTimeProvider.Now.Date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return (dayMask & 1) != 0;
                case DayOfWeek.Tuesday:
                    return (dayMask & 2) != 0;
                case DayOfWeek.Wednesday:
                    return (dayMask & 4) != 0;
                case DayOfWeek.Thursday:
                    return (dayMask & 8) != 0;
                case DayOfWeek.Friday:
                    return (dayMask & 16) != 0;
                case DayOfWeek.Saturday:
                    return (dayMask & 32) != 0;
                case DayOfWeek.Sunday:
                    return (dayMask & 64) != 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Today's month bit must be set first. Then either today's day-of-month bit or a matching
        /// weekday within a selected week of the month decides the result.
        /// </summary>
        private bool IsMonthlyMatch()
        {
            int monthMask = (int)this.months.Value;
            int bit = 1;
            // Shifting by Month - 1 puts January at bit value 1 and December at bit value 2048.
            // Example: March tests bit value 4.
            if ((monthMask & bit << this.dateTimeProvider.Now.Date.Month - 1) == 0)
                return false;
            if (this.useDaysOfMonth.Value)
            {
                long dayMask = this.daysOfMonth.Value;
                int dayBit = 1;
                DateTime dateTime = this.dateTimeProvider.Now;
                int dayIndex = dateTime.Date.Day - 1;
                // Example: the 5th of the month tests bit value 16 (1 << 4).
                return (dayMask & (long)(dayBit << dayIndex)) != 0L;
            }
            else
            {
                int weekMask = (int)this.weeksOfMonth.Value;
                int dayMask = (int)this.monthWeekDays.Value;
                bool dayMatches = false;
                DateTime dateTime = this.dateTimeProvider.Now;
                DayOfWeek dayOfWeek = dateTime.Date.DayOfWeek;
                // Uses the same weekday bit layout as IsWeeklyMatch, here read from monthWeekDays.
                switch (dayOfWeek)
                {
                    case DayOfWeek.Monday:
                        dayMatches = (dayMask & 1) != 0;
                        break;
                    case DayOfWeek.Tuesday:
                        dayMatches = (dayMask & 2) != 0;
                        break;
                    case DayOfWeek.Wednesday:
                        dayMatches = (dayMask & 4) != 0;
                        break;
                    case DayOfWeek.Thursday:
                        dayMatches = (dayMask & 8) != 0;
                        break;
                    case DayOfWeek.Friday:
                        dayMatches = (dayMask & 16) != 0;
                        break;
                    case DayOfWeek.Saturday:
                        dayMatches = (dayMask & 32) != 0;
                        break;
                    case DayOfWeek.Sunday:
                        dayMatches = (dayMask & 64) != 0;
                        break;
                }
                if (!dayMatches)
                    return false;
                bool weekMatches = false;
                // Several week bits may be set, and any one whose week contains today is enough.
                // The last-week bit is checked on top of the first four.
                for (int index = 0; index < 4; ++index)
                {
                    if ((weekMask & 1 << index) != 0 && this.IsNthWeekOfMonth(index + 1))
                        weekMatches = true;
                }
                if ((weekMask & 16) != 0 && this.IsLastWeekOfMonth())
                    weekMatches = true;
                return weekMatches;
            }
        }

        /// <summary>
        /// Tests whether today is in the given week of the month, where week n covers days 7n-6 to
        /// 7n. Going back 7n days must leave the month while going back 7(n-1) days must stay in
        /// it. Example: on the 10th, week 2 goes back 14 days into the previous month but only 7
        /// days to the 3rd, so it matches.
        /// </summary>
        private bool IsNthWeekOfMonth(int week)
        {
            DateTime dateTime = this.dateTimeProvider.Now;
            dateTime = dateTime.Date;
            dateTime = dateTime.Subtract(new TimeSpan(week * 7, 0, 0, 0));

            if (dateTime.Month != this.dateTimeProvider.Now.Date.Month)
            {
                dateTime = this.dateTimeProvider.Now;
                dateTime = dateTime.Date;
                dateTime = dateTime.Subtract(new TimeSpan((week - 1) * 7, 0, 0, 0));
                if (dateTime.Month == this.dateTimeProvider.Now.Date.Month)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for the final seven days of any month, because adding a week then crosses into the
        /// next month; this can overlap week 4. Example: in a 31-day month, days 25 to 31.
        /// </summary>
        private bool IsLastWeekOfMonth()
        {
            DateTime dateTime = this.dateTimeProvider.Now;
            dateTime = dateTime.Date;
            dateTime = dateTime.Add(new TimeSpan(7, 0, 0, 0));
            return dateTime.Month != this.dateTimeProvider.Now.Date.Month;
        }
    }

    /// <summary>
    /// Creates time-condition blocks and passes each one the date-time provider given to the
    /// factory.
    /// </summary>
    internal sealed class TimeConditionBlockFactory : RuntimeBlockFactory
    {
        private readonly IDateTimeProvider dateTimeProvider;

        public TimeConditionBlockFactory(IDateTimeProvider dateTimeProvider)
            : base(TimeConditionBlock.Type)
        {
            this.dateTimeProvider = dateTimeProvider;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifier, Guid guid, object tag, WorkflowScheduleModes scheduleMode, Guid ownerGuid)
        {
            return new TimeConditionRuntimeBlock(model, notifier, guid, tag, scheduleMode, ownerGuid, this.dateTimeProvider);
        }
    }

    /// <summary>
    /// Shares one bound UDP socket among all listeners that ask for the same local address and
    /// port. A socket is closed once its last listener is removed.
    /// </summary>
    internal sealed class UdpSocketPool : IDisposable
    {
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool disposed;
        private readonly List<UdpSocketPool.SharedUdpSocket> sockets;
        /// <summary>
        /// Protects the sockets list. Each socket's listener list has its own lock; when both are
        /// held, this one is taken first.
        /// </summary>
        private readonly object syncRoot;

        public UdpSocketPool()
        {
            this.sockets = new List<UdpSocketPool.SharedUdpSocket>();
            this.syncRoot = new object();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Closes every pooled socket and empties the list. Listeners are not told.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
                return;
            if (disposing)
            {
                lock (this.syncRoot)
                {
                    for (int index = 0; index < this.sockets.Count; ++index)
                        this.sockets[index].E();
                    this.sockets.Clear();
                }
            }
            this.disposed = true;
        }

        /// <summary>
        /// Returns the existing socket for the address and port, or binds a new one, then adds the
        /// listener to it. Returns null when the socket cannot be created, for example when the
        /// port is already bound elsewhere.
        /// </summary>
        public NBB H(SBB listener, IPAddress address, int port)
        {
            UdpSocketPool.SharedUdpSocket socket = (UdpSocketPool.SharedUdpSocket)null;
            lock (this.syncRoot)
            {
                for (int index = 0; index < this.sockets.Count; ++index)
                {
                    UdpSocketPool.SharedUdpSocket candidate = this.sockets[index];
                    // Addresses are compared with IPAddress.Equals, so equal addresses from
                    // separate parses still match.
                    if (candidate.dob.Equals((object)address) && candidate.doc == port)
                    {
                        socket = candidate;
                        break;
                    }
                }
                if (socket == null)
                {
                    try
                    {
                        // Creation happens under the pool lock, so two callers asking for the same
                        // endpoint cannot both bind.
                        socket = new UdpSocketPool.SharedUdpSocket(address, port);
                        this.sockets.Add(socket);
                    }
                    catch (Exception)
                    {
                        return (NBB)null;
                    }
                }
            }
            // The listener is added outside the pool lock but under the socket's own list lock,
            // which the receive thread also holds while delivering.
            lock (socket.dod)
                socket.dod.Add(listener);
            return (NBB)socket;
        }

        /// <summary>
        /// Removes the listener from the first socket that lists it. A socket left with no
        /// listeners is closed and dropped from the pool.
        /// </summary>
        public void H(SBB listener)
        {
            lock (this.syncRoot)
            {
                for (int socketIndex = 0; socketIndex < this.sockets.Count; ++socketIndex)
                {
                    UdpSocketPool.SharedUdpSocket socket = this.sockets[socketIndex];
                    lock (socket.dod)
                    {
                        int listenerIndex = socket.dod.IndexOf(listener);
                        if (listenerIndex > -1)
                        {
                            socket.dod.RemoveAt(listenerIndex);
                            if (socket.dod.Count == 0)
                            {
                                socket.E();
                                this.sockets.RemoveAt(socketIndex);
                            }
                            // The loop stops after the first match, so removing from the list
                            // during iteration cannot skip an element.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One bound UdpClient plus the listeners sharing it. A background thread hands every
        /// received datagram to all listeners.
        /// </summary>
        private sealed class SharedUdpSocket : NBB
        {
            /// <summary>
            /// Bound local address; the pool uses it as part of the lookup key.
            /// </summary>
            public readonly IPAddress dob;
            /// <summary>
            /// Bound local port; the other part of the pool's lookup key.
            /// </summary>
            public readonly int doc;
            /// <summary>
            /// Registered listeners. Lock this list before reading or changing it, because the
            /// receive thread iterates it.
            /// </summary>
            public readonly List<SBB> dod;
            private UdpClient client;
            private bool running;
            private readonly ILog log;

            public SharedUdpSocket(IPAddress address, int port)
            {
                this.log = LogManager.GetLogger(EHC.H(1108), EHC.H(9915));
                this.dob = address;
                this.doc = port;
                // Constructing the UdpClient binds at once, so a busy endpoint throws here and the
                // pool returns null. The receive buffer is set to 32 MiB, and EnableBroadcast
                // allows sending to broadcast addresses.
                this.client = new UdpClient(new IPEndPoint(address, port))
                {
                    Client = {
                        ReceiveBufferSize = 33554432
                    },
                    EnableBroadcast = true
                };
                this.dod = new List<SBB>();
                // running must be true before the thread starts, or ReceiveLoop would exit at
                // once.
                this.running = true;
                // The thread starts from the constructor, so receiving begins as soon as the
                // socket exists.
                Thread thread = new Thread(new ThreadStart(this.ReceiveLoop))
                {
                    Name = EHC.H(337666)
                };
                try
                {
                    thread.Start();
                }
                catch (ThreadStateException ex)
                {
                    this.log.Error((object)(EHC.H(337703) + ex.Message + EHC.H(56697) + ex.StackTrace));
                }
            }

            /// <summary>
            /// Stops the socket. running is cleared first so that the exception Close raises out of
            /// the blocked Receive is not logged and the loop ends. Once client is null, further
            /// calls do nothing.
            /// </summary>
            public void E()
            {
                if (this.client == null)
                    return;
                try
                {
                    this.running = false;
                    this.client.Close();
                }
                catch (SocketException)
                {
                }
                this.client = (UdpClient)null;
            }

            /// <summary>
            /// Sends through the shared socket and returns the number of bytes sent, or 0 once
            /// stopped.
            /// </summary>
            public int H(byte[] data, int length, IPEndPoint target)
            {
                if (!this.running)
                    return 0;
                else
                    return this.client.Send(data, length, target);
            }

            /// <summary>
            /// Runs on the socket's own thread until E clears running.
            /// </summary>
            private void ReceiveLoop()
            {
                // The local copy keeps Receive working on the same client even after E sets the
                // field to null.
                UdpClient receiver = this.client;
                while (this.running)
                {
                    try
                    {
                        IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
                        // The inner loop ends when E nulls client. The outer loop restarts
                        // receiving after an error while the socket is still running.
                        while (this.client != null)
                        {
                            byte[] data = receiver.Receive(ref remoteEP);
                            // Listeners are called on this thread while the list is locked, so a
                            // listener that blocks delays every other listener of this socket.
                            lock (this.dod)
                            {
                                for (int index = 0; index < this.dod.Count; ++index)
                                    this.dod[index].V(data, remoteEP);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors after E are expected from closing and are not logged.
                        if (this.running)
                        {
                            this.log.ErrorFormat(EHC.H(337550), (object)ex.Message);
                            this.log.Debug((object)EHC.H(337613), ex);
                        }
                    }
                }
            }
        }
    }

    internal sealed partial class UdpReceiverRuntimeBlock : RuntimeBlock, SBB
    {
        /// <summary>
        /// Pool through which the block registers itself as a listener for its address and port.
        /// </summary>
        private readonly UdpSocketPool socketPool;
        private readonly RuntimeDataPort<string> receivedData;
        private readonly RuntimeDataPort<string> senderAddress;
        private readonly RuntimeDataPort<long> senderPort;
        private readonly RuntimeEventOutPort receivedTrigger;
        /// <summary>
        /// Null while the address property does not parse; in that case the block is not registered
        /// with any socket.
        /// </summary>
        private IPAddress listenAddress;
        private int listenPort;
        private StringEncoding encoding;
        private string delimiter;
        /// <summary>
        /// The delimiter encoded with the current encoding. It is rebuilt whenever the encoding or
        /// the delimiter changes, so the two always agree.
        /// </summary>
        private byte[] delimiterBytes;
        private bool destroyed;
        /// <summary>
        /// Unregisters from the pool; the destroyed flag makes repeat calls do nothing.
        /// </summary>
        protected override void OnDestroy()
        {
            if (this.destroyed)
                return;
            base.OnDestroy();
            this.socketPool.H((SBB)this);
            this.destroyed = true;
        }

        /// <summary>
        /// Address and port changes always unregister first and then register again with the new
        /// pair, so the block is not left listening on the old endpoint.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == HAB.ahm)
            {
                this.socketPool.H((SBB)this);
                if (!IPAddress.TryParse(((JLE)property).Value, out this.listenAddress))
                {
                    this.listenAddress = (IPAddress)null;
                }
                else
                {
                    this.socketPool.H((SBB)this, this.listenAddress, this.listenPort);
                }
            }
            else if (property.Descriptor == HAB.ahn)
            {
                this.socketPool.H((SBB)this);
                // Port values are clamped to 0–65535. Example: 70000 becomes 65535 and -5 becomes
                // 0.
                this.listenPort = Math.Max(0, Math.Min((int)ushort.MaxValue, (int)((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value));
                // Without a valid address there is nothing to bind, so only the port is stored.
                if (this.listenAddress == null)
                    return;
                this.socketPool.H((SBB)this, this.listenAddress, this.listenPort);
            }
            else if (property.Descriptor == HAB.ahl)
            {
                this.encoding = ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<StringEncoding>)property).Value;
                // Re-encoding here keeps delimiterBytes in step with the new encoding.
                this.delimiterBytes = this.delimiter != null ? BinUtils.StringToBin(this.delimiter, this.encoding) : (byte[])null;
            }
            else
            {
                if (!(property.Descriptor == HAB.ahk))
                    return;
                this.delimiter = ((JLE)property).Value;
                this.delimiterBytes = this.delimiter != null ? BinUtils.StringToBin(this.delimiter, this.encoding) : (byte[])null;
            }
        }

        /// <summary>
        /// Receiving is driven by the socket thread through SBB.V, so an engine run has nothing to
        /// do.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = (List<RuntimeBlock>)null;
            return true;
        }

        /// <summary>
        /// Called on the socket's receive thread for each datagram, and ignored while the block is
        /// disabled.
        /// </summary>
        void SBB.V(byte[] data, IPEndPoint sender)
        {
            if (!this.Enabled)
                return;
            if (data != null)
            {
                string text;
                // ASCII and UTF8 map to those encodings; any other value falls back to
                // Encoding.Default.
                switch (this.encoding)
                {
                    case StringEncoding.ASCII:
                        text = Encoding.ASCII.GetString(data);
                        break;
                    case StringEncoding.UTF8:
                        text = Encoding.UTF8.GetString(data);
                        break;
                    default:
                        text = Encoding.Default.GetString(data);
                        break;
                }
                // With no delimiter, each datagram is published as one message together with the
                // sender address and port, and then the trigger fires.
                if (this.delimiterBytes == null || this.delimiterBytes.Length == 0)
                {
                    this.receivedData.SetValueFromOwner((RuntimeBlock)this, text);
                    ((RuntimeDataPort)this.senderAddress).SetValueFromOwner((RuntimeBlock)this, (object)sender.Address);
                    this.senderPort.SetValueFromOwner((RuntimeBlock)this, (long)sender.Port);
                    this.receivedTrigger.Trigger();
                }
                else
                {
                    bool notFound;
                    // The search runs on the raw bytes, not the decoded text, so the delimiter is
                    // matched in its encoded form.
                    int matchIndex = BinUtils.IndexOf(data, this.delimiterBytes, out notFound, 0);
                    if (notFound)
                        matchIndex = -1;

                    // The trigger fires once per delimiter found in the datagram; a datagram
                    // without the delimiter fires nothing.
                    while (matchIndex > -1)
                    {
                        this.receivedData.SetValueFromOwner((RuntimeBlock)this, text);
                        this.receivedTrigger.Trigger();
                        // The next search begins just after the match, so overlapping occurrences
                        // count once. Example: the delimiter "\r\n" in "a\r\nb\r\n" gives two
                        // triggers.
                        int nextStart = matchIndex + this.delimiterBytes.Length;
                        matchIndex = BinUtils.IndexOf(data, this.delimiterBytes, out notFound, nextStart);
                        if (notFound)
                            matchIndex = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hands the shared UdpSocketPool to every receiver block it creates.
    /// </summary>
    internal sealed class UdpReceiverBlockFactory : RuntimeBlockFactory
    {
        private readonly UdpSocketPool socketPool;

        public UdpReceiverBlockFactory(UdpSocketPool socketPool)
            : base(HAB.H)
        {
            this.socketPool = socketPool;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifier, Guid guid, object tag, WorkflowScheduleModes scheduleMode, Guid ownerGuid)
        {
            return (RuntimeBlock)new UdpReceiverRuntimeBlock(model, notifier, guid, tag, this.socketPool, scheduleMode, ownerGuid);
        }
    }

    internal sealed partial class UdpSenderRuntimeBlock : RuntimeBlock, SBB
    {
        private readonly UdpSocketPool socketPool;
        private readonly RuntimeEventOutPort sentTrigger;
        /// <summary>
        /// Fallback client used for sending when no pooled socket is held.
        /// </summary>
        private readonly UdpClient udpClient;
        /// <summary>
        /// Pooled socket bound to the configured local port. It is null when no local port is set
        /// or binding failed.
        /// </summary>
        private NBB sharedSocket;
        /// <summary>
        /// -1 means no local port; values from 0 to 65535 bind a pooled socket.
        /// </summary>
        private int localPort;
        private StringEncoding encoding;
        private IPAddress targetAddress;
        private int targetPort;
        private IPEndPoint targetEndPoint;
        private bool destroyed;
        /// <summary>
        /// The block registers as a listener only to share a pooled socket; received data is
        /// ignored.
        /// </summary>
        public void V(byte[] data, IPEndPoint sender)
        {

        }

        /// <summary>
        /// Leaves the pool and disposes the fallback client, once only.
        /// </summary>
        protected override void OnDestroy()
        {
            if (this.destroyed)
                return;
            base.OnDestroy();
            this.socketPool.H((SBB)this);
            ((IDisposable)this.udpClient).Dispose();
            this.destroyed = true;
        }


        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if(property.Descriptor == BAB.aht)
            {
                if (!IPAddress.TryParse(((JLE)property).Value, out this.targetAddress))
                {
                    this.targetAddress = (IPAddress)null;
                }
                // The endpoint is rebuilt whenever the address or port changes. It stays null
                // while the address does not parse, which makes RunInternal return false.
                this.targetEndPoint = this.targetAddress != null ? new IPEndPoint(this.targetAddress, this.targetPort) : (IPEndPoint)null;
                return;
            }
            if(property.Descriptor == BAB.ahu)
            {
                this.targetPort = Math.Max(0, Math.Min((int)ushort.MaxValue, (int)((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value));
                this.targetEndPoint = this.targetAddress != null ? new IPEndPoint(this.targetAddress, this.targetPort) : (IPEndPoint)null;
                return;
            }
            if(property.Descriptor == BAB.ahs)
            {
                this.encoding = ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<StringEncoding>)property).Value;
                return;
            }
            if (property.Descriptor != BAB.E)
                return;
            this.socketPool.H((SBB)this);
            this.sharedSocket = (NBB)null;
            // Clamped to -1..65535, so any negative value means no local port and sends go through
            // udpClient.
            this.localPort = Math.Max(-1, Math.Min((int)ushort.MaxValue, (int)((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value));
            if (this.localPort < 0)
                return;
            // Binding to IPAddress.Any shares the socket with other blocks asking for the same
            // port. A null result leaves sends on udpClient.
            this.sharedSocket = this.socketPool.H((SBB)this, IPAddress.Any, this.localPort);
        }

        /// <summary>
        /// Sends the string from a string data port that started the run. Returns false when
        /// destroyed, without a target, when the send is short, or when it throws. Runs started by
        /// anything else return true and send nothing.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = (List<RuntimeBlock>)null;
            // Reading the field once keeps the target stable if a property changes during the run.
            IPEndPoint target = this.targetEndPoint;
            if (this.destroyed || target == null)
                return false;
            bool flag = true;
            try
            {
                RuntimeDataPort<string> runtimeDataPort = initiator as RuntimeDataPort<string>;
                if (runtimeDataPort != null)
                {
                    flag = false;
                    // A null port value is encoded as an empty string.
                    byte[] buffer = BinUtils.StringToBin(runtimeDataPort.CurrentValue ?? string.Empty, this.encoding);
                    if (buffer != null)
                    {
                        NBB socket = this.sharedSocket;
                        if (socket != null)
                        {
                            // Success means every byte was sent. A stopped pooled socket returns
                            // 0, so any non-empty buffer then fails.
                            if (socket.H(buffer, buffer.Length, target) == buffer.Length)
                            {
                                this.sentTrigger.Trigger();
                                flag = true;
                            }
                        }
                        else if (this.udpClient.Send(buffer, buffer.Length, target) == buffer.Length)
                        {
                            this.sentTrigger.Trigger();
                            flag = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }
    }

    internal sealed class UdpSenderBlockFactory : RuntimeBlockFactory
    {
        private readonly UdpSocketPool socketPool;

        public UdpSenderBlockFactory(UdpSocketPool socketPool)
            : base(BAB.H)
        {
            this.socketPool = socketPool;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifier, Guid guid, object tag, WorkflowScheduleModes scheduleMode, Guid ownerGuid)
        {
            return (RuntimeBlock)new UdpSenderRuntimeBlock(model, notifier, guid, tag, this.socketPool, scheduleMode, ownerGuid);
        }
    }

    internal sealed partial class AndRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeDataPort<bool> output;
        /// <summary>
        /// Cached from the invert property in OnPropertyChanged.
        /// </summary>
        private bool invert;

        /// <summary>
        /// ANDs every boolean input data port and every boolean property except the two excluded
        /// descriptors. If any input still waits on upstream blocks, their list is returned and the
        /// output stays unchanged until a later run.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = (List<RuntimeBlock>)null;
            // Starts true, so a block with no inputs outputs true, or false when inverted.
            bool flag = true;
            for (int index = 0; index < this.Ports.Count; ++index)
            {
                RuntimeDataPort<bool> runtimeDataPort = this.Ports[index] as RuntimeDataPort<bool>;
                // The block's own output port is skipped so its last value is not fed back in.
                if (runtimeDataPort != null && runtimeDataPort != this.output)
                {
                    List<RuntimeBlock> portWaitingForBlocks;
                    bool portValue;
                    runtimeDataPort.GetValue((RuntimeDataPort)runtimeDataPort, out portValue, out portWaitingForBlocks);
                    if (portWaitingForBlocks == null)
                    {
                        flag &= portValue;
                    }
                    else
                    {
                        if (waitingForBlocks == null)
                            waitingForBlocks = new List<RuntimeBlock>();
                        waitingForBlocks.AddRange((IEnumerable<RuntimeBlock>)portWaitingForBlocks);
                    }
                }
            }
            for (int index = 0; index < this.Properties.Count; ++index)
            {
                SympholightCore.Workflow.Engine.BooleanBlockProperty boolProperty = this.Properties[index] as SympholightCore.Workflow.Engine.BooleanBlockProperty;
                // GAB.aii is the invert flag, as OnPropertyChanged shows; it and GAB.aih are left
                // out of the AND.
                if (boolProperty != null && boolProperty.Descriptor != GAB.aii && boolProperty.Descriptor != GAB.aih)
                    flag = flag && boolProperty.Value;
            }
            if (waitingForBlocks == null)
            {
                if (this.invert)
                    flag = !flag;
                this.output.SetValueFromOwner((RuntimeBlock)this, flag);
            }
            return true;
        }

        /// <summary>
        /// Changes to the invert flag are only cached; any other property change asks the owner to
        /// run the block again.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (GAB.aii == property.Descriptor)
                this.invert = (bool)property.Value;
            else
                this.Owner.ScheduleBlock((RuntimeBlock)this);
        }
    }

    internal sealed class AndBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Single shared instance; the constructor is private.
        /// </summary>
        public static AndBlockFactory arv = new AndBlockFactory();

        private AndBlockFactory()
            : base(GAB.H)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifier, Guid guid, object tag, WorkflowScheduleModes scheduleMode, Guid ownerGuid)
        {
            return (RuntimeBlock)new AndRuntimeBlock(model, notifier, guid, tag, scheduleMode, ownerGuid);
        }
    }

    /// <summary>
    /// Fires its trigger port on the rising edge of EA(), checked at most once per second.
    /// </summary>
    internal sealed class AstronomicTriggerRuntimeBlock : TBB
    {
        private readonly RuntimeEventOutPort triggerPort;
        /// <summary>
        /// HighResolutionCounter timestamps in microseconds.
        /// </summary>
        private long lastTriggerMicros;
        private long lastCheckMicros;
        private bool wasActive;

        public AstronomicTriggerRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifier, Guid guid, object tag, AppConfiguration.DateTimeProvider dateTimeProvider, WorkflowScheduleModes activationMode, Guid ownerGuid)
            : base(model, notifier, AstronomicTriggerBlock.Type, guid, tag, activationMode, ownerGuid, dateTimeProvider)
        {
            this.triggerPort = this.GetPort((IPortDescriptor)AstronomicTriggerBlock.Trigger) as RuntimeEventOutPort;
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            // 1,000,000 microseconds is one second, so timer ticks within a second of the last
            // check are ignored.
            long microsValue = HighResolutionCounter.MicrosValue;
            if (microsValue >= this.lastCheckMicros + 1000000L)
            {
                this.lastCheckMicros = microsValue;
                bool active = this.EA();
                // Fires only on a change from false to true; a result that stays true does not
                // fire again until it has been false. Example: results true, true, false, true at
                // one-second checks fire on the first and the fourth.
                if (!this.wasActive & active)
                {
                    this.wasActive = true;
                    // Also keeps more than one second between triggers.
                    if (microsValue > this.lastTriggerMicros + 1000000L)
                    {
                        this.lastTriggerMicros = microsValue;
                        this.triggerPort.Trigger();
                    }
                }
                if (!active)
                    this.wasActive = false;
            }
        }

        /// <summary>
        /// Output comes from timer callbacks, so engine runs have nothing to do.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = (List<RuntimeBlock>)null;
            return true;
        }
    }

    internal sealed class AstronomicTriggerBlockFactory : RuntimeBlockFactory
    {
        private readonly AppConfiguration.DateTimeProvider dateTimeProvider;

        public AstronomicTriggerBlockFactory(AppConfiguration.DateTimeProvider dateTimeProvider)
            : base(AstronomicTriggerBlock.Type)
        {
            this.dateTimeProvider = dateTimeProvider;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifier, Guid guid, object tag, WorkflowScheduleModes scheduleMode, Guid ownerGuid)
        {
            return (RuntimeBlock)new AstronomicTriggerRuntimeBlock(model, notifier, guid, tag, this.dateTimeProvider, scheduleMode, ownerGuid);
        }
    }

    /// <summary>
    /// Creates comparison blocks. arz is a shared instance, though the constructor stays public.
    /// </summary>
    internal sealed class CompareBlockFactory : RuntimeBlockFactory
    {
        public static CompareBlockFactory arz = new CompareBlockFactory();

        public CompareBlockFactory()
            : base(FNE.adc)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifier, Guid guid, object tag, WorkflowScheduleModes scheduleMode, Guid ownerGuid)
        {
            return (RuntimeBlock)new CompareRuntimeBlock(model, notifier, guid, tag, scheduleMode, ownerGuid);
        }
    }

    internal sealed partial class CompareRuntimeBlock : TLE
    {
        /// <summary>
        /// Boolean result port. It is captured when the port with descriptor FNE.ade is created and
        /// cleared when that port is removed.
        /// </summary>
        private RuntimeDataPort<bool> resultPort;
        private CompareOperator compareOperator;

        /// <summary>
        /// Removing the result port only clears the reference. Removing any other port reschedules
        /// the block once at least three ports and properties remain.
        /// </summary>
        protected override void OnPortRemoved(RuntimePort port)
        {
            base.OnPortRemoved(port);
            if (port == this.resultPort)
            {
                this.resultPort = (RuntimeDataPort<bool>)null;
                return;
            }
            // Three is the smallest combined count at which a run is requested; below that the
            // block stays idle.
            if (this.Ports.Count + this.Properties.Count >= 3)
                this.Owner.ScheduleBlock((RuntimeBlock)this);
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            if (port.PortDescriptor == FNE.ade)
                this.resultPort = (RuntimeDataPort<bool>)port;
            if (this.Ports.Count + this.Properties.Count >= 3)
                this.Owner.ScheduleBlock((RuntimeBlock)this);
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            if (this.Ports.Count + this.Properties.Count >= 3)
                this.Owner.ScheduleBlock((RuntimeBlock)this);
        }

        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            if (this.Ports.Count + this.Properties.Count >= 3)
                this.Owner.ScheduleBlock((RuntimeBlock)this);
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            this.Owner.ScheduleBlock((RuntimeBlock)this);
        }

        protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
        {
            this.Owner.ScheduleBlock((RuntimeBlock)this);
        }

        /// <summary>
        /// Changing the operator caches it and reschedules; a change to the compare-value property
        /// only reschedules.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == FNE.adh)
            {
                this.compareOperator = ((RuntimeBlockProperty<CompareOperator>)property).Value;
                this.Owner.ScheduleBlock((RuntimeBlock)this);
                return;
            }
            if (property.Descriptor.Equals(FNE.adg.PropertyDescriptor))
                this.Owner.ScheduleBlock((RuntimeBlock)this);
        }

        /// <summary>
        /// Compares the input with a value from the compare port if present, otherwise from the
        /// compare property, and writes the result. Returns false, leaving the result port
        /// unchanged, when inputs are pending, when neither source exists, or when conversion
        /// fails.
        /// </summary>
        private bool TryCompare(ref List<RuntimeBlock> waitingForBlocks, RuntimeDataPort input)
        {
            RuntimeDataPort comparePort = this.GetPort(FNE.adg.Identifier) as RuntimeDataPort;
            RuntimeBlockProperty compareProperty = this.BA(FNE.adg.PropertyDescriptor);
            if (comparePort == null && compareProperty == null)
                return false;
            object inputValue;
            List<RuntimeBlock> inputWaitingForBlocks;
            input.GetValue(input, out inputValue, out inputWaitingForBlocks);
            object compareValue = null;
            List<RuntimeBlock> compareWaitingForBlocks = null;
            if (comparePort != null)
                comparePort.GetValue(comparePort, out compareValue, out compareWaitingForBlocks);
            // If either source is still waiting, the caller waits for both waiter lists combined.
            if (inputWaitingForBlocks != null && inputWaitingForBlocks.Count > 0 || compareWaitingForBlocks != null && compareWaitingForBlocks.Count > 0)
            {
                waitingForBlocks = new List<RuntimeBlock>();
                if (inputWaitingForBlocks != null)
                    waitingForBlocks.AddRange((IEnumerable<RuntimeBlock>)inputWaitingForBlocks);
                if (compareWaitingForBlocks != null)
                    waitingForBlocks.AddRange((IEnumerable<RuntimeBlock>)compareWaitingForBlocks);
                return false;
            }
            bool result = false;
            // A null input always yields false.
            if (inputValue != null)
            {
                object rawValue = comparePort != null ? compareValue : compareProperty.GetValue();
                IComparable comparable = inputValue as IComparable;
                object convertedValue;
                try
                {
                    // The compare value is converted to the input's runtime type before comparing.
                    // Example: input int 5 and compare string "7" convert to 7, so SmallerThan
                    // gives true.
                    convertedValue = rawValue != null && inputValue.GetType() != rawValue.GetType() ? Convert.ChangeType(rawValue, inputValue.GetType()) : rawValue;
                }
                catch (Exception)
                {
                    return false;
                }
                // An input that is not IComparable yields false for every operator.
                if (comparable != null)
                {
                    // Operators outside these five leave the result false.
                    switch (this.compareOperator)
                    {
                        case CompareOperator.SmallerThan:
                            result = comparable.CompareTo(convertedValue) < 0;
                            break;
                        case CompareOperator.GreaterThan:
                            result = comparable.CompareTo(convertedValue) > 0;
                            break;
                        case CompareOperator.SmallerThanOrEquals:
                            result = comparable.CompareTo(convertedValue) <= 0;
                            break;
                        case CompareOperator.GreaterThanOrEquals:
                            result = comparable.CompareTo(convertedValue) >= 0;
                            break;
                        case CompareOperator.Equals:
                            result = comparable.CompareTo(convertedValue) == 0;
                            break;
                    }
                }
            }
            this.resultPort.SetValueFromOwner((RuntimeBlock)this, result);
            return true;
        }
    }
}
