/*
 * Mirrors per-device ARGB colours for DALI ballasts and inputs into channel value arrays that the
 * render stage copies each frame. Values arrive either from line-engine property events or from
 * UpdateSymphonyValues, chosen by ArgbSource. ApplyArgb converts each value to a DaliColor and
 * writes it into a working array and into whichever of two alternating buffers is currently the
 * write side. Each write, device creation or channel add or remove sets swapPending; the next
 * UpdateStage flips the buffers under valuesLock and copies the read side into the stage's channel
 * values, and the next ApplyArgb resyncs the new write side from the working array. Channel spec
 * events resize the arrays and keep the device-to-slot maps in step, but only after Initialize has
 * subscribed to them.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Engine;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.OldRenderEngine.Dali.Engine;
using Torverex.OldRenderEngine.Engine;
using Torverex.OldRenderEngine.Engine.Channels;
using Torverex.OldRenderEngine.Engine.Channels.Specification;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Rendering.Data;

#endregion

namespace SympholightCore.DaliSL {
    /// <summary>
    /// Its RenderOutput and DispatchOutput are empty, so all of its effect reaches the render
    /// pipeline through UpdateStage.
    /// </summary>
    public sealed class DaliEngineModule : EngineModule {

        /// <summary>
        /// Decides which path may push ARGB values into the arrays: DevicePropertyChanged applies
        /// them only for SetByLineEngine, UpdateSymphonyValues only for SetByExternalSource.
        /// </summary>
        public enum ArgbValueSource {
            SetByLineEngine,
            SetByExternalSource
        }

        /// <summary>
        /// Held from BeginStateDetailInit until EndStateDetailInit, so the two calls must come in
        /// pairs on the same thread; Monitor.Exit from another thread throws
        /// SynchronizationLockException.
        /// </summary>
        private readonly object stateDetailInitLock = new object();
        private readonly object enabledLock = new object();

        /// <summary>
        /// Assigned three times in the constructor; the Init call for the output pipeline runs
        /// last, so ApplyArgb resolves slots through the output pipeline's live managers.
        /// </summary>
        private readonly LiveModelChannelsManager<DaliColor> ballastLiveChannelsManager;
        private readonly LiveModelChannelsManager<DaliColor> inputLiveChannelsManager;
        private readonly ISystemModel systemModel;
        /// <summary>
        /// Last ARGB seen per device from line-engine events; PreviewLiveValues replays it, and
        /// ApplyArgb drops entries whose device has no ballast or input slot.
        /// </summary>
        private readonly Dictionary<Guid, uint> argbByDevice = new Dictionary<Guid, uint>();
        /// <summary>
        /// Device ID to slot in the ballast arrays; shifted on every insertion and removal so each
        /// device keeps pointing at its own data.
        /// </summary>
        private readonly Dictionary<Guid, int> ballastIndexByDevice;
        private readonly Dictionary<Guid, int> inputIndexByDevice;

        private readonly ChannelSpecsManager ballastChannelSpecsManager;        

        private readonly ChannelSpecsManager inputChannelSpecsManager;
        /// <summary>
        /// Guards argbByDevice only; the value arrays are guarded by valuesLock instead.
        /// </summary>
        private readonly ReaderWriterLockSlim argbLock;

        private volatile DaliBallastChannelsManager outputBallastChannelsManager;
        private volatile DaliInputChannelsManager outputInputChannelsManager;

        private volatile bool enabled = true;

        /// <summary>
        /// UpdateStage uses these in place of the output managers when UseSetupPipeline is true;
        /// ApplyArgb still compares counts against the output managers only.
        /// </summary>
        private volatile DaliBallastChannelsManager setupBallastChannelsManager;

        private volatile DaliInputChannelsManager setupInputChannelsManager;
        private ExternalDaliManager externalDaliManager;

        /// <summary>
        /// Working copy of all ballast slots, rebuilt on each spec change; ballastBackup and
        /// ballastResult alternate, one written by ApplyArgb and the other read by UpdateStage.
        /// </summary>
        private DaliColor[] ballastCurrent;
        private DaliColor[] ballastBackup;
        private DaliColor[] ballastResult;
        private int ballastCount;
        /// <summary>
        /// Set when the write-side buffer may lag ballastCurrent, after a spec removal or a buffer
        /// flip; EnsurePreviewSize clears it once it has copied.
        /// </summary>
        private bool ballastDirty;
        private DaliColor[] inputCurrent;
        private DaliColor[] inputBackup;
        private DaliColor[] inputResult;
        private int inputCount;
        private bool inputDirty;

        /// <summary>
        /// True means writers target the result buffers and UpdateStage reads the backup buffers;
        /// false swaps those roles.
        /// </summary>
        private bool useResultBuffer;
        /// <summary>
        /// Requests a role flip at the next UpdateStage that gets past its early return.
        /// </summary>
        private bool swapPending;

        private readonly object valuesLock;

        public ArgbValueSource ArgbSource;

        private bool useSetupPipeline;

        /// <summary>
        /// Backing delegate for EnabledChanged, updated without a lock by the custom accessors.
        /// </summary>
        private EventHandler enabledChanged;

        public DaliEngineModule(ContentRenderPipeline setupPipeline, ContentRenderPipeline outputPipeline,
            ISystemModel systemModel, ChannelSpecsManager daliBallastChannelSpecsManager,
            ChannelSpecsManager daliInputChannelSpecsManager) : base("DALIEngineHost") {

            // All arrays and counts start empty, so UpdateStage returns early until spec add
            // events size them.
            argbLock = new ReaderWriterLockSlim();
            ballastCurrent = new DaliColor[0];
            ballastBackup = new DaliColor[0];
            ballastResult = new DaliColor[0];
            inputCurrent = new DaliColor[0];
            inputBackup = new DaliColor[0];
            inputResult = new DaliColor[0];
            ArgbSource = ArgbValueSource.SetByLineEngine;
            ballastDirty = false;
            inputDirty = false;
            // Starting with writers on the result buffers means UpdateStage first reads the backup
            // buffers.
            useResultBuffer = true;
            swapPending = false;
            ballastCount = 0;
            inputCount = 0;
            ballastIndexByDevice = new Dictionary<Guid, int>();
            inputIndexByDevice = new Dictionary<Guid, int>();
            valuesLock = new object();

            this.systemModel = systemModel;
            ballastChannelSpecsManager = daliBallastChannelSpecsManager;
            inputChannelSpecsManager = daliInputChannelSpecsManager;

            ballastLiveChannelsManager = outputPipeline.GetLiveModelChannelsManager<DaliColor>(DaliBallastFuncSpec.Class);
            inputLiveChannelsManager = outputPipeline.GetLiveModelChannelsManager<DaliColor>(DaliOsmInputFuncSpec.Class);

            // Init throws InvalidOperationException if either pipeline lacks a DALI ballast or
            // input channels manager, so construction fails rather than leaving a manager null.
            Init(setupPipeline, out ballastLiveChannelsManager, out inputLiveChannelsManager, out setupBallastChannelsManager, out setupInputChannelsManager);
            Init(outputPipeline, out ballastLiveChannelsManager, out inputLiveChannelsManager, out outputBallastChannelsManager, out outputInputChannelsManager);

            // A newly created device forces a buffer flip at the next UpdateStage.
            this.systemModel.DevicesCreated += DevicesCreated;
        }

        private void DevicesCreated(object sender, SystemDeviceEventArgs e) {
            swapPending = true;
        }

        /// <summary>
        /// Read by UpdateStage each frame to choose whose stage details to fill; the values come
        /// from the same arrays either way.
        /// </summary>
        public bool UseSetupPipeline {
            get => useSetupPipeline;
            set => useSetupPipeline = value;
        }

        public ExternalDaliManager ExternalDaliManager {
            get => externalDaliManager;
            // Moves the line add and remove handlers from the old manager to the new one, and on a
            // non-null value first hooks every line engine the manager already holds.
            set {
                if (externalDaliManager != null) {
                    externalDaliManager.ExternalLineAdded -= ExternalLineEngineAdded;
                    externalDaliManager.ExternalLineRemoved -= ExternalLineEngineRemoved;
                }

                externalDaliManager = value;

                if (externalDaliManager != null) {
                    SubscribeToDaliLineEngine();
                    externalDaliManager.ExternalLineAdded += ExternalLineEngineAdded;
                    externalDaliManager.ExternalLineRemoved += ExternalLineEngineRemoved;
                }
            }
        }

        public bool Enabled {
            get => enabled;
            set {
                // An unchanged value skips both the write and the event; the event is raised after
                // enabledLock is released.
                if (enabled == value) {
                    return;
                }

                lock (enabledLock) {
                    enabled = value;
                }

                enabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each loop rebuilds the combined delegate from a snapshot and retries when
        /// Interlocked.CompareExchange finds another thread changed the field in between, so
        /// concurrent subscriptions are not lost.
        /// </summary>
        public event EventHandler EnabledChanged {
            add {
                var eventHandler = this.enabledChanged;
                EventHandler eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    var value2 =
                        (EventHandler) Delegate.Combine(eventHandler2, value);
                    eventHandler =
                        Interlocked.CompareExchange(ref this.enabledChanged, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove {
                var eventHandler = this.enabledChanged;
                EventHandler eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    var value2 =
                        (EventHandler) Delegate.Remove(eventHandler2, value);
                    eventHandler =
                        Interlocked.CompareExchange(ref this.enabledChanged, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Blocks other threads calling BeginStateDetailInit until EndStateDetailInit releases the
        /// lock.
        /// </summary>
        public override void BeginStateDetailInit() {
            Monitor.Enter(stateDetailInitLock);
        }

        public override void EndStateDetailInit() {
            Monitor.Exit(stateDetailInitLock);
        }

        public override void UpdateStage(IStageState state) {
            var ballastChannelsManager = UseSetupPipeline ? setupBallastChannelsManager : outputBallastChannelsManager;
            var inputChannelsManager = UseSetupPipeline ? setupInputChannelsManager : outputInputChannelsManager;
            var valuesByDevice =
                state.FindDetail(ballastChannelsManager.Key) as ChannelsValues<DaliColor>;
            var daliValues =
                state.FindDetail(inputChannelsManager.Key) as ChannelsValues<DaliColor>;

            // Returns only when both sides are unusable (missing detail, zero count, or a length
            // different from the local count); if one side is usable the other is still handled
            // below under its own null and length checks.
            if (valuesByDevice == null || ballastCount == 0 || ballastCount != valuesByDevice.Values.Length) {
                if (daliValues == null || inputCount == 0 || inputCount != daliValues.Values.Length) {
                    return;
                }
            }

            lock (valuesLock) {
                // Flipping under valuesLock makes the buffer writers just filled the read side for
                // this frame; setting dirty makes the next ApplyArgb copy the working array into
                // the new write side before writing.
                if (swapPending) {
                    useResultBuffer = !useResultBuffer;
                    swapPending = false;
                    ballastDirty = true;
                    inputDirty = true;
                }

                if (valuesByDevice != null) {
                    // Reads the buffer writers are not targeting: backup while useResultBuffer is
                    // true, result otherwise.
                    var srcByDevice = ballastBackup;
                    if (!useResultBuffer) {
                        srcByDevice = ballastResult;
                    }

                    // A buffer whose size lags a spec change is not copied, so nothing is written
                    // to that side this frame.
                    if (srcByDevice.Length == valuesByDevice.Values.Length) {
                        Array.Copy(srcByDevice, valuesByDevice.Values, srcByDevice.Length);
                    }
                }

                if (daliValues != null) {
                    var srcInput = inputBackup;
                    if (!useResultBuffer) {
                        srcInput = inputResult;
                    }

                    if (srcInput.Length == daliValues.Values.Length) {
                        Array.Copy(srcInput, daliValues.Values, srcInput.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Returns no detail of its own; UpdateStage fills details found under the channel
        /// managers' keys.
        /// </summary>
        public override IStageStateDetail CreateStageStateDetail() {
            return null;
        }

        /// <summary>
        /// Until this runs, spec changes are not tracked and the counts stay zero; Deinitialize
        /// removes the same two handlers.
        /// </summary>
        public override void Initialize() {
            ballastChannelSpecsManager.ChannelsChanged += DaliBallastChannelSpecsChanged;
            inputChannelSpecsManager.ChannelsChanged += DaliInputChannelSpecsChanged;
        }

        public override void Deinitialize() {
            ballastChannelSpecsManager.ChannelsChanged -= DaliBallastChannelSpecsChanged;
            inputChannelSpecsManager.ChannelsChanged -= DaliInputChannelSpecsChanged;
        }

        public override void InitStageStateDetail(IStageState state) { }

        public override void RenderOutput(IStageState state) { }

        public override void DispatchOutput(long outputTime, IStageState state) { }

        public void PreviewLiveValues() {
            KeyValuePair<Guid, uint>[] array;
            lock (valuesLock) {
                // Resets every ballast slot in all three arrays to a colour with A of 1 and other
                // fields at their defaults; the input arrays are not reset.
                var daliColor = new DaliColor {A = 1f};
                for (var i = 0; i < ballastCurrent.Length; i++) {
                    ballastCurrent[i] = daliColor;
                }

                for (var j = 0; j < ballastResult.Length; j++) {
                    ballastResult[j] = daliColor;
                }

                for (var k = 0; k < ballastBackup.Length; k++) {
                    ballastBackup[k] = daliColor;
                }
            }

            // The map is copied under the read lock and replayed after releasing it, because
            // ApplyArgb may take argbLock's write lock to drop a device, and the replay ignores
            // ArgbSource.
            argbLock.EnterReadLock();
            try {
                array = argbByDevice.ToArray();
            } finally {
                argbLock.ExitReadLock();
            }

            foreach (var keyValuePair in array) {
                ApplyArgb(keyValuePair.Key, keyValuePair.Value);
            }
        }
        internal void UpdateSymphonyValues(Guid deviceId, uint argb) {
            // Values from this path are not recorded in argbByDevice, so PreviewLiveValues cannot
            // replay them.
            if (ArgbSource != ArgbValueSource.SetByExternalSource) {
                return;
            }

            ApplyArgb(deviceId, argb);
        }

        private static void Init(ContentRenderPipeline contentRenderPipeline,
            out LiveModelChannelsManager<DaliColor> ballastLiveManager, out LiveModelChannelsManager<DaliColor> inputLiveManager,
            out DaliBallastChannelsManager ballastManager, out DaliInputChannelsManager inputManager) {
            var channelsManagers = contentRenderPipeline.ChannelsManagers;
            ballastLiveManager = contentRenderPipeline.GetLiveModelChannelsManager<DaliColor>(DaliBallastFuncSpec.Class);
            inputLiveManager = contentRenderPipeline.GetLiveModelChannelsManager<DaliColor>(DaliOsmInputFuncSpec.Class);
            ballastManager = null;
            inputManager = null;
            // Takes the first ballast and first input manager in list order and stops scanning as
            // soon as both are found.
            for (var i = 0; i < channelsManagers.Count; i++) {
                var channelsManager = channelsManagers[i];
                if (ballastManager == null) {
                    ballastManager = channelsManager as DaliBallastChannelsManager;
                }

                if (inputManager == null) {
                    inputManager = channelsManager as DaliInputChannelsManager;
                }

                if (ballastManager != null && inputManager != null) {
                    break;
                }
            }

            if (ballastManager == null) {
                throw new InvalidOperationException("Not channels manager for DALI found in setup pipeline");
            }

            if (inputManager == null) {
                throw new InvalidOperationException("Not channels manager for DALI Input found in setup pipeline");
            }
        }

        private void DaliBallastChannelSpecsChanged(object sender,
            ListChangedEventArgs<IDeviceFunction> e) {
            // Add and Remove rebuild the arrays through the shared helpers, and Remove requests
            // the flip here because its helper does not; Reset empties everything and cancels a
            // pending flip; any other action throws ArgumentOutOfRangeException.
            switch (e.Action) {
                case ListAction.Add:
                    DaliChannelSpecsAdded(e.NewItems, ballastChannelSpecsManager, ballastIndexByDevice, ref ballastCount, ref ballastCurrent, ref ballastBackup, ref ballastResult);
                    return;
                case ListAction.Remove:
                    DaliChannelSpecsRemoved(e.OldItems, ballastIndexByDevice, ref ballastCount, ref ballastDirty, ref ballastCurrent, ref ballastBackup, ref ballastResult);
                    swapPending = true;
                    return;
                case ListAction.Reset:
                    ballastIndexByDevice?.Clear();
                    ballastCurrent = new DaliColor[0];
                    ballastBackup = new DaliColor[0];
                    ballastResult = new DaliColor[0];
                    ballastCount = 0;
                    ballastDirty = false;
                    swapPending = false;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DaliInputChannelSpecsChanged(object sender,
            ListChangedEventArgs<IDeviceFunction> e) {
            // Same handling as the ballast handler, applied to the input arrays, map and count.
            switch (e.Action) {
                case ListAction.Add:
                    DaliChannelSpecsAdded(e.NewItems, inputChannelSpecsManager, inputIndexByDevice, ref inputCount, ref inputCurrent, ref inputBackup, ref inputResult);
                    return;
                case ListAction.Remove:
                    DaliChannelSpecsRemoved(e.OldItems, inputIndexByDevice, ref inputCount, ref inputDirty, ref inputCurrent, ref inputBackup, ref inputResult);
                    swapPending = true;
                    return;
                case ListAction.Reset:
                    inputIndexByDevice?.Clear();
                    inputCurrent = new DaliColor[0];
                    inputBackup = new DaliColor[0];
                    inputResult = new DaliColor[0];
                    inputCount = 0;
                    inputDirty = false;
                    swapPending = false;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DaliChannelSpecsRemoved(IList<IDeviceFunction> fxs,
            Dictionary<Guid, int> indexByDevice, ref int count, ref bool dirty,
            ref DaliColor[] ptrCur, ref DaliColor[] ptrBackup, ref DaliColor[] ptrResult) {
            if (fxs.Count <= 0) {
                return;
            }

            // num is the new slot count and src starts as the first num working entries. Example:
            // count 4, removing the device at slot 1 gives num 3 and src = cur[0], cur[1], cur[2];
            // the shift sets src[1] = src[2] and src[2] = ptrCur[3], leaving cur[0], cur[2],
            // cur[3].
            var num = count - fxs.Count;
            var num2 = count;
            var src = new DaliColor[num];
            if (num2 > 0 && num > 0) {
                Array.Copy(ptrCur, src, num);
            }

            for (var j = 0; j < fxs.Count; j++) {
                var id2 = fxs[j].BusInterface.Device.ID;
                // A device missing from the map leaves num4 at 0, so the shift then starts at the
                // first slot.
                indexByDevice.TryGetValue(id2, out var num4);
                indexByDevice.Remove(id2);
                count--;
                dirty = true;
                // Entries below num move from src; the last one pulls from ptrCur because src was
                // cut short just before it.
                for (var k = num4; k < count; k++) {
                    var num5 = k + 1;
                    if (num5 < num) {
                        src[k] = src[num5];
                    } else if (k < num) {
                        src[k] = ptrCur[num5];
                    }
                }

                // Every remaining device at or above the removed slot moves down one; the keys are
                // copied with ToList so values can be changed during the loop.
                foreach (var key in indexByDevice.Keys.ToList()) {
                    if (indexByDevice[key] >= num4) {
                        indexByDevice[key]--;
                    }
                }
            }

            // The write side gets its own copy while ptrCur takes src, and both are published with
            // count under valuesLock; the read side keeps its old size, so UpdateStage skips it
            // until the flip.
            var array = new DaliColor[num];
            Array.Copy(src, array, num);
            lock (valuesLock) {
                ptrCur = src;
                count = num;
                if (useResultBuffer) {
                    ptrResult = array;
                } else {
                    ptrBackup = array;
                }
            }
        }

        private void DaliChannelSpecsAdded(IList<IDeviceFunction> fxs,
            ChannelSpecsManager mgr, Dictionary<Guid, int> indexByDevice, ref int count,
            ref DaliColor[] ptrCur, ref DaliColor[] ptrBackup, ref DaliColor[] ptrResult) {
            if (fxs.Count <= 0) {
                return;
            }

            // Example: count 2 and one device with channel index 0 gives num 3 and src = c0, c1,
            // default; the shift sets src[2] = c1 and src[1] = c0, then slot 0 becomes opaque
            // black, leaving black, c0, c1.
            var num = count + fxs.Count;
            var num2 = count;
            var src = new DaliColor[num];
            if (num2 > 0 && num > 0) {
                Array.Copy(ptrCur, src, num2);
            }

            for (var i = 0; i < fxs.Count; i++) {
                var deviceFunction = fxs[i];
                // Devices whose type has no layout descriptor get no map entry and no inserted
                // colour, yet num still counts them, so a trailing slot stays at its default.
                if (deviceFunction.BusInterface.Device.Type.LayoutDescriptor == null) {
                    continue;
                }

                var channelIndex = mgr.GetChannelIndex(deviceFunction);
                if (channelIndex >= 0) {
                    // Shifts entries right from the end down to channelIndex + 1 to open the
                    // insertion slot; the j > 0 bound keeps src[j - 1] in range.
                    for (var j = num - 1; j > 0; j--) {
                        if (j <= channelIndex) {
                            break;
                        }

                        src[j] = src[j - 1];
                    }

                    src[channelIndex] = new DaliColor
                                        {A = 1f, R = 0f, G = 0f, B = 0f};
                }

                // Existing devices at or after the insertion slot move up one before the new
                // device is recorded; Dictionary.Add throws ArgumentException if the ID is already
                // mapped.
                foreach (var key in indexByDevice.Keys.ToList()) {
                    var num3 = indexByDevice[key];
                    if (num3 >= channelIndex) {
                        indexByDevice[key] = num3 + 1;
                    }
                }

                indexByDevice.Add(deviceFunction.BusInterface.Device.ID, channelIndex);
            }

            var array = new DaliColor[num];
            Array.Copy(src, array, num);
            lock (valuesLock) {
                ptrCur = src;
                count = num;
                if (useResultBuffer) {
                    ptrResult = array;
                } else {
                    ptrBackup = array;
                }
            }

            // Requests the flip that lets UpdateStage pick up the rebuilt arrays.
            swapPending = true;
        }

        private void SubscribeToDaliLineEngine() {
            foreach (var keyValuePair in externalDaliManager.ExternalLines) {
                SubscribeToDaliLineEngine(keyValuePair.Value.LineEngine);
            }
        }

        /// <summary>
        /// Lines added or removed after the manager was set are hooked and unhooked through these
        /// two handlers.
        /// </summary>
        private void ExternalLineEngineAdded(object sender, A.ExternalDaliLineEventArgs e) {
            SubscribeToDaliLineEngine(e.ExternalLineEngine.LineEngine);
        }

        private void ExternalLineEngineRemoved(object sender, A.ExternalDaliLineEventArgs e) {
            UnsubscribeToDaliLineEngine(e.ExternalLineEngine.LineEngine);
        }

        private void SubscribeToDaliLineEngine(IDaliLineEngine engine) {
            engine.DevicePropertyChanged += DevicePropertyChanged;
        }

        private void UnsubscribeToDaliLineEngine(IDaliLineEngine engine) {
            engine.DevicePropertyChanged -= DevicePropertyChanged;
        }

        private void DevicePropertyChanged(object sender, DaliDevicePropertyEventArgs e) {
            // Only value events for the ARGB visualization property carrying a non-null UInt pass.
            if (e.EventType != DaliDevicePropertyEventArgs.PropertyEventType.Value ||
                e.BasePropertyId != DaliDevicePropertyIds.PropIdArgbVisualization) {
                return;
            }

            if (e.Value == null) {
                return;
            }

            if (e.ValueType != DaliDevicePropertyEventArgs.PropertyValueType.UInt) {
                return;
            }

            // The value is stored whatever ArgbSource says, so PreviewLiveValues can replay it; if
            // storing throws, the event is dropped and finally still releases the write lock.
            argbLock.EnterWriteLock();
            try {
                argbByDevice[e.DeviceId] = (uint) e.Value;
            } catch (Exception) {
                return;
            } finally {
                argbLock.ExitWriteLock();
            }

            // Applied at once only when the line engine is the chosen source.
            if (ArgbSource != ArgbValueSource.SetByLineEngine) {
                return;
            }

            ApplyArgb(e.DeviceId, (uint) e.Value);
        }

        private void ApplyArgb(Guid deviceId, uint argb) {
            // Values are placed only while the local slot counts match the output pipeline's
            // channel managers, and never for an empty device ID.
            if (deviceId == Guid.Empty || ballastCount != outputBallastChannelsManager.Count || inputCount != outputInputChannelsManager.Count) {
                return;
            }

            // Brings each write-side buffer up to date with its working array if a flip or removal
            // left it stale, before any slot is overwritten.
            EnsurePreviewSize(ref ballastDirty, ref ballastCurrent, ref ballastBackup, ref ballastResult, ballastCount);
            EnsurePreviewSize(ref inputDirty, ref inputCurrent, ref inputBackup, ref inputResult, inputCount);

            var deviceFunction = FindDaliOutput(deviceId);
            // Slot lookup uses the output pipeline's live managers, which Init assigned last.
            var channelIndex = ballastLiveChannelsManager.GetChannelIndex(deviceFunction);
            var channelIndex2 = inputLiveChannelsManager.GetChannelIndex(deviceFunction);

            // A device with neither a ballast nor an input slot is forgotten, so PreviewLiveValues
            // stops replaying it.
            if (channelIndex < 0 && channelIndex2 < 0) {
                argbLock.EnterWriteLock();
                argbByDevice.Remove(deviceId);
                argbLock.ExitWriteLock();
                return;
            }

            // The first component from UIntToArgb is not used and A is forced to 1; the other
            // three are scaled by 0.003921569, about 1/255, so 255 becomes 1.0 and 128 about
            // 0.502.
            DaliGeneric.UIntToArgb(argb, out var b, out var b2, out var b3, out var b4);
            var num = 0.003921569f;
            var daliColor = new DaliColor
                            {
                                A = 1f,
                                R = b2 * num,
                                G = b3 * num,
                                B = b4 * num
                            };

            lock (valuesLock) {
                // Each write requests a flip so the next UpdateStage reads the buffer written
                // here.
                swapPending = true;
                // A ballast slot takes priority, so the input arrays are written only when the
                // device has none; each index is checked per array because the arrays can differ
                // in length after a spec change.
                if (channelIndex >= 0) {
                    if (channelIndex < ballastCurrent.Length) {
                        ballastCurrent[channelIndex] = daliColor;
                    }

                    // Only the write-side buffer is touched; the return merely skips the backup
                    // branch.
                    if (useResultBuffer) {
                        if (channelIndex < ballastResult.Length) {
                            ballastResult[channelIndex] = daliColor;
                        }

                        return;
                    }

                    if (channelIndex < ballastBackup.Length) {
                        ballastBackup[channelIndex] = daliColor;
                    }
                } else if (channelIndex2 >= 0) {
                    if (channelIndex2 < inputCurrent.Length) {
                        inputCurrent[channelIndex2] = daliColor;
                    }

                    if (useResultBuffer) {
                        if (channelIndex2 < inputResult.Length) {
                            inputResult[channelIndex2] = daliColor;
                        }

                        return;
                    }

                    if (channelIndex2 < inputBackup.Length) {
                        inputBackup[channelIndex2] = daliColor;
                    }
                }
            }
        }

        /// <summary>
        /// Brings the buffer writers currently target up to date with the current array after a
        /// resize; count must not exceed src.Length or Array.Copy throws. Runs under valuesLock, so
        /// UpdateStage cannot flip the buffers in between.
        /// </summary>
        private void EnsurePreviewSize(ref bool dirty, ref DaliColor[] src,
            ref DaliColor[] backup, ref DaliColor[] result, int count) {
            lock (valuesLock) {
                if (!dirty) {
                    return;
                }

                // Reallocation discards the old contents, which the copy below then refills from
                // src; the read-side buffer is left as it is for UpdateStage.
                var num = (useResultBuffer ? result : backup).Length;
                if (num != count) {
                    if (useResultBuffer) {
                        result = new DaliColor[count];
                    } else {
                        backup = new DaliColor[count];
                    }
                }

                // Copies the first count entries, e.g. count 3 copies src[0] to src[2] into the
                // write side.
                Array.Copy(src, useResultBuffer ? result : backup, count);
                dirty = false;
            }
        }

        private IDeviceFunction FindDaliOutput(Guid deviceId) {
            // Returns null when GetDevice gives null or the device lacks exactly one DALI line
            // input interface holding exactly one function.
            return DaliFindInputFunction(systemModel.GetDevice(deviceId));
        }

        private static IDeviceFunction DaliFindInputFunction(ISystemDevice device) {
            ReadOnlyCollection<IBusInterface> readOnlyCollection =
                device?.GetInterfaces(DaliLineInputBusInterface.Type);
            if (readOnlyCollection == null || readOnlyCollection.Count != 1) {
                return null;
            }

            return DaliFindInputFunction(readOnlyCollection[0]);
        }

        private static IDeviceFunction DaliFindInputFunction(IBusInterface bi) {
            ReadOnlyCollection<IDeviceFunction> functions = bi.Functions;
            // Accepts only an interface with exactly one function.
            if (functions == null || functions.Count != 1) {
                return null;
            }

            return functions[0];
        }

    }
}
