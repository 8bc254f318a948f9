/*
 * Drives one DALI lighting group from a workflow through an external DALI manager. Inputs and
 * property changes arrive in RunInternal and OnPropertyChanged, which turn them into group
 * commands for levels, scenes, colour and fade settings and append those commands to an instant
 * command queue. RunCommandQueue sends an initial group description once and then drains the
 * queue, but it holds the queue while the group still waits for its ballasts. The manager reports
 * ballast readiness and the group's actual level, hue, saturation and colour temperature through
 * registered callbacks, and these feed output ports and a state text. Scenes are setups whose
 * formulas a math parser evaluates over variables bound to this block's ports and properties, and
 * a timer tick sends the configured start values once and enforces a readiness deadline.
 */
using Torverex.Base.Utils;
using Torverex.Dali;
using Torverex.Dali.Model;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dali;
using Torverex.OldRenderEngine.Dali;
using Mathos.Parser;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Engine;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SympholightCore.Workflow.Blocks.Dali.Modules
{
    using Math = System.Math;

    /// <summary>
    /// Per-group state such as the current and last scene, the level and colour caches and the
    /// reference ballast settings is updated by the handlers before they enqueue, so the order of a
    /// cache update relative to AddCommand decides what later comparisons see.
    /// </summary>
    sealed internal class DaliGroupModuleExecutor : RuntimeBlock
    {
        #region Enum

        /// <summary>
        /// The numeric order matters because OperatingMode only accepts a higher value than the
        /// current one, except for a reset to Uninitialized. So WaitingForBallasts can reach
        /// TimedOut or BallastsReady, and TimedOut can still advance to BallastsReady, but
        /// BallastsReady cannot fall back to TimedOut.
        /// </summary>
        public enum OperationMode
        {
            /// <summary>
            /// Transient state used by RegisterWithDaliManager so that the following assignment is
            /// accepted whatever the previous mode was.
            /// </summary>
            Uninitialized = 0,
            /// <summary>
            /// Chosen when the manager reports that not all ballasts are ready. Queued commands are
            /// held and a five-minute deadline starts.
            /// </summary>
            WaitingForBallasts = 1,
            /// <summary>
            /// Reached from OnTimerElapsed when the deadline passes without a readiness event. The
            /// held commands are then sent anyway.
            /// </summary>
            TimedOut = 2,
            /// <summary>
            /// Reached from OnGroupBallastsReady or directly at registration. It flushes the held
            /// queue and fires the AllBallastsReady event port.
            /// </summary>
            BallastsReady = 3
        }

        #endregion

        #region Members

        /// <summary>
        /// Valid scene numbers are 0 to 15. This bounds the scene checks in RunInternal,
        /// IsSceneEnabled and DaliRunSceneFunction.
        /// </summary>
        private const int NumberOfDaliScenes = 16;

        /// <summary>
        /// Static, so all instances of this block share it. GetHarvestingIdCounter advances it, so
        /// every id it hands out is at least 10.
        /// </summary>
        private static uint s_Seed;

        /// <summary>
        /// The constructor throws if this is null. It receives every group command and supplies the
        /// readiness and target-value callbacks.
        /// </summary>
        private readonly ExternalDaliManager _dali;

        /// <summary>
        /// A single parser per block whose LocalVariables persist between CalculateScene calls. A
        /// variable that is not rebound on a later call keeps the value it had before.
        /// </summary>
        private readonly MathParser _mathParser;

        /// <summary>
        /// Commands wait here until RunCommandQueue, each tagged with an action type.
        /// CompressListByActionType is off until the ballasts are ready or the wait times out.
        /// </summary>
        private readonly DaliGroupInstantCommandQueue _commandQueue;

        /// <summary>
        /// Created once in the constructor and indexed by scene number. SetDaliSceneSetups copies
        /// new settings into its existing items rather than replacing the list.
        /// </summary>
        private readonly DaliSceneSetupList _daliSceneSetups;

        /// <summary>
        /// Scene numbers parsed from the ToggleSceneList property, in their configured order. They
        /// are not range-checked when parsed.
        /// </summary>
        private readonly List<int> _toggleSceneNumbers = new List<int>();

        private bool _isInitialized; // initial values sent on the first timer tick

        /// <summary>
        /// Group id taken from the target id, or Guid.Empty without a target. It goes into every
        /// command and filters every manager callback.
        /// </summary>
        private Guid _groupGuid;

        /// <summary>
        /// Id of the reference ballast once it is found in the manager's device list, otherwise
        /// Guid.Empty. It is passed with the level and scene commands.
        /// </summary>
        private Guid _deviceGuid;

        /// <summary>
        /// Colour capability of the reference ballast. TargetDaliColor only sends HSL colour when
        /// this is one of the RGB types.
        /// </summary>
        private DaliBallastColorType _daliBallastColorType;

        /// <summary>
        /// Part of the initial group values. GetLightLevelInArc treats every value other than
        /// Logarithmic as Linear.
        /// </summary>
        private DaliBallastDimmingCurveType _daliBallastDimmingCurveType;

        /// <summary>
        /// Lower colour temperature limit sent with the initial group values, where it is cast to
        /// ushort.
        /// </summary>
        private uint _refBallastColorTemperatureMin;

        /// <summary>
        /// Upper colour temperature limit sent with the initial group values, where it is cast to
        /// ushort.
        /// </summary>
        private uint _refBallastColorTemperatureMax;

        /// <summary>
        /// Starts at 2000 and is part of the initial group values until the manager reports a
        /// value.
        /// </summary>
        private uint _targetColorTemperature; // last color temperature reported by the dali manager

        private uint _manualColorTemperature; // last color temperature sent, in mirek

        /// <summary>
        /// -1 means no active scene. Writes normally go through DaliSceneUiNumber, which clamps the
        /// value to -1..15 and updates the ports, but NewLightLevelArcHasValue writes this field
        /// directly.
        /// </summary>
        private int _daliSceneUiNumber;

        private bool _isGroupInitialSent; // if the initial group values were sent to the dali manager

        private double _targetLightLevel; // last light level reported by the dali manager

        private double _targetHue; // last hue reported by the dali manager

        private double _targetSaturation; // last saturation reported by the dali manager

        /// <summary>
        /// Held in degrees. TargetDaliColor scales it to a byte.
        /// </summary>
        private double _hueToSend; // last valid hue to send

        /// <summary>
        /// Held in percent. TargetDaliColor scales it to a byte.
        /// </summary>
        private double _satToSend; // last valid sat to send

        private double _currentLightLevel; // last requested light level, -1 if unknown

        /// <summary>
        /// Fallback level for TargetDaliColor after InvalidateLightLevel has set _currentLightLevel
        /// to -1.
        /// </summary>
        private double _target_arcValue; // last valid requested light level

        /// <summary>
        /// InvalidateLightLevel resets this to 255 together with _currentLightLevel = -1.
        /// </summary>
        private byte _lightLevelArc = 255; // Last calculated and sent arc value

        /// <summary>
        /// Last AHSL word enqueued. TargetDaliColor drops a new colour that encodes to the same
        /// word; it starts at 0.
        /// </summary>
        private uint _lastTargetDaliColorAhsl;

        private string _outputStateText; // cache

        private string _outputTextValue; // display name of the current scene

        /// <summary>
        /// Index into _toggleSceneNumbers, or -1 for none. Read it through SelectedToggleIndex,
        /// which clamps the index if the list has since shrunk.
        /// </summary>
        private int _toggleSceneIndex;

        /// <summary>
        /// Id attached to scene commands. It is 0 while no scene is active, otherwise a value from
        /// GetHarvestingIdCounter.
        /// </summary>
        private uint _harvestingId;

        private int _uiSelectedSceneNo; // last scene that was run

        /// <summary>
        /// Absolute deadline in HighResolutionCounter microseconds while in WaitingForBallasts. A
        /// value of 0 disables the check in OnTimerElapsed.
        /// </summary>
        private long _modeTimeoutMicros;

        /// <summary>
        /// Backing field. Assign through OperatingMode so that the queue settings and flushing
        /// follow each mode change.
        /// </summary>
        private OperationMode _operatingMode;

        /// <summary>
        /// True by default. While true, NewLightLevelArcHasValue drops direct arc values that match
        /// the last level or arc byte sent.
        /// </summary>
        private bool _sendDapcOnlyOnLuminanceChanges;

        #endregion

        #region Ctor

        /// <summary>
        /// Creates the queue and setups, clears the scene and toggle state, then registers with the
        /// manager. Registration must come last because it can already flush the queue.
        /// </summary>
        public DaliGroupModuleExecutor(RuntimeWorkflowModel workModel, INotifyInitialized serviceNotifier, ExternalDaliManager dali, Guid instanceId, object sender, WorkflowScheduleModes scheduleMode, Guid id, Guid groupGuid)
            : base(workModel, serviceNotifier, DaliGroupBlock.Type, instanceId, sender, scheduleMode, id)
        {
            _mathParser = new MathParser(true, true, true, null);

            if (dali == null)
            {
                // The parser was created before this check, so a null manager still fails
                // construction here.
                throw new ArgumentNullException("dali");
            }

            _outputStateText = string.Empty;
            _outputTextValue = string.Empty;
            _dali = dali;
            _groupGuid = groupGuid;
            _commandQueue = new DaliGroupInstantCommandQueue();
            _daliSceneSetups = DaliSceneSetupList.Initialize();
            _modeTimeoutMicros = 0;
            _operatingMode = OperationMode.Uninitialized;
            // OnTargetIdChanged parses this string back into _groupGuid.
            TargetId = groupGuid == Guid.Empty ? string.Empty : groupGuid.ToString();
            _harvestingId = 10;
            _deviceGuid = Guid.Empty;
            // The field starts at 0, so this passes the setter's equality check. The setter then
            // sets _harvestingId to 0 (replacing the 10 above), writes -1 to SceneNumberOut and
            // refreshes the state text.
            DaliSceneUiNumber = -1;
            _toggleSceneIndex = -1;
            _uiSelectedSceneNo = -1;
            _currentLightLevel = 0;
            _target_arcValue = 0;
            // Reported in the initial group values until OnGroupColorTemperatureChanged delivers
            // the group's actual value.
            _targetColorTemperature = 2000;
            _sendDapcOnlyOnLuminanceChanges = true;

            // If the manager already reports all ballasts ready, the BallastsReady branch runs
            // here and sends the InitialGroup command during construction.
            RegisterWithDaliManager();
            _targetLightLevel = 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting a value publishes it to SceneNumberOut, caches the scene's display name and
        /// rebuilds the state text.
        /// </summary>
        public int DaliSceneUiNumber
        {
            get { return _daliSceneUiNumber; }
            set
            {
                // The equality test runs before clamping. With 15 stored, a value of 20 passes the
                // test, clamps back to 15 and still draws a new harvesting id.
                if (_daliSceneUiNumber == value)
                {
                    return;
                }
                _daliSceneUiNumber = Math.Min(Math.Max(value, -1), 15);
                // Any scene from 0 upward draws the next id from the shared counter, for example
                // 10, then 11. Clearing the scene to -1 gives 0.
                _harvestingId = _daliSceneUiNumber < 0 ? 0 : GetHarvestingIdCounter();

                GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.SceneNumberOut)?.SetValueFromOwner(this, _daliSceneUiNumber);

                // Guards against a setup list shorter than the scene number. A missing setup
                // leaves the display name empty.
                var setup = _daliSceneSetups != null && _daliSceneUiNumber >= 0 && _daliSceneUiNumber < _daliSceneSetups.Count ? _daliSceneSetups[_daliSceneUiNumber] : null;
                _outputTextValue = setup != null ? setup.DisplayName : "";
                UpdateOutputStateText();
            }
        }

        /// <summary>
        /// Each accepted change sets the queue compression and the deadline. The two ready-like
        /// modes also force InitialGroup to be resent and flush everything held so far.
        /// </summary>
        public OperationMode OperatingMode
        {
            get { return _operatingMode; }
            set
            {
                // The mode only moves forward, except when it is reset
                if (_operatingMode >= value && value != OperationMode.Uninitialized)
                {
                    return;
                }

                // A reset to Uninitialized is applied even if the mode is already Uninitialized,
                // so its case runs again.
                _operatingMode = value;

                switch (_operatingMode)
                {
                    case OperationMode.Uninitialized:
                        _commandQueue.CompressListByActionType = false;
                        _modeTimeoutMicros = 0;
                        break;
                    case OperationMode.WaitingForBallasts:
                        _commandQueue.CompressListByActionType = false;
                        // Deadline is now plus five minutes. OnTimerElapsed compares it with
                        // HighResolutionCounter.MicrosValue.
                        _modeTimeoutMicros = GetModeTimeoutMicros();
                        break;
                    case OperationMode.TimedOut:
                        _modeTimeoutMicros = 0;
                        _commandQueue.CompressListByActionType = true;
                        // Clearing this flag makes the following RunCommandQueue send InitialGroup
                        // before the held commands.
                        _isGroupInitialSent = false;
                        RunCommandQueue();
                        break;
                    case OperationMode.BallastsReady:
                        _modeTimeoutMicros = 0;
                        _commandQueue.CompressListByActionType = true;
                        // Same reset as TimedOut. Readiness additionally triggers the
                        // AllBallastsReady event output after the flush.
                        _isGroupInitialSent = false;
                        RunCommandQueue();
                        (GetPort(DaliGroupBlock.AllBallastsReady) as RuntimeEventOutPort)?.Trigger();
                        break;
                }
            }
        }

        /// <summary>
        /// The index can exceed the list after SetToggleSceneList or a list shrink. The getter
        /// reports the last valid index instead, and -1 when the list is empty.
        /// </summary>
        internal int SelectedToggleIndex
        {
            get
            {
                // Example: the index is 2 and the list now has 2 entries, so the getter returns 1.
                if (_toggleSceneIndex >= _toggleSceneNumbers.Count)
                {
                    return _toggleSceneNumbers.Count - 1;
                }

                return _toggleSceneIndex;
            }
            set
            {
                // The setter clamps into -1..Count-1. With 3 entries, -4 becomes -1 and 5 becomes
                // 2.
                if (value < -1)
                {
                    _toggleSceneIndex = -1;
                    return;
                }

                if (value >= _toggleSceneNumbers.Count)
                {
                    _toggleSceneIndex = _toggleSceneNumbers.Count - 1;
                    return;
                }

                _toggleSceneIndex = value;
            }
        }

        #endregion

        #region RuntimeBlockOverrides

        /// <summary>
        /// Unregistering stops the manager from calling back into a destroyed block.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterFromDaliManager();
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            // Unregistering first keeps a later RegisterWithDaliManager from adding a second
            // GroupBallastsReady handler. It uses the current _groupGuid.
            UnregisterFromDaliManager();

            base.OnIsTargetValidChanged(isTargetValid);

            if (isTargetValid)
            {
                // Re-registering resets the operating mode. The formula variables are then rebound
                // to this block's ports and the active scene is re-run so the new target gets its
                // level.
                RegisterWithDaliManager();
                ValidateControlFormulas();
                RunCurrentScene();
            }
        }

        /// <summary>
        /// Dispatches on the descriptor that triggered the run. Each branch updates caches and
        /// enqueues commands, and the queue is flushed at the end only if no read reported upstream
        /// blocks to wait for. Returns the result of the value read.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            var interpreterResult = true;
            // Stays null unless a port read or a formula variable reports pending upstream blocks.
            waitingForBlocks = null;

            if (initiatorDescriptor == DaliGroupBlock.OffIn)
            {
                // Stop e.g. scene program and turn off lights
                DaliRunOffFunction();
            }
            else if (initiatorDescriptor == DaliGroupBlock.UpIn)
            {
                // Manual level commands remember the active scene as the last one, clear it, and
                // invalidate the cached level so that NewLightLevelArcHasValue and TargetDaliColor
                // no longer treat the old level as current.
                RememberAndClearScene();
                InvalidateLightLevel();

                // Relative moves are tagged Ignore, unlike the absolute level commands below,
                // which are tagged LightLevel.
                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.Up, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.DownIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.Down, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.StepUpIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.StepUp, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.StepDownIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.StepDown, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.OnAndStepUpIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.OnAndStepUp, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.StepDownAndOffIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.StepDownAndOff, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.OnIn || initiatorDescriptor == DaliGroupBlock.LastSceneIn)
            {
                // Restores the last scene when it is a valid number. Example: after Off with scene
                // 3 active it is 3, so On re-runs scene 3. After a later Up it is -1, so the
                // ballasts are told to go to their last active level instead.
                var lastScene = _uiSelectedSceneNo;

                if (lastScene >= 0 && lastScene < NumberOfDaliScenes)
                {
                    DaliRunSceneFunction(lastScene, ref waitingForBlocks);
                }
                else
                {
                    RememberAndClearScene();
                    InvalidateLightLevel();

                    _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.GoToLastActiveLevel, 0, _deviceGuid, true));
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.RecallMaxIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.RecallMax, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.RecallMinIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.RecallMin, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.ToggleIn)
            {
                // With no active scene, Toggle restores the last scene or recalls the last level.
                // With a scene active, it turns the group off.
                var lastScene = _uiSelectedSceneNo;
                var currentScene = _daliSceneUiNumber;

                if (currentScene < 0)
                {
                    if (lastScene >= 0 && lastScene < NumberOfDaliScenes)
                    {
                        DaliRunSceneFunction(lastScene, ref waitingForBlocks);
                    }
                    else
                    {
                        InvalidateLightLevel();

                        _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.RecallLastLevel, 0, _deviceGuid, true));
                    }
                }
                else
                {
                    DaliRunOffFunction();
                    // Keeps the scene that was switched off, so that the next Toggle or On brings
                    // it back.
                    _uiSelectedSceneNo = currentScene;
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.ContinuousUpIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.ContinuousUp, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.ContinuousDownIn)
            {
                RememberAndClearScene();
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.ContinuousDown, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.StopFadeIn)
            {
                // StopFade leaves the scene selection alone and only invalidates the level cache.
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.StopFade, 0, _deviceGuid, true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.NextToggleSceneIn)
            {
                // An empty toggle list makes this input do nothing at all.
                if (_toggleSceneNumbers.Count > 0)
                {
                    InvalidateLightLevel();

                    // If the scene then waits on upstream blocks, the index is put back so that
                    // the next trigger repeats this step instead of skipping a scene.
                    var previousIndex = SelectedToggleIndex;
                    StepToggleScene();
                    var sceneNumber = GetToggleSceneNumber();

                    if (sceneNumber >= 0)
                    {
                        DaliRunSceneFunction(sceneNumber, ref waitingForBlocks);

                        if (waitingForBlocks != null)
                        {
                            SelectedToggleIndex = previousIndex;
                        }
                    }
                    else
                    {
                        // A negative entry such as -1 in "1,-1" switches the group off. The last
                        // scene is saved around DaliRunOffFunction, whose RememberAndClearScene
                        // would otherwise overwrite it with -1.
                        var lastScene = _uiSelectedSceneNo;
                        DaliRunOffFunction();
                        _uiSelectedSceneNo = lastScene;
                    }
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.FadeTimeValueIn.PortDescriptor)
            {
                var fadeTimePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.FadeTimeValueIn.PortDescriptor);
                // If the read fails or reports waiting blocks, nothing is enqueued and this run
                // does not flush the queue.
                interpreterResult = fadeTimePort.GetValue(fadeTimePort, out long fadeTime, out waitingForBlocks);

                if (waitingForBlocks == null && interpreterResult)
                {
                    // Only the upper bound is enforced here: 20 becomes 15.
                    if (fadeTime > 15)
                    {
                        fadeTime = 15;
                    }

                    // Fade settings are sent without a device id, unlike the level and scene
                    // commands.
                    _commandQueue.AddCommand(DaliGroupBlockActionType.FadeTime, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.FadeTime, (byte)fadeTime, default(Guid), true));
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.FadeRateValueIn.PortDescriptor)
            {
                var fadeRatePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.FadeRateValueIn.PortDescriptor);
                interpreterResult = fadeRatePort.GetValue(fadeRatePort, out long fadeRate, out waitingForBlocks);

                if (waitingForBlocks == null && interpreterResult)
                {
                    if (fadeRate > 15)
                    {
                        fadeRate = 15;
                    }

                    // Same upper bound as fade time, but the value is passed as uint.
                    _commandQueue.AddCommand(DaliGroupBlockActionType.FadeRate, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.FadeRate, (uint)fadeRate, default(Guid), true));
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.ArcValueIn.PortDescriptor)
            {
                // Set group direct arc value, value can be in [0.0- 100.0]
                RememberAndClearScene();
                // The value is read from the bound port, which may still depend on other blocks.
                var ownerValuePort = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.ArcValueIn.PortDescriptor);
                interpreterResult = ownerValuePort.GetValue(ownerValuePort, out double value, out waitingForBlocks);

                if (interpreterResult && waitingForBlocks == null)
                {
                    // Clamped into 0..100, so 120 becomes 100 and -3 becomes 0.
                    if (value > 100)
                    {
                        value = 100;
                    }
                    else if (value < 0)
                    {
                        value = 0;
                    }

                    // Enqueues only if NewLightLevelArcHasValue accepts the level. That call also
                    // caches the level and the arc byte that is sent.
                    if (NewLightLevelArcHasValue(value))
                    {
                        _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.DirectArcValue, _lightLevelArc, default(Guid), true));
                    }
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.ArcValueIn.PropertyDescriptor)
            {
                RememberAndClearScene();
                // The property value is clamped inline. The arc is then recomputed from
                // _currentLightLevel, which NewLightLevelArcHasValue has just set to the clamped
                // value.
                var prop = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.ArcValueIn.PropertyDescriptor);

                if (NewLightLevelArcHasValue(Math.Min(Math.Max(prop.Value, 0), 100)))
                {
                    _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.DirectArcValue, GetLightLevelInArc(_currentLightLevel, false), default(Guid), true));
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.HueValueIn.PortDescriptor)
            {
                RememberAndClearScene();

                var ownerValuePort = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.HueValueIn.PortDescriptor);
                interpreterResult = ownerValuePort.GetValue(ownerValuePort, out double hue, out waitingForBlocks);

                if (interpreterResult && waitingForBlocks == null)
                {
                    // Values of 360 and above reset to 0 instead of wrapping, so 370 becomes 0 and
                    // not 10. Negative values also become 0.
                    if (hue >= 360)
                    {
                        hue = 0;
                    }
                    else if (hue < 0)
                    {
                        hue = 0;
                    }

                    // TargetDaliColor combines this with the stored saturation and the current
                    // level, and sends only for RGB-type ballasts.
                    _hueToSend = hue;
                    TargetDaliColor();
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.HueValueIn.PropertyDescriptor)
            {
                RememberAndClearScene();
                var prop = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.HueValueIn.PropertyDescriptor);

                // Unlike the port branch, the property value is used without range checks.
                _hueToSend = prop.Value;
                TargetDaliColor();
            }
            else if (initiatorDescriptor == DaliGroupBlock.SaturationValueIn.PortDescriptor)
            {
                RememberAndClearScene();

                var ownerValuePort = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.SaturationValueIn.PortDescriptor);
                interpreterResult = ownerValuePort.GetValue(ownerValuePort, out double saturation, out waitingForBlocks);

                if (interpreterResult && waitingForBlocks == null)
                {
                    // Clamped into 0..100 before it is combined into the colour word.
                    if (saturation > 100)
                    {
                        saturation = 100;
                    }
                    else if (saturation < 0)
                    {
                        saturation = 0;
                    }

                    _satToSend = saturation;
                    TargetDaliColor();
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.SaturationValueIn.PropertyDescriptor)
            {
                RememberAndClearScene();
                var prop = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.SaturationValueIn.PropertyDescriptor);

                _satToSend = prop.Value;
                TargetDaliColor();
            }
            else if (initiatorDescriptor == DaliGroupBlock.ColorTemperatureIn.PortDescriptor)
            {
                var colorTemp = GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.ColorTemperatureIn.PortDescriptor);
                interpreterResult = colorTemp.GetValue(colorTemp, out long value, out waitingForBlocks);

                if (interpreterResult && waitingForBlocks == null)
                {
                    // Converted from kelvin to mirek, then compared with the last value sent so
                    // that repeats are not queued.
                    var temp = DaliGeneric.KelvinToMirek((uint)value);

                    if (_manualColorTemperature != temp)
                    {
                        _manualColorTemperature = temp;

                        // The last argument is 0 when no scene is active or the active scene is
                        // enabled, and 0xFF when the active scene is disabled or has no setup.
                        _commandQueue.AddCommand(DaliGroupBlockActionType.ColorTemperature, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.ColorTemperature, temp, Guid.Empty, IsCurrentSceneEnabled() ? (byte)0 : (byte)0xFF));
                    }
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.ColorTemperatureIn.PropertyDescriptor)
            {
                // Same conversion and duplicate check as the port branch, using the property's
                // value.
                var colorTemp = (RuntimeBlockProperty<long>)GetProperty(DaliGroupBlock.ColorTemperatureIn.PropertyDescriptor);
                var temp = DaliGeneric.KelvinToMirek((uint)colorTemp.Value);

                if (_manualColorTemperature != temp)
                {
                    _manualColorTemperature = temp;

                    _commandQueue.AddCommand(DaliGroupBlockActionType.ColorTemperature, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.ColorTemperature, temp, Guid.Empty, IsCurrentSceneEnabled() ? (byte)0 : (byte)0xFF));
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.SceneNumberIn.PortDescriptor)
            {
                var scenePort = (RuntimeDataPort<long>)GetPort(DaliGroupBlock.SceneNumberIn.PortDescriptor);
                interpreterResult = scenePort.GetValue(scenePort, out long scene, out waitingForBlocks);

                if (interpreterResult && waitingForBlocks == null)
                {
                    // Publishes the scene number before running the scene.
                    DaliSceneUiNumber = (int)scene;
                    DaliRunSceneFunction((int)scene, ref waitingForBlocks);
                }
                else
                {
                    // On a failed read or pending inputs, the active scene is remembered and
                    // cleared.
                    RememberAndClearScene();
                }
            }
            else if (initiatorDescriptor == DaliGroupBlock.SceneNumberIn.PropertyDescriptor)
            {
                // Clears the cached level before running the configured scene.
                // DaliRunSceneFunction sets the level again if the scene's formula evaluates.
                InvalidateLightLevel();
                var prop = (RuntimeBlockProperty<long>)GetProperty(DaliGroupBlock.SceneNumberIn.PropertyDescriptor);
                DaliRunSceneFunction((int)prop.Value, ref waitingForBlocks);
            }
            else if (initiatorDescriptor == DaliGroupBlock.FadeTimeValueIn.PropertyDescriptor)
            {
                // The property's enum value is cast to byte directly, without the 15 limit applied
                // to port values.
                var fadeTime = (RuntimeBlockProperty<DaliFadeTime>)GetProperty(DaliGroupBlock.FadeTimeValueIn.PropertyDescriptor);

                _commandQueue.AddCommand(DaliGroupBlockActionType.FadeTime, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.FadeTime, (byte)fadeTime.Value, default(Guid), true));
            }
            else if (initiatorDescriptor == DaliGroupBlock.FadeRateValueIn.PropertyDescriptor)
            {
                var fadeRate = (RuntimeBlockProperty<DaliFadeRate>)GetProperty(DaliGroupBlock.FadeRateValueIn.PropertyDescriptor);

                // Same as fade time: the enum value is cast to byte and sent without a device id.
                _commandQueue.AddCommand(DaliGroupBlockActionType.FadeRate, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.FadeRate, (byte)fadeRate.Value, default(Guid), true));
            }
            else if (_daliSceneUiNumber >= 0 && _daliSceneUiNumber < NumberOfDaliScenes)
            {
                // A formula variable of the active scene changed - recalculate the scene
                var setup = _daliSceneUiNumber < _daliSceneSetups.Count ? _daliSceneSetups[_daliSceneUiNumber] : null;

                if (setup != null && setup.Enabled && !setup.HasFormulaError)
                {
                    // Only a data port whose identifier is one of the active scene's formula
                    // variables triggers recalculation.
                    var dataPort = initiator as RuntimeDataPort;

                    // CalculateScene may append pending blocks to waitingForBlocks. In that case
                    // the command is still queued, but the flush below is skipped.
                    if (dataPort != null && setup.FormulaVariables != null && setup.FormulaVariables.ContainsKey(dataPort.Identifier) && CalculateScene(setup.Formula, setup.FormulaVariables, ref waitingForBlocks, out var level))
                    {
                        // Direct sends the arc at once, and RampByGradient also passes the setup's
                        // RampGradient. Any other mode enqueues nothing, and the level cache is
                        // not updated in this path.
                        switch (setup.ValueControlMode)
                        {
                            case DaliTargetValueControlMode.Direct:
                                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.SceneArcValue, GetLightLevelInArc(level, false), _deviceGuid, 0, _harvestingId, false));
                                break;
                            case DaliTargetValueControlMode.RampByGradient:
                                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.SceneRampArcValue, GetLightLevelInArc(level, false), _deviceGuid, setup.RampGradient, _harvestingId, false));
                                break;
                        }
                    }
                }
            }

            // Commands from a branch that is waiting on other blocks stay queued until a later run
            // flushes them.
            if (waitingForBlocks == null)
            {
                RunCommandQueue();
            }
            return interpreterResult;
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            // A non-empty id must be GUID text, because new Guid throws FormatException otherwise.
            // Manager callbacks are not re-registered here.
            _groupGuid = string.IsNullOrEmpty(newTargetId) ? Guid.Empty : new Guid(newTargetId);
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor.Identifier == DaliGroupBlock.ReferenceBallast.Identifier)
            {
                var device = ((RuntimeBlockProperty<DaliDevice>)property).Value;

                if (device != null)
                {
                    // Linear search by id. If the device is not in the manager's list, _deviceGuid
                    // and the ballast settings stay as they were.
                    for (var i = 0; i < _dali.DaliDevices.Count; i++)
                    {
                        var systemDevice = _dali.DaliDevices[i];

                        if (systemDevice.ID == device.ID)
                        {
                            _deviceGuid = systemDevice.ID;

                            // Copies the device's dimming curve, colour type and temperature
                            // limits, and forces the initial group values to be resent.
                            RefBallastPropertyChanged(systemDevice);
                            break;
                        }
                    }
                }
                else
                {
                    // A cleared reference ballast falls back to the defaults in
                    // RefBallastPropertyChanged.
                    _deviceGuid = Guid.Empty;

                    RefBallastPropertyChanged(null);
                }
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.DaliSceneSetups.Identifier)
            {
                var list = ((RuntimeBlockProperty<DaliSceneSetupList>)property).Value;

                // A null list is ignored and the current setups are kept.
                if (list != null)
                {
                    SetDaliSceneSetups(list);
                }
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.ToggleSceneList.Identifier)
            {
                var value = ((RuntimeBlockProperty<string>)property).Value;

                // SetToggleSceneList ignores null or empty text and keeps the previous list.
                SetToggleSceneList(value);
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastColorType.Identifier)
            {
                // The colour type is not part of the initial group values, so no resend is forced.
                _daliBallastColorType = ((RuntimeBlockProperty<DaliBallastColorType>)property).Value;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastDimmingCurve.Identifier)
            {
                _daliBallastDimmingCurveType = ((RuntimeBlockProperty<DaliBallastDimmingCurveType>)property).Value;
                // Each of these settings is part of the InitialGroup command, so clearing the flag
                // makes the next flush resend it.
                _isGroupInitialSent = false;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastTemperatureMin.Identifier)
            {
                _refBallastColorTemperatureMin = (uint)((RuntimeBlockProperty<long>)property).Value;
                _isGroupInitialSent = false;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastTemperatureMax.Identifier)
            {
                _refBallastColorTemperatureMax = (uint)((RuntimeBlockProperty<long>)property).Value;
                _isGroupInitialSent = false;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.SendDapcOnlyOnLuminanceChanges.Identifier)
            {
                _sendDapcOnlyOnLuminanceChanges = ((RuntimeBlockProperty<bool>)property).Value;
            }

            // The base handler runs after the local fields have been updated.
            base.OnPropertyChanged(property);
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            if (!_isInitialized)
            {
                // The flag is set before SendInitialValues, so the start values are sent on the
                // first tick only.
                _isInitialized = true;

                SendInitialValues();
                UpdateOutputStateText();
            }

            // A deadline of 0 is inactive. Otherwise, once the counter passes it, the mode
            // switches to TimedOut, which sends the held queue.
            if (_modeTimeoutMicros > 0 && _modeTimeoutMicros < HighResolutionCounter.MicrosValue)
            {
                _logbook.Warn($"Block '{DisplayName}' mode switched back to OFF due to no communication from the Dali service since command was requested");

                OperatingMode = OperationMode.TimedOut;
            }
        }

        #endregion

        #region Methods

        #region Step Functions

        /// <summary>
        /// Advances cyclically and publishes the chosen scene through DaliSceneUiNumber. With 3
        /// entries the index goes from -1 to 0, 1, 2 and back to 0; with none it stays at -1.
        /// </summary>
        internal int StepToggleScene()
        {
            if (_toggleSceneNumbers.Count == 0)
            {
                _toggleSceneIndex = -1;
            }
            else if (_toggleSceneIndex < _toggleSceneNumbers.Count - 1)
            {
                _toggleSceneIndex++;
            }
            else
            {
                _toggleSceneIndex = 0;
            }

            DaliSceneUiNumber = GetToggleSceneNumber();

            return _toggleSceneIndex;
        }

        internal int GetToggleSceneNumber()
        {
            // Returns -1 when nothing is selected; otherwise the configured number, which may be
            // negative or above 15.
            if (SelectedToggleIndex < 0)
            {
                return -1;
            }

            return _toggleSceneNumbers[SelectedToggleIndex];
        }

        #endregion

        /// <summary>
        /// Accepts comma-separated integers such as "2,5,7". Null or empty text and parse failures
        /// leave the previous list and index untouched, because parsing happens before the clear.
        /// </summary>
        internal void SetToggleSceneList(string list)
        {
            if (string.IsNullOrEmpty(list))
            {
                return;
            }

            try
            {
                // int.Parse accepts surrounding spaces, so "2, 5" parses, while "2;5" throws and
                // is reported through the log and the notifier.
                var numbers = new List<int>(Array.ConvertAll(list.Split(','), int.Parse));

                var isEqual = false;

                if (numbers.Count == _toggleSceneNumbers.Count)
                {
                    isEqual = true;

                    for (var i = 0; i < numbers.Count; i++)
                    {
                        if (numbers[i] != _toggleSceneNumbers[i])
                        {
                            isEqual = false;
                            break;
                        }
                    }
                }

                // Reloading an identical list keeps the current index, so the toggle cycle does
                // not restart.
                if (!isEqual)
                {
                    _toggleSceneNumbers.Clear();

                    foreach (var number in numbers)
                    {
                        _toggleSceneNumbers.Add(number);
                    }

                    // A changed list restarts the cycle, so the next NextToggleScene picks the
                    // first entry.
                    _toggleSceneIndex = -1;
                }
            }
            catch (Exception e)
            {
                _logbook.Error($"Block '{DisplayName}' with id '{Id}' ({e.Message}). Not part of the SceneList");
                _notifier.Error("Error in JSON data. Check the event log for more details.");
            }
        }

        /// <summary>
        /// With no active scene this counts as enabled, so colour temperature commands then carry
        /// 0.
        /// </summary>
        private bool IsCurrentSceneEnabled()
        {
            return _daliSceneUiNumber < 0 || IsSceneEnabled(_daliSceneUiNumber);
        }

        /// <summary>
        /// Scene numbers outside 0..15, or beyond the setup list, count as disabled.
        /// </summary>
        private bool IsSceneEnabled(int number)
        {
            if (number < 0 || number >= NumberOfDaliScenes)
            {
                return false;
            }

            if (_daliSceneSetups.Count <= number)
            {
                return false;
            }

            return _daliSceneSetups[number].Enabled;
        }

        /// <summary>
        /// Expects value in [0.0-100.0]
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Returns true if the value changed</returns>
        private bool NewLightLevelArcHasValue(double value)
        {
            // The scene fields are cleared directly, not through the setter, so SceneNumberOut,
            // the harvesting id and the state text do not change here. The RunInternal callers run
            // RememberAndClearScene first.
            _daliSceneUiNumber = -1;
            _uiSelectedSceneNo = -1;

            byte arc;

            // Example: with 50.0 cached, 50.0005 is dropped by the 0.001 test. A different
            // percentage that converts to the same arc byte as the last one sent is dropped as
            // well.
            if (_sendDapcOnlyOnLuminanceChanges)
            {
                if (Math.Abs(_currentLightLevel - value) < 0.001)
                {
                    return false;
                }

                arc = GetLightLevelInArc(value, false);

                if (_lightLevelArc == arc)
                {
                    return false;
                }
            }
            else
            {
                arc = GetLightLevelInArc(value, false);
            }

            // The accepted percentage becomes both the current level and the fallback level, and
            // its arc byte is remembered for the next comparison.
            _currentLightLevel = value;
            _target_arcValue = _currentLightLevel;
            _lightLevelArc = arc;

            return true;
        }

        private void RefBallastPropertyChanged(ISystemDevice systemDevice)
        {
            // The device is treated as a DALI ballast only when its Type is the very
            // DaliBallastType.DaliBallast instance.
            if (systemDevice != null && ReferenceEquals(systemDevice.Type, DaliBallastType.DaliBallast))
            {
                _daliBallastDimmingCurveType = systemDevice.GetAttributeValue((AttributeDescriptor<DaliBallastDimmingCurveType>)DaliBallastType.AttributeDimmingCurve);
                _daliBallastColorType = DaliBallastColorConvert.ConvertToDaliBallastColorType(systemDevice.GetAttributeValue((AttributeDescriptor<DaliBallastColor>)DaliBallastType.AttributeColorType));
                // The integer limits are narrowed to ushort before they are widened to uint.
                _refBallastColorTemperatureMin = (ushort)systemDevice.GetAttributeValue((AttributeDescriptor<int>)DaliBallastType.AttributeColorTemperatureMin);
                _refBallastColorTemperatureMax = (ushort)systemDevice.GetAttributeValue((AttributeDescriptor<int>)DaliBallastType.AttributeColorTemperatureMax);
            }
            else
            {
                // Defaults for no reference ballast or a non-ballast device: logarithmic curve, no
                // colour, and limits of 2000 and 20000.
                _daliBallastDimmingCurveType = DaliBallastDimmingCurveType.Logarithmic;
                _daliBallastColorType = DaliBallastColorType.None;
                _refBallastColorTemperatureMin = 2000;
                _refBallastColorTemperatureMax = 20000;
            }

            _isGroupInitialSent = false;
        }

        /// <summary>
        /// Expects Hue in [0-360]
        /// </summary>
        private void TargetDaliColor()
        {
            // Ballasts without an RGB variant get no HSL colour commands; the hue and saturation
            // are only stored.
            if (_daliBallastColorType != DaliBallastColorType.Rgb && _daliBallastColorType != DaliBallastColorType.Rgbw && _daliBallastColorType != DaliBallastColorType.Rgba && _daliBallastColorType != DaliBallastColorType.Rgbwa && _daliBallastColorType != DaliBallastColorType.Rgbwaf)
            {
                return;
            }

            // After InvalidateLightLevel the last valid requested level is used instead, and it is
            // written back into _currentLightLevel.
            if (_currentLightLevel < 0)
            {
                _currentLightLevel = _target_arcValue;
            }

            // Convert.ToByte rounds half to even. Hue 180, saturation 50 and level 100 give
            // 127.5→128, 127.5→128 and 255 as the hue, saturation and level bytes.
            var ahsl = DaliGeneric.AhslToUInt(0, Convert.ToByte(_hueToSend * (255d / 360d)), Convert.ToByte(_satToSend * 2.55), Convert.ToByte(_currentLightLevel * 2.55)); //hue sat level

            // Colour changes that encode to the same word as the last one enqueued produce no
            // command.
            if (ahsl == _lastTargetDaliColorAhsl)
            {
                return;
            }

            _lastTargetDaliColorAhsl = ahsl;

            _commandQueue.AddCommand(DaliGroupBlockActionType.ColorHsl, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.AhslColor, ahsl, default(Guid), true));
        }

        /// <summary>
        /// Only Logarithmic is passed on as such; every other curve is converted as Linear.
        /// </summary>
        private byte GetLightLevelInArc(double percent, bool exactValue)
        {
            return DaliGeneric.ConvertArcPercentToByte(_daliBallastDimmingCurveType == DaliBallastDimmingCurveType.Logarithmic ? DaliBallastDimmingCurveType.Logarithmic : DaliBallastDimmingCurveType.Linear, percent, exactValue);
        }

        private static long GetModeTimeoutMicros()
        {
            // Deadline for WaitingForBallasts: the current counter plus five minutes.
            return HighResolutionCounter.AddMinutesToMicros(HighResolutionCounter.MicrosValue, 5);
        }

        /// <summary>
        /// Registers module for events from dali manager
        /// </summary>
        private void RegisterWithDaliManager()
        {
            // The setter refuses to move backwards, so the reset is needed first. Without it,
            // going from BallastsReady back to WaitingForBallasts would be ignored.
            OperatingMode = OperationMode.Uninitialized;
            OperatingMode = _dali.AreAllBallastsReady(_groupGuid) ? OperationMode.BallastsReady : OperationMode.WaitingForBallasts;
            UpdateOutputStateText();

            // Value callbacks are keyed by _groupGuid, and readiness comes through a shared event
            // that OnGroupBallastsReady filters by group.
            _dali.GroupBallastsReady += OnGroupBallastsReady;
            _dali.RegisterVirtualGroupTargetLightLevelChangedAction(_groupGuid, OnGroupLightLevelChanged);
            _dali.RegisterVirtualGroupTargetHueLevelChangedAction(_groupGuid, OnGroupHueLevelChanged);
            _dali.RegisterVirtualGroupTargetSaturationLevelChangedAction(_groupGuid, OnGroupSaturationLevelChanged);
            _dali.RegisterVirtualGroupTargetColorTemperatureChangedAction(_groupGuid, OnGroupColorTemperatureChanged);
        }

        /// <summary>
        /// UnRegisters module from events from dali manager 
        /// </summary>
        private void UnregisterFromDaliManager()
        {
            // Removes the same handler and the keyed callbacks for the current _groupGuid.
            _dali.GroupBallastsReady -= OnGroupBallastsReady;
            _dali.UnregisterVirtualGroupTargetLightLevelChangedAction(_groupGuid);
            _dali.UnregisterVirtualGroupTargetHueLevelChangedAction(_groupGuid);
            _dali.UnregisterVirtualGroupTargetSaturationLevelChangedAction(_groupGuid);
            _dali.UnregisterVirtualGroupTargetColorTemperatureChangedAction(_groupGuid);
        }

        /// <summary>
        /// Enqueues the configured fade time, fade rate, light level and scene
        /// </summary>
        private void SendInitialValues()
        {
            // Dependencies collected by DaliRunSceneFunction are not used here, and the queue is
            // flushed regardless.
            List<RuntimeBlock> waitingForBlocks = null;

            // Enqueue order: fade time, fade rate, arc level, then scene. The ballasts therefore
            // receive the fade settings before any level.
            var fadeTime = (RuntimeBlockProperty<DaliFadeTime>)GetProperty(DaliGroupBlock.FadeTimeValueIn.PropertyDescriptor);

            if (fadeTime != null)
            {
                _commandQueue.AddCommand(DaliGroupBlockActionType.FadeTime, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.FadeTime, (byte)fadeTime.Value, default(Guid), true));
            }

            var fadeRate = (RuntimeBlockProperty<DaliFadeRate>)GetProperty(DaliGroupBlock.FadeRateValueIn.PropertyDescriptor);

            if (fadeRate != null)
            {
                _commandQueue.AddCommand(DaliGroupBlockActionType.FadeRate, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.FadeRate, (byte)fadeRate.Value, default(Guid), true));
            }

            var arcValue = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.ArcValueIn.PropertyDescriptor);

            if (arcValue != null)
            {
                // The arc branch clears the active scene before the scene property below can
                // select one again.
                RememberAndClearScene();

                var level = arcValue.Value;

                if (level > 100)
                {
                    level = 100;
                }
                else if (level < 0)
                {
                    level = 0;
                }

                // This bypasses NewLightLevelArcHasValue, so the configured level is sent even if
                // it matches the cached one.
                var arc = GetLightLevelInArc(level, false);
                _currentLightLevel = level;
                _target_arcValue = _currentLightLevel;
                _lightLevelArc = arc;

                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.DirectArcValue, _lightLevelArc, default(Guid), true));
            }

            var sceneNumber = (RuntimeBlockProperty<long>)GetProperty(DaliGroupBlock.SceneNumberIn.PropertyDescriptor);

            if (sceneNumber != null)
            {
                // Publishes the configured scene, then runs it. A value of -1 leaves no scene
                // active and DaliRunSceneFunction returns.
                DaliSceneUiNumber = (int)sceneNumber.Value;
                DaliRunSceneFunction((int)sceneNumber.Value, ref waitingForBlocks);
            }

            // For an active scene this evaluates the formula a second time, with a fresh
            // harvesting id and a LightLevel-tagged scene value.
            RunCurrentScene();
            RunCommandQueue();
        }

        /// <summary>
        /// Sends the initial group values once and then the queued commands to the dali manager
        /// </summary>
        private void RunCommandQueue()
        {
            // InitialGroup carries the curve, the last reported level, the colour temperature and
            // its limits. It is sent even while the group waits for its ballasts.
            if (!_isGroupInitialSent)
            {
                _isGroupInitialSent = true;

                var initialCommand = new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.InitialGroup, _deviceGuid,
                    new DaliInitialGroupValues(_daliBallastDimmingCurveType, _targetLightLevel, 0, 0, (ushort)_targetColorTemperature, (ushort)_refBallastColorTemperatureMin, (ushort)_refBallastColorTemperatureMax));
                _dali.ExecuteGroupCommand(initialCommand);
            }

            // Commands are held back while waiting for the ballasts of the group
            if (OperatingMode != OperationMode.WaitingForBallasts)
            {
                // Drains the whole queue in dequeue order. Whether it compresses by action type
                // follows the operating mode.
                while (_commandQueue.Count > 0)
                {
                    if (_isGroupInitialSent)
                    {
                        var command = _commandQueue.Dequeue()?.Command;
                        _dali.ExecuteGroupCommand(command);
                    }
                }
            }
        }

        private void InvalidateLightLevel()
        {
            // Together these mark the level as unknown for NewLightLevelArcHasValue and
            // TargetDaliColor.
            _lightLevelArc = 255;
            _currentLightLevel = -1;
        }

        private void UpdateOutputStateText()
        {
            // Builds "<scene name> ⟨<level> %⟩" with the current culture, for example "Evening
            // ⟨42.5 %⟩". Without a scene the name is empty and there is no opening bracket.
            var stateText = _outputTextValue;

            if (_daliSceneUiNumber >= 0)
            {
                stateText += " ⟨";
            }

            // A reported level of 0 or below shows OFF; any positive level shows its percentage.
            if (_targetLightLevel < 1)
            {
                if (_targetLightLevel > 0)
                {
                    stateText = stateText + $"{_targetLightLevel} %" + "⟩";
                }
                else
                {
                    stateText += "OFF⟩";
                }
            }
            else
            {
                stateText = stateText + $"{_targetLightLevel} %" + "⟩";
            }

            // The output port is only written when the text actually changes.
            if (stateText == _outputStateText)
            {
                return;
            }

            _outputStateText = stateText;
            SetOutputStateText(_outputStateText);
        }

        private void SetOutputStateText(string text)
        {
            // Guarantees that the port never receives null.
            if (text == null)
            {
                text = string.Empty;
            }

            GetPort<string, string>((DataPortDescriptor<string, string>)DaliGroupBlock.StateTextOut)?.SetValueFromOwner(this, text);
        }

        private static uint GetHarvestingIdCounter()
        {
            // The first call moves the counter from 0 to 10, and later calls return 11, 12 and so
            // on. Reaching uint.MaxValue restarts at 10, so 0 stays free to mean no scene.
            if (s_Seed < 10 || s_Seed == uint.MaxValue)
            {
                s_Seed = 10;
            }
            else
            {
                s_Seed++;
            }

            return s_Seed;
        }

        private void RememberAndClearScene()
        {
            // If no scene is active this stores -1. So Up after Off makes the next On fall back to
            // GoToLastActiveLevel.
            _uiSelectedSceneNo = DaliSceneUiNumber;
            DaliSceneUiNumber = -1;
        }

        /// <summary>
        /// Recalculates the active scene and enqueues its light level
        /// </summary>
        private void RunCurrentScene()
        {
            // Nothing happens without an active scene that has a setup.
            if (_daliSceneUiNumber >= 0 && _daliSceneUiNumber < _daliSceneSetups.Count)
            {
                // Draws a fresh id every time, unlike DaliRunSceneFunction, which uses the id the
                // setter assigned.
                _harvestingId = GetHarvestingIdCounter();
                _commandQueue.AddCommand(DaliGroupBlockActionType.HarvestingId, new DaliInstantGroupCommand(_groupGuid, _harvestingId, DaliInstantGroupCommand.GroupCommandType.HarvestingId));

                var setup = _daliSceneSetups[_daliSceneUiNumber];

                if (setup != null && setup.Enabled && !setup.HasFormulaError)
                {
                    // Pending dependencies found during evaluation are discarded; the value is
                    // computed from whatever the parser holds.
                    List<RuntimeBlock> waitingForBlocks = null;

                    if (CalculateScene(setup.Formula, setup.FormulaVariables, ref waitingForBlocks, out var level))
                    {
                        switch (setup.ValueControlMode)
                        {
                            case DaliTargetValueControlMode.Direct:
                                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.SceneArcValue, GetLightLevelInArc(level, false), _deviceGuid, 0, _harvestingId, false));
                                break;
                            case DaliTargetValueControlMode.RampByGradient:
                                _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.SceneRampArcValue, GetLightLevelInArc(level, false), _deviceGuid, setup.RampGradient, _harvestingId, false));
                                break;
                        }
                    }
                }
            }
        }

        /// <param name="formula"></param>
        /// <param name="variables"></param>
        /// <param name="duringRun"></param>
        /// <param name="result">The value calculated out of the formula</param>
        /// <returns></returns>
        private bool CalculateScene(string formula, Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> variables, ref List<RuntimeBlock> duringRun, out double result)
        {
            // The result defaults to 0. Any parser exception returns false, so nothing is sent
            // for the scene.
            result = 0;

            //Bind scriptable variables with parser variables
            foreach (var item in variables)
            {
                // Each variable is resolved from its port first, then from its property.
                List<RuntimeBlock> prevalueDependancies = null;
                object ownerValue = null;

                // A missing port leaves both outputs null, so the property path is used.
                item.Value?.Item1?.GetValue(item.Value.Item1, out ownerValue, out prevalueDependancies);

                // A variable whose port is pending is not rebound in this call and keeps its
                // earlier parser value. Its blocks are appended to the caller's list.
                if (prevalueDependancies != null)
                {
                    if (duringRun == null)
                    {
                        duringRun = new List<RuntimeBlock>(prevalueDependancies);
                    }
                    else
                    {
                        duringRun.AddRange(prevalueDependancies);
                    }
                }
                else if (ownerValue != null)
                {
                    // The port value goes through ToString and double.Parse, which uses the
                    // current culture.
                    _mathParser.LocalVariables[item.Value.Item1.Identifier] = double.Parse(ownerValue.ToString());
                }
                else if (item.Value?.Item2 != null)
                {
                    try
                    {
                        _mathParser.LocalVariables[item.Value.Item2.Identifier] = Convert.ToDouble(item.Value.Item2.Value);
                    }
                    catch (Exception)
                    {
                        RuntimeDataPort dataPort = null;

                        if (item.Value.Item1 != null)
                        {
                            dataPort = item.Value.Item1;
                        }

                        if (item.Value.Item2.Identifier != null)
                        {
                            // The variable is set to 0 and then an exception is thrown. That throw
                            // is outside the try below, so it leaves CalculateScene to its caller.
                            _mathParser.LocalVariables[item.Value.Item2.Identifier] = 0;
                        }
                        if (dataPort != null)
                            throw new Exception($"The scene variable: [{dataPort.Identifier}] could't be parsed to a double, lightvalue will set to zero! Type is: [{dataPort.CurrentValue?.ToString()}]");
                        else
                            throw new Exception($"The scene variable could't be parsed to a double, lightvalue will be set to zero!");
                    }
                }
            }

            try
            {
                // Both flags are passed to the parser's own evaluation. On success, result holds
                // the formula value.
                result = _mathParser.ProgrammaticallyParse(formula, true, true);

                // An infinite result is only logged as a warning, and the method still returns
                // true.
                if (double.IsInfinity(result))
                {
                    _logbook.Warn($"Block '{DisplayName}' with formula selected: '{DaliSceneUiNumber}' and formula '{formula}' evaluated to: '{ReconstructEquation(_mathParser, formula)}'={result.ToString(CultureInfo.InvariantCulture)} {(double.IsPositiveInfinity(result) ? "which is outside the accepted maximum range value 100. Change your equation and/or scene selection to resolve this." : "which is outside the accepted minimum range value 0. Change your equation and/or scene selection to resolve this.")}");
                }
            }
            catch (Exception e)
            {
                // Both catch paths log the error and return false with result 0, so callers
                // enqueue no level.
                if (e is ArithmeticException)
                {
                    _logbook.Error($"Block '{DisplayName}' with formula selected: '{DaliSceneUiNumber}' and formula '{formula}' evaluated a math exception: {e.Message}");
                    return false;
                }

                _logbook.Error($"Block '{DisplayName}' with formula selected: '{DaliSceneUiNumber}' and formula '{formula}' could not be evaluated: {e.Message}");
                return false;
            }

            return true;
        }

        /// <summary> 
        /// Tries to reconstruct the equation after its  been evaluated.  It replaces variables with their current local value.
        /// </summary>
        private static string ReconstructEquation(MathParser mathParser, string equation)
        {
            // Returns empty text without a parser; the other caller passes the field, which is
            // never null.
            if (mathParser == null)
            {
                return string.Empty;
            }

            var reconstructedExpression = equation;

            // Each variable name is replaced by its value as plain text, so "a*2" with a = 30
            // becomes "30*2".
            foreach (KeyValuePair<string, double> entry in mathParser.LocalVariables)
            {
                reconstructedExpression = reconstructedExpression.Replace(entry.Key, entry.Value.ToString(CultureInfo.InvariantCulture));
            }
            return reconstructedExpression;
        }

        /// <summary>
        /// Runs the scene: calculates its formula and enqueues the light level, or recalls the scene on the ballasts if it is disabled
        /// </summary>
        /// <param name="sceneNumber"></param>
        /// <param name="duringRun"></param>
        private void DaliRunSceneFunction(int sceneNumber, ref List<RuntimeBlock> duringRun)
        {
            // Numbers outside 0..15 return at once: nothing is queued and the last scene is not
            // changed.
            if (sceneNumber < 0 || sceneNumber >= NumberOfDaliScenes)
            {
                return;
            }

            DaliSceneUiNumber = sceneNumber;

            // If this scene was already active, the setter returned early and the harvesting id is
            // the one already in use.
            _commandQueue.AddCommand(DaliGroupBlockActionType.HarvestingId, new DaliInstantGroupCommand(_groupGuid, _harvestingId, DaliInstantGroupCommand.GroupCommandType.HarvestingId));

            var setup = _daliSceneSetups[sceneNumber];

            if (setup != null && setup.Enabled)
            {
                // A formula error or a failed evaluation leaves only the harvesting id command
                // queued.
                if (!setup.HasFormulaError && CalculateScene(setup.Formula, setup.FormulaVariables, ref duringRun, out var level))
                {
                    _currentLightLevel = level;
                    _target_arcValue = _currentLightLevel;
                    _lightLevelArc = GetLightLevelInArc(level, false);

                    // The level is cached before enqueueing, so later arc comparisons and colour
                    // commands use it. The command is tagged SceneNo.
                    _commandQueue.AddCommand(DaliGroupBlockActionType.SceneNo, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.SceneArcValue, _lightLevelArc, _deviceGuid, 0, _harvestingId, true));
                }
            }
            else
            {
                // A disabled or missing setup recalls the scene stored on the ballasts. The
                // resulting level is unknown here.
                InvalidateLightLevel();

                _commandQueue.AddCommand(DaliGroupBlockActionType.SceneNo, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.GoToScene, (byte)sceneNumber, _deviceGuid, true));
            }

            // Recorded as the last scene even when evaluation failed, so On and Toggle can return
            // to it.
            _uiSelectedSceneNo = sceneNumber;
        }

        private void DaliRunOffFunction()
        {
            // Remembering the scene first lets On or Toggle restore it after Off.
            RememberAndClearScene();

            _currentLightLevel = 0;
            _target_arcValue = _currentLightLevel;
            _lightLevelArc = 0;

            // Off is sent without a device id, and the caches above record level 0.
            _commandQueue.AddCommand(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(_groupGuid, DaliInstantGroupCommand.GroupCommandType.Off, 0, default(Guid), true));
        }

        private void SetDaliSceneSetups(DaliSceneSetupList daliSceneSetupList)
        {
            // Only the overlapping indices are copied; extra entries on either side are ignored.
            for (var i = 0; i < daliSceneSetupList.Count && i < _daliSceneSetups.Count; i++)
            {
                var daliSceneSetupListItem = daliSceneSetupList[i];
                var thisDaliSceneSetupsItem = _daliSceneSetups[i];

                if (daliSceneSetupListItem != null && thisDaliSceneSetupsItem != null)
                {
                    thisDaliSceneSetupsItem.Enabled = daliSceneSetupListItem.Enabled;
                    thisDaliSceneSetupsItem.SceneNo = daliSceneSetupListItem.SceneNo;
                    thisDaliSceneSetupsItem.DisplayName = daliSceneSetupListItem.DisplayName;
                    thisDaliSceneSetupsItem.Formula = daliSceneSetupListItem.Formula;
                    thisDaliSceneSetupsItem.RampGradient = daliSceneSetupListItem.RampGradient;
                    thisDaliSceneSetupsItem.ValueControlMode = daliSceneSetupListItem.ValueControlMode;

                    if (daliSceneSetupListItem.Enabled)
                    {
                        // The variable names are kept, and each is rebound to this block's port
                        // and property of the same name.
                        CopyOldVariablesToNew(daliSceneSetupListItem.FormulaVariables, thisDaliSceneSetupsItem.FormulaVariables);
                    }
                    else
                    {
                        thisDaliSceneSetupsItem.FormulaVariables.Clear();
                    }
                }
            }
        }

        private void ValidateControlFormulas()
        {
            // A separate parser, so validation does not change the variables of the one used by
            // CalculateScene.
            var mathParser = new MathParser(true, true, true, null);

            for (var i = 0; i < _daliSceneSetups.Count && i < _daliSceneSetups.Count; i++)
            {
                var daliSceneSetupItem = _daliSceneSetups[i];
                var validatedSetup = new DaliSceneSetup();

                if (daliSceneSetupItem != null)
                {
                    if (daliSceneSetupItem.Enabled)
                    {
                        // The extracted names replace the setup's variables, each rebound to this
                        // block's port and property.
                        var variables = DaliSceneSetup.ValidateFormulaAndExtractVariables(daliSceneSetupItem.Formula, mathParser, out _, false);
                        validatedSetup.SetFormulaVariables(variables);
                        CopyOldVariablesToNew(validatedSetup.FormulaVariables, daliSceneSetupItem.FormulaVariables);
                    }
                    else
                    {
                        daliSceneSetupItem.FormulaVariables.Clear();
                    }
                }
            }
        }

        private void CopyOldVariablesToNew(Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> oldVariables, Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> newVariables)
        {
            // The target is emptied first. A name with no matching port or property is stored with
            // null in that slot.
            newVariables.Clear();

            foreach (KeyValuePair<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> item in oldVariables)
            {
                RuntimeDataPort port = GetRuntimeDataPort(item.Key);
                RuntimeBlockProperty property = GetRuntimeBlockProperty(item.Key);

                newVariables.Add(item.Key, new Tuple<RuntimeDataPort, RuntimeBlockProperty>(port, property));
            }
        }

        private RuntimeDataPort GetRuntimeDataPort(string identifier)
        {
            return GetPort(identifier) as RuntimeDataPort;
        }

        private RuntimeBlockProperty GetRuntimeBlockProperty(string identifier)
        {
            return GetProperty(identifier);
        }

        #endregion

        #region Define Event Handlers

        /// <summary>
        /// All ballasts of the group are ready
        /// </summary>
        private void OnGroupBallastsReady(object sender, Guid groupGuid)
        {
            // The event is shared across groups and carries the group id, so other groups'
            // readiness is ignored.
            if (groupGuid.Equals(_groupGuid))
            {
                OperatingMode = OperationMode.BallastsReady;
            }
        }

        private void OnGroupLightLevelChanged(Guid guid, double levelInPercent)
        {
            if (guid.Equals(_groupGuid))
            {
                // Publishes the reported percentage and keeps it for the state text and the
                // InitialGroup command.
                var portValue = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.TargetArcValueOut);
                _targetLightLevel = levelInPercent;
                portValue?.SetValueFromOwner(this, _targetLightLevel);

                UpdateOutputStateText();
            }
        }

        /// <summary>
        /// Group changed hue level
        /// </summary>
        private void OnGroupHueLevelChanged(Guid guid, double level)
        {
            if (guid.Equals(_groupGuid))
            {
                var portValue = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.TargetHueValueOut);
                // The level is scaled from percent to degrees: 50 gives 180, and 120 would give
                // 432, which is outside 0..360 and becomes 0.
                double hue = level * 3.6;
                _targetHue = hue < 0 || hue > 360 ? 0 : hue;
                portValue?.SetValueFromOwner(this, _targetHue);

                UpdateOutputStateText();
            }
        }

        /// <summary>
        /// Group changed saturation level
        /// </summary>
        private void OnGroupSaturationLevelChanged(Guid guid, double level)
        {
            if (guid.Equals(_groupGuid))
            {
                var portValue = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.TargetSaturationValueOut);
                // The reported saturation is published unchanged.
                _targetSaturation = level;
                portValue?.SetValueFromOwner(this, _targetSaturation);

                UpdateOutputStateText();
            }
        }

        /// <summary>
        /// Group changed color temperature
        /// </summary>
        private void OnGroupColorTemperatureChanged(Guid guid, ushort colorTemperature)
        {
            // Repeats of the same temperature are dropped, so the output port and the state text
            // only update on a change.
            if (guid.Equals(_groupGuid) && _targetColorTemperature != colorTemperature)
            {
                _targetColorTemperature = colorTemperature;
                GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.TargetColorTemperatureOut)?.SetValueFromOwner(this, (long)_targetColorTemperature);

                UpdateOutputStateText();
            }
        }

        #endregion
    }
}
