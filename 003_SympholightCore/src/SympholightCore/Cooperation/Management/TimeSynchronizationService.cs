using Torverex.Base.Collections.PriorityList;
using Torverex.Base.Utils;
using SympholightCore.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using System;

namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// Dieser "Dienst" ist für die Synchronisation der t0 Zeiten zwischen
    /// verknüpften Instanzen zuständig.
    /// 
    /// t0 Zeit: Das ist die Zeit, zu der die Engine der Instanz gestartet wurde.
    /// </summary>
    internal class TimeSynchronizationService : ITimeSynchronizationService, IDisposable
    {
        private readonly CooperationManager cooperationManager;
        private readonly object              syncRoot = new object();
        private readonly ShowManagement.Persistence.ShowFileManager showFileManager;
        private readonly Torverex.OldRenderEngine.Engine.Core.EngineCore engineCore;
        private readonly Guid instanceUid;
        private readonly SympholightCore.ENet.Management.IENetSympholightDataProvider dataProvider;
        private readonly Random random;
        /// <summary>
        /// Candidates are ordered by master clock distance and keyed by instance id, so index 0 is
        /// the peer closest to the master clock.
        /// </summary>
        private readonly PriorityList<Guid, ushort, Tuple<ENetDeviceInfoSympholight,LiveENet2InterfaceSympholight>> masterClockCandidates;
        private readonly System.Timers.Timer requestTimer;
        private readonly System.Timers.Timer supervisionTimer;
        /// <summary>
        /// Zeitstempel der letzten Synchronisation.
        /// </summary>
        private DateTime lastSyncTime = new DateTime(2000, 1, 1);
        /// <summary>
        /// Incoming messages pass through this queue, so that message handling runs apart from the
        /// receive path.
        /// </summary>
        private CooperativeRendering.MessageDispatcher queue;
        private bool isSynchronized;
        /// <summary>
        /// Gibt an, ob die Engine läuft.
        /// </summary>
        private bool isEngineRunning;
        private bool disposed = false;
        private readonly CooperativeRendering.TransactionNumberGenerator transactionNumberProvider;
        internal TimeSynchronizationService(CooperationManager manager, ShowManagement.Persistence.ShowFileManager fileManager)
        {
            cooperationManager = manager;
            showFileManager = fileManager;
            engineCore = manager.Core;
            this.engineCore.Started += this.OnEngineStarted;
            this.engineCore.Stopped += this.OnEngineStopped;
            this.instanceUid = manager.InstanceUid;
            this.dataProvider = manager.ENetManager;
            this.masterClockCandidates = new PriorityList<Guid, ushort, Tuple<ENetDeviceInfoSympholight, LiveENet2InterfaceSympholight>>();
            // Seeding with the instance id's hash gives each instance its own request interval and
            // candidate choice, yet the same values on every start.
            this.random = new Random(this.instanceUid.GetHashCode());
            // A random period from 3000 to 3500 ms keeps linked instances from sending requests in
            // lockstep.
            this.requestTimer = new System.Timers.Timer((double)this.random.Next(3000, 3500));
            this.requestTimer.Elapsed += this.OnRequestTimerElapsed;
            // Checks every 20 s; a sync is still counted as current if it happened within the last
            // 8 s.
            this.supervisionTimer = new System.Timers.Timer(20000.0);
            this.supervisionTimer.Elapsed += this.OnSupervisionTimerElapsed;
            // Starts transaction numbers from a random value, so responses that belong to another
            // instance's requests do not match.
            this.transactionNumberProvider = new CooperativeRendering.TransactionNumberGenerator(random.Next());
            queue = new CooperativeRendering.MessageDispatcher();
            // Set before any timer starts, so the first supervision check reports only real
            // changes.
            this.IsSynchronized = false;
            queue.Start();
            this.requestTimer.Start();
            this.supervisionTimer.Start();

        }

        /// <summary>
        /// Freigabe des Objekts.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // A second call does nothing, because the queue has already been released and set to
            // null.
            if (disposed) return;

            if (disposing)
            {
                // Objektzeiger freigeben
                this.requestTimer.Elapsed -= this.OnRequestTimerElapsed;
                this.requestTimer.Stop();
                this.supervisionTimer.Elapsed -= this.OnSupervisionTimerElapsed;
                this.supervisionTimer.Stop();
                queue.Stop();
                queue.Dispose();
                // Once this is null, EnqueueMessage stops accepting messages through its
                // null-conditional call.
                queue = null;
                this.engineCore.Started -= this.OnEngineStarted;
                this.engineCore.Stopped -= this.OnEngineStopped;
                NonBlockingConsole.Shutdown();
            }
            disposed = true;
        }
        /// <summary>
        /// Zustand der Zeitsynchronisation.
        /// <para/>
        /// gesetzt: true: Die Software ist über das Timer-Netzwerk mit der überge-
        ///               ordneten Master Clock verbunden.
        /// <para/>
        /// gelöscht: false: Die Software ist nicht über das Timer-Netzwerk mit der übergeordneten
        ///                  Master Clock verbunden.
        /// </summary>
        internal bool IsSynchronized
        {
            get { return this.isSynchronized; }
            private set
            {
                // The change event is raised only on a real transition, not every time the
                // supervision timer fires.
                if (this.isSynchronized != value)
                {
                    this.isSynchronized = value;
                    this.OnSynchronizationStateChanged();
                }
            }
        }

        internal CooperativeRendering.TransactionNumberGenerator TimeTransactionNumberProvider
        {
            get { return transactionNumberProvider; }
        }

        internal event EventHandler SynchronizationStateChanged;

        /// <summary>
        /// Can be called after Dispose; the message is then dropped silently.
        /// </summary>
        public void EnqueueMessage(LiveENet2InterfaceSympholight liveInterface, IENet2Message message)
        {
            queue?.Enqueue(new TimeSynchronizationWorkItem(this, liveInterface, message));
        }

        public void OnManagedDevicesChanged(object sender, ListChangedEventArgs<SympholightCore.Cooperation.Model.ManagedCooperationDevice> args)
        {
        }

        public void Restart()
        {
            if (cooperationManager.IsCooperationEnabled)
            {
                // Restarting the queue only happens while cooperation is enabled; with cooperation
                // off, this call does nothing.
                queue.Stop();
                queue.Start();
            }
        }

        /// <summary>
        /// Methode wird von der Verarbeitungsschlaufe für jede eintreffende
        /// ENet-Message aufgerufen um eventuell eine Zeitsynchronisation
        /// anzustossen oder die Antwort auf eine Sync-Anfrage zu
        /// verarbeiten.
        /// </summary>
        /// <param name="liveInterface">Schnittstelle, über die die Message empfangen wurde</param>
        /// <param name="message">Empfangene ENet-Message</param>
        internal void ProcessMessage(LiveENet2InterfaceSympholight liveInterface,  Torverex.Devices.ENet.Protocol.IENet2Message message)
        {
            // Handlers change the candidate list and the master clock distance, so messages are
            // processed one at a time.
            lock (this.syncRoot)
            {
                ENetDeviceInfoSympholight deviceInfo = message as ENetDeviceInfoSympholight;
                // Device info that reports no engine start time (zero) is ignored, so peers whose
                // engine has not started never become candidates.
                if (deviceInfo != null && deviceInfo.EngineStartTime != 0)
                {
                    this.HandleDeviceInfo(deviceInfo, liveInterface);
                    return;
                }
                ENetSympholightSyncRequest syncRequest = message as ENetSympholightSyncRequest;
                if (syncRequest != null)
                {
                    this.HandleSyncRequest(syncRequest, liveInterface);
                    return;
                }
                ENetSympholightSyncResponse syncResponse = message as ENetSympholightSyncResponse;
                if (syncResponse != null)
                {
                    this.HandleSyncResponse(syncResponse, liveInterface);
                }
            }
        }

        /// <summary>
        /// Ereignis-Methode: Die Engine wurde gestoppt.
        /// </summary>
        private void OnEngineStopped(object sender, EventArgs args)
        {
            this.isEngineRunning = false;
        }

        /// <summary>
        /// Ereignis-Methode: Die Engine wurde gestartet.
        /// </summary>
        private void OnEngineStarted(object sender, EventArgs args)
        {
            this.isEngineRunning = true;
        }

        /// <summary>
        /// Sendet eine Anfrage über das Master Clock Netzwerk um die t0-Zeiten der übergeordneten
        /// Master Clock synchronisieren zu wollen.
        /// </summary>
        private void SendSyncRequest(LiveENet2InterfaceSympholight liveInterface)
        {
            ENetSympholightSyncRequest syncRequest = ENet2MessageCreator.CreateENetSympholightSyncRequest(this.instanceUid, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)liveInterface).Identifier, this.TimeTransactionNumberProvider.Next(), Torverex.Base.Utils.HighResolutionCounter.MicrosValue);
            RemoteENet2Device remoteDevice = liveInterface.Device as RemoteENet2Device;
            if (remoteDevice != null)
            {
                remoteDevice.SendMessage(syncRequest, null);
            }
        }
        /// <summary>
        /// Verarbeitet die Antwort der übergeordneten Master Clock auf eine Sync-Anfrage.
        /// </summary>
        /// <param name="syncResponse">Empfangene Antwort</param>
        /// <param name="liveInterface">Schnittstelle, über die die Antwort empfangen wurde</param>
        private void HandleSyncResponse(ENetSympholightSyncResponse syncResponse, LiveENet2InterfaceSympholight liveInterface)
        {
            // Only the response to the most recent request is accepted, so late replies to older
            // requests are discarded.
            if (this.TimeTransactionNumberProvider.Current() == syncResponse.TransactionNumber)
            { // Die Antwort muss zu einer abgeschickten Anfrage gehören.
                this.ApplySynchronization(syncResponse.EngineStartTime, syncResponse.Clock, (ushort)syncResponse.MasterClockDistance, syncResponse.RequestTimestamp, liveInterface);
            }
        }
        private void HandleSyncRequest(ENetSympholightSyncRequest syncRequest, LiveENet2InterfaceSympholight liveInterface)
        {
            // The value 0xffff marks an unsynchronized instance. Once a peer asks this instance
            // for time, it treats itself as the master clock at distance 0.
            if (dataProvider.MasterClockDistance == 0xffff)
            {
                dataProvider.MasterClockDistance = 0;
            }

            ENetSympholightSyncResponse syncResponse = ENet2MessageCreator.CreateENetSympholightSyncResponse(this.instanceUid, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)liveInterface).Identifier, syncRequest.TransactionNumber, Torverex.Base.Utils.HighResolutionCounter.MicrosValue, this.engineCore.StartTime, syncRequest.RequestTimestamp, this.dataProvider.MasterClockDistance);
            RemoteENet2Device remoteDevice = liveInterface.Device as RemoteENet2Device;
            if (remoteDevice != null)
            {
                remoteDevice.SendMessage(syncResponse, null);
            }
            // Answering a request also counts as being in sync for the supervision timer.
            this.lastSyncTime = DateTime.Now;
        }

        /// <summary>
        /// Nimmt eine verknüpfte Instanz mit kleinerer oder gleicher Master Clock Distanz
        /// als Kandidat für die Synchronisation auf.
        /// </summary>
        /// <param name="deviceInfo">Empfangene Geräteinformation</param>
        /// <param name="liveInterface">Schnittstelle, über die die Geräteinformation empfangen wurde</param>
        private void HandleDeviceInfo(ENetDeviceInfoSympholight deviceInfo, LiveENet2InterfaceSympholight liveInterface)
        {
            // A peer only counts when it is a cooperation partner running the same show session
            // and the same saved show.
            if (this.cooperationManager.CooperationManagement.IsCooperationPartner(((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)liveInterface).Identifier) && deviceInfo.ShowSessionId == this.showFileManager.GetShowSessionId() && deviceInfo.ShowSaveId == this.showFileManager.ShowSavedId)
            {
                SympholightCore.Cooperation.Model.ManagedCooperationDevice managedCooperationDevice = this.cooperationManager.InstancesManager.GetManagedDevice(liveInterface);
                if (managedCooperationDevice != null && managedCooperationDevice.IsAvailable && (managedCooperationDevice.IsOnline && managedCooperationDevice.IsShowElement) && deviceInfo.MasterClockDistance <= this.dataProvider.MasterClockDistance)
                {
                    // Candidates build up between request timer ticks and are cleared every time a
                    // master clock is selected.
                    this.masterClockCandidates.Add(deviceInfo.MasterClockDistance, deviceInfo.InstanceId, new Tuple<ENetDeviceInfoSympholight, LiveENet2InterfaceSympholight>(deviceInfo, liveInterface));
                }
            }
        }

        /// <summary>
        /// Ereignismethode: Wird regelmässig ausgelöst um eine Anfrage an eine übergeordnete
        /// Master Clock zur Synchronisation von t0 zu senden.
        /// </summary>
        private void OnRequestTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            if (!cooperationManager.IsCooperationEnabled) return;
            // If there are no candidates, no request is sent, and after 8 s the supervision check
            // reports that sync is lost.
            lock (this.syncRoot)
            {
            if (this.masterClockCandidates.Count > 0)
            {
                Tuple<ENetDeviceInfoSympholight, LiveENet2InterfaceSympholight> firstCandidate = this.masterClockCandidates.GetValueAt(0);
                // Skips the request when even the best candidate is no closer to the master clock
                // and its hash is not above this instance's own; instances that tie therefore do
                // not sync to each other in a loop.
                if (firstCandidate.Item1.MasterClockDistance - this.dataProvider.MasterClockDistance >= 0 && firstCandidate.Item1.InstanceId.GetHashCode() <= this.instanceUid.GetHashCode())
                {
                    return;
                }
                Tuple<ENetDeviceInfoSympholight, LiveENet2InterfaceSympholight> selectedCandidate;
                if (this.TrySelectMasterClock(out selectedCandidate))
                {
                    this.SendSyncRequest(selectedCandidate.Item2);
                }
            }
            }
        }

        /// <summary>
        /// Ereignismethode: Prüft regelmässig, ob die Synchronisation noch besteht.
        /// </summary>
        private void OnSupervisionTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            // Synchronized means synced within 8 s, cooperation on with at least one partner, this
            // device being a show element with its engine running, and a known master clock
            // distance.
            this.IsSynchronized = System.DateTime.Now - this.lastSyncTime <= new System.TimeSpan(0, 0, 0, 8) && (this.cooperationManager.IsCooperationEnabled && !(this.cooperationManager.CooperationManagement.CooperationPartnerIds.Length == 0)
&& (this.cooperationManager.ManagedCooperationDevice != null && this.cooperationManager.ManagedCooperationDevice.IsShowElement && this.isEngineRunning)) && !(this.cooperationManager.MasterClockDistance == ushort.MaxValue);
        }

        /// <summary>
        /// Schreibt die synchronisierte Zeit für t0 in Engine
        /// </summary>
        /// <param name="engineStartTime">t0 der übergeordneten Master Clock</param>
        /// <param name="clock">Uhrzeit der übergeordneten Master Clock beim Antworten</param>
        /// <param name="masterClockDistance">Master Distanz der übergeordneten Master Clock</param>
        /// <param name="requestTimestamp">Eigene Uhrzeit beim Senden der Anfrage</param>
        /// <param name="liveInterface">Schnittstelle, über die die Antwort empfangen wurde</param>
        private void ApplySynchronization(long engineStartTime, long clock, ushort masterClockDistance, long requestTimestamp, LiveENet2InterfaceSympholight liveInterface)
        {
            // The second term is half the round trip, which estimates the one-way delay. Example:
            // master clock 5000, master t0 1000, round trip 400 gives an offset of 4000 + 200 =
            // 4200 µs.
            long offset = clock - engineStartTime + (Torverex.Base.Utils.HighResolutionCounter.MicrosValue - requestTimestamp) / 2L;
            // The StartTime terms cancel out, so the new t0 is the current counter value minus the
            // offset; after this, local elapsed time matches the master's.
            this.engineCore.SetSynchronisationStart(this.engineCore.StartTime + Torverex.Base.Utils.HighResolutionCounter.MicrosValue - this.engineCore.StartTime - offset);
            // Sits one hop further from the master clock than the peer that answered.
            this.dataProvider.MasterClockDistance = (ushort)(masterClockDistance + 1);
            this.lastSyncTime = DateTime.Now;
        }

        /// <summary>
        /// Wählt zufällig einen Eintrag aus der vorderen Hälfte der Prioritätentabelle
        /// und leert die Tabelle danach.
        /// </summary>
        private bool TrySelectMasterClock(out Tuple<ENetDeviceInfoSympholight , LiveENet2InterfaceSympholight> candidate)
        {
            // Random.Next excludes its upper bound, and the bound is truncated toward zero. With 1
            // or 2 candidates the bound is 0, and Next(0,0) returns 0; with 5 candidates the bound
            // is 2, so index 0 or 1 is chosen.
            int index = this.random.Next(0, (int)((double)(this.masterClockCandidates.Count - 1) * 0.5));
            candidate = this.masterClockCandidates.GetValueAt(index);
            // Clearing forces the next round to use fresh device info rather than stale
            // candidates.
            this.masterClockCandidates.Clear();
            return candidate != null;
        }

        private void OnSynchronizationStateChanged()
        {
            // The handler is copied first, so an unsubscribe on another thread cannot null it
            // between the check and the call.
            EventHandler eventHandler = this.SynchronizationStateChanged;
            if (eventHandler == null)
                return;
            eventHandler((object)this, EventArgs.Empty);
        }
    }

}
