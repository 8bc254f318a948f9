/*
 * Turns workflow inputs into DALI commands for one lighting group, identified by groupId, and
 * hands them to ExternalDaliManager. RunInternal matches the initiating port or property
 * descriptor and queues commands in actionQueue; a workflow-facing property set also queues
 * commands when a timer tick or scene evaluation asks for them. FlushActions sends a
 * group-addressing command whenever groupAddressingDone is false, then empties the queue unless
 * the group is still waiting for its ballasts (State Sending). Scenes can be plain DALI recalls or
 * formulas evaluated with a shared MathParser over port and property values. Manager callbacks
 * push target levels, colour and readiness back into output ports and the state text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.Interfaces.Dali;
using Mathos.Parser;
using SympholightCore;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Blocks.Dali.Model;
using Torverex.Dali;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    using Math = System.Math;

    /// <summary>
    /// Runtime counterpart of DaliGroupBlock; one instance per group block in a running workflow,
    /// registered with the manager under the current groupId from Subscribe until Unsubscribe.
    /// </summary>
    internal sealed class DaliGroupRuntimeBlock : RuntimeBlock
    {
        /// <summary>
        /// The numeric order matters: the State setter refuses a change to a value that is not
        /// higher than the current one, unless the new value is Normal. So the path is Normal, then
        /// Sending, then Error or ControlDone, and only Normal can reopen it.
        /// </summary>
        public enum GroupState
        {
            Normal = 0,
            Sending = 1,
            Error = 2,
            ControlDone = 3
        }

        /// <summary>
        /// Static, so every group block draws harvesting ids from one shared counter; see
        /// NextHarvestingId for the wrap-around rule.
        /// </summary>
        private static uint lastHarvestingId = 0u;

        private readonly ExternalDaliManager daliManager;

        private readonly MathParser mathParser;

        /// <summary>
        /// Holds commands between the moment an input arrives and FlushActions; whether entries of
        /// one action type are merged is switched by the State setter.
        /// </summary>
        private readonly DaliGroupBlockActionQueue actionQueue;

        /// <summary>
        /// Starts as the default list from DaliSceneSetupList and keeps that length;
        /// CopySceneSetups only overwrites entries in place, so scene indexes are bounded by this
        /// count.
        /// </summary>
        private readonly DaliSceneSetupList sceneSetups;

        /// <summary>
        /// Scene numbers parsed from the comma-separated ToggleSceneList property, in order; a
        /// negative entry acts as an "off" step in the toggle cycle.
        /// </summary>
        private readonly List<int> toggleScenes = new List<int>();

        /// <summary>
        /// Set on the first timer tick so SendInitialValues runs only once per instance.
        /// </summary>
        private bool initialValuesSent = false;

        private Guid groupId;

        private Guid referenceBallastId;

        private string groupName = string.Empty;

        private DaliBallastColorType colorType;

        private DaliBallastDimmingCurveType dimmingCurve;

        private uint colorTemperatureMin;

        private uint colorTemperatureMax;

        private uint colorTemperature;

        /// <summary>
        /// Last mirek value queued for colour temperature; a repeat of the same mirek is dropped,
        /// and it starts at 0 so the first request is always queued.
        /// </summary>
        private uint lastMirek;

        private int sceneNumber;

        /// <summary>
        /// False means the next FlushActions must first send CompleteGroupAddressing; it is cleared
        /// whenever the dimming curve, temperature range, reference ballast or readiness state
        /// changes.
        /// </summary>
        private bool groupAddressingDone;

        /// <summary>
        /// Level reported by the manager for the group, not the level this block asked for; it
        /// feeds the addressing command, the output port and the state text.
        /// </summary>
        private double targetArcValue;

        private double targetHue;

        private double targetSaturation;

        private double hue;

        private double saturation;

        /// <summary>
        /// Percent level last requested by this block; -1 is written by ResetLastDapc to mark it
        /// unknown, and SendColorHsl then falls back to lastArcValue.
        /// </summary>
        private double arcValue;

        private double lastArcValue;

        /// <summary>
        /// ResetLastDapc puts this back to 255 so the next arc value compares against a value that
        /// was not sent by a DAPC request here.
        /// </summary>
        private byte lastDapc = 255; // last computed DAPC (0..255)

        private uint lastHsl;

        private string stateText;

        private string sceneDisplayName;

        private int toggleIndex;

        /// <summary>
        /// Id attached to scene level commands; 0 while no scene is active, otherwise a fresh value
        /// from NextHarvestingId on each scene change.
        /// </summary>
        private uint harvestingId;

        /// <summary>
        /// Scene to bring back on On, StepOn and Toggle; ClearSceneNumber saves the active scene
        /// here before clearing it, and UpdateArcValue sets it to -1.
        /// </summary>
        private int lastSceneNumber;

        /// <summary>
        /// Deadline in HighResolutionCounter microseconds for the ballasts to report ready; 0 means
        /// no deadline is running.
        /// </summary>
        private long readyTimeout;

        private GroupState state;

        private bool sendDapcOnlyOnLuminanceChanges;

        /// <summary>
        /// Fields used by UpdateGroupName, the SceneNumber setter and Subscribe are set before
        /// those calls, since each of them reads daliManager, groupId or sceneSetups.
        /// </summary>
        public DaliGroupRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized,
            ExternalDaliManager daliManager, Guid blockId, object blockData, WorkflowScheduleModes scheduleMode, Guid ownerId, Guid groupId
        ) : base(workflowModel, notifyInitialized, DaliGroupBlock.Type, blockId, blockData, scheduleMode, ownerId, null)
        {
            mathParser = new MathParser();
            // The argument is checked after the parser is created but before anything reads the
            // manager, so a null manager fails here rather than inside UpdateGroupName.
            if (daliManager is null)
            {
                throw new ArgumentNullException("daliManager");
            }
            stateText = string.Empty;
            sceneDisplayName = string.Empty;
            this.daliManager = daliManager;
            this.groupId = groupId;
            UpdateGroupName();
            actionQueue = new DaliGroupBlockActionQueue();
            sceneSetups = DaliSceneSetupList.CreateDefaultList();
            readyTimeout = 0L;
            state = GroupState.Normal;
            TargetId = groupId == Guid.Empty ? string.Empty : groupId.ToString();
            // This value does not survive the constructor: sceneNumber starts at 0, so the
            // SceneNumber = -1 assignment below passes the equality check and sets harvestingId to
            // 0.
            harvestingId = 10u;
            referenceBallastId = Guid.Empty;
            // Goes through the setter on purpose so the scene output port and state text are
            // written with "no scene" from the start.
            SceneNumber = -1;
            toggleIndex = -1;
            lastSceneNumber = -1;
            arcValue = 0.0;
            lastArcValue = 0.0;
            colorTemperature = 2000u;
            sendDapcOnlyOnLuminanceChanges = true;
            // Must run after groupId is set, because it asks the manager whether this group is
            // ready and registers callbacks keyed by that id.
            Subscribe();
            targetArcValue = 0.0;
        }

        /// <summary>
        /// Writing a new scene clamps it, picks a harvesting id, publishes the number and refreshes
        /// the displayed scene name.
        /// </summary>
        public int SceneNumber
        {
            get
            {
                return sceneNumber;
            }
            set
            {
                // The equality check uses the raw value, so writing the current scene again does
                // nothing, including no new harvesting id.
                if (sceneNumber == value)
                {
                    return;
                }

                // Clamped to -1..15: -5 becomes -1, 20 becomes 15, 7 stays 7; -1 means no scene.
                sceneNumber = value < -1 ? -1 : (value >= 16 ? 15 : value);
                harvestingId = sceneNumber < 0 ? 0u : NextHarvestingId();
                RuntimeDataPort<long> port = GetPort<long, long>(DaliGroupBlock.SceneNumberOut);
                port?.SetValueFromOwner(this, (long)sceneNumber);
                // Out-of-range or missing setups give an empty display name rather than an
                // exception.
                DaliSceneSetup sceneSetup = sceneSetups != null && sceneNumber >= 0 && sceneNumber < sceneSetups.Count ? sceneSetups[sceneNumber] : null;
                sceneDisplayName = sceneSetup != null ? sceneSetup.DisplayName : "";
                UpdateStateText();
            }
        }

        /// <summary>
        /// Moves the readiness state forward and applies its side effects; see GroupState for the
        /// ordering rule.
        /// </summary>
        public GroupState State
        {
            get
            {
                return state;
            }
            set
            {
                // Example: with state ControlDone (3), setting Sending (1) or Error (2) is
                // ignored, and setting ControlDone again is ignored too, so the ready event fires
                // once per readiness cycle.
                if (state >= value && value != GroupState.Normal)
                {
                    return;
                }

                state = value;
                switch (state)
                {
                    case GroupState.Normal:
                        actionQueue.CompressListByActionType = false;
                        readyTimeout = 0L;
                        break;
                    case GroupState.Sending:
                        actionQueue.CompressListByActionType = false;
                        // Sending starts a five-minute deadline that OnTimerElapsed checks; while
                        // in this state FlushActions keeps commands queued.
                        readyTimeout = GetReadyTimeout();
                        break;
                    case GroupState.Error:
                        readyTimeout = 0L;
                        actionQueue.CompressListByActionType = true;
                        // Error and ControlDone both force a new addressing command and send
                        // everything queued while waiting, so a timeout still lets commands
                        // through.
                        groupAddressingDone = false;
                        FlushActions();
                        break;
                    case GroupState.ControlDone:
                        readyTimeout = 0L;
                        actionQueue.CompressListByActionType = true;
                        groupAddressingDone = false;
                        FlushActions();
                        // Signal AllBallastsReady when transitioning to ControlDone state
                        if (GetPort(DaliGroupBlock.AllBallastsReady) is RuntimeEventOutPort port) port.Trigger();
                        break;
                }
            }
        }

        /// <summary>
        /// Position in toggleScenes, -1 before the first toggle; both getter and setter keep it
        /// within -1..Count-1 even if the list has shrunk.
        /// </summary>
        internal int ToggleIndex
        {
            // With an empty list the getter returns -1 whatever the stored index is.
            get { var idx = toggleIndex; return (idx >= toggleScenes.Count) ? (toggleScenes.Count - 1) : idx; }
            set
            {
                if (value < -1) toggleIndex = -1;
                else if (value >= toggleScenes.Count) toggleIndex = toggleScenes.Count - 1;
                else toggleIndex = value;
            }
        }

        /// <summary>
        /// The base is destroyed first, then the manager callbacks are removed so no further events
        /// reach this block.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Unsubscribe();
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            // Removing before adding keeps the AllBallastsReady handler attached only once when
            // this is called repeatedly.
            Unsubscribe();
            base.OnIsTargetValidChanged(isTargetValid);
            if (isTargetValid)
            {
                Subscribe();
                // Formula variables are rebound to the current ports and properties before the
                // active scene is re-evaluated; ApplyCurrentScene only queues, so its commands go
                // out on the next FlushActions.
                RefreshFormulaVariables();
                ApplyCurrentScene();
            }
        }

        /// <summary>
        /// The name is only used in the timeout log message; it is empty when the manager returns
        /// no list or does not know groupId.
        /// </summary>
        private void UpdateGroupName()
        {
            var list = daliManager.GetBallastsGroups();
            if (list != null)
            {
                foreach (var group in list)
                {
                    if (group.Id == groupId)
                    {
                        groupName = group.Name;
                        return;
                    }
                }
            }
            groupName = string.Empty;
        }

        /// <summary>
        /// Returns false only when reading an input port fails. When a port value is not available
        /// yet, waitingForBlocks is filled and the queue is left unsent, so the queued actions go
        /// out on a later run.
        /// </summary>
        protected override bool RunInternal(object initiator,
                                object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            var result = true;

            waitingForBlocks = null;

            // Each branch matches the descriptor by reference, so only the exact static descriptor
            // objects from DaliGroupBlock are recognised.
            if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.OffIn))
            {
                SwitchOff();
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.StandbyIn))
            {
                // Direct level commands drop the active scene (remembering it in lastSceneNumber)
                // and invalidate lastDapc so the next ArcValueIn value is sent even if it equals
                // the earlier one.
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.JumpToStandbyPower, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.MinimumLevelIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.JumpToMinimumLevel, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.MaximumLevelIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.JumpToMaximumLevel, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.StepDownIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.StepDown, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.StepUpIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.StepUp, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.StepDownAndOffIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.StepDownAndOff, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.OnIn) || ReferenceEquals(initiatorDescriptor, DaliGroupBlock.StepOnIn))
            {
                // On recalls the scene that was last active, if it was a valid scene; otherwise
                // the group is switched on with StepOn.
                var scene = lastSceneNumber;

                if (scene >= 0 && scene < 16)
                {
                    RecallScene(scene, ref waitingForBlocks);
                }
                else
                {
                    ClearSceneNumber();
                    ResetLastDapc();
                    actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.StepOn, 0u, referenceBallastId, true));
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.StepOffIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.StepOff, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.StepDownAndOnIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.StepDownAndOn, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.ToggleIn))
            {
                // Toggle decides on/off from whether a scene is active, not from the actual light
                // level; a level set through ArcValueIn clears both scene numbers, so the next
                // Toggle sends OnAndStepUp.
                var scene = lastSceneNumber;

                var currentScene = sceneNumber;

                if (currentScene < 0)
                {
                    if (scene >= 0 && scene < 16)
                    {
                        RecallScene(scene, ref waitingForBlocks);
                    }
                    else
                    {
                        ResetLastDapc();
                        actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.OnAndStepUp, 0u, referenceBallastId, true));
                    }
                }
                else
                {
                    // SwitchOff already saves the scene via ClearSceneNumber; the next Toggle or
                    // On then recalls currentScene.
                    SwitchOff();
                    lastSceneNumber = currentScene;
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.GoToLastActiveLevelIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.GoToLastActiveLevel, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.ResetIn))
            {
                ClearSceneNumber();
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.Ignore, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.Reset, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.RefreshIn))
            {
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.Refresh, 0u, referenceBallastId, true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.ToggleSceneIn))
            {
                // Steps through the toggle list. Example: list "1,3,-1" with the index at -1 gives
                // scene 1, then 3, then off, then 1 again.
                if (toggleScenes.Count > 0)
                {
                    ResetLastDapc();
                    var previousToggleIndex = ToggleIndex;
                    SelectNextToggleScene();
                    var nextScene = GetToggleScene();
                    if (nextScene >= 0)
                    {
                        RecallScene(nextScene, ref waitingForBlocks);
                        // When a formula input was not ready, the index is stepped back so the
                        // next ToggleSceneIn tries the same scene rather than skipping it.
                        if (waitingForBlocks != null)
                        {
                            ToggleIndex = previousToggleIndex;
                        }
                    }
                    else
                    {
                        // A negative list entry switches off; SelectNextToggleScene has already
                        // set SceneNumber to -1, so SwitchOff would overwrite lastSceneNumber with
                        // -1 without this save and restore.
                        var savedScene = lastSceneNumber;
                        SwitchOff();
                        lastSceneNumber = savedScene;
                    }
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.FadeTimeValueIn.PortDescriptor))
            {
                var port = GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.FadeTimeValueIn.PortDescriptor);

                // The port read may leave waitingForBlocks set; in that case nothing is queued and
                // the read is retried on a later run.
                result = port.GetValue(port, out long fadeTime, out waitingForBlocks);

                if (waitingForBlocks is null)
                {
                    if (result)
                    {
                        // Values above 15 are capped at 15 before being sent as the fade time
                        // argument.
                        if (fadeTime > 15L)
                        {
                            fadeTime = 15L;
                        }

                        actionQueue.Enqueue(DaliGroupBlockActionType.FadeTime, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.FadeTime, (uint)(byte)fadeTime, default(Guid), true));
                    }
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.FadeRateValueIn.PortDescriptor))
            {
                var port = GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.FadeRateValueIn.PortDescriptor);

                result = port.GetValue(port, out long fadeRate, out waitingForBlocks);

                if (waitingForBlocks is null)
                {
                    if (result)
                    {
                        // Values above 15 are capped at 15 before being sent as the fade rate
                        // argument.
                        if (fadeRate > 15L)
                        {
                            fadeRate = 15L;
                        }

                        actionQueue.Enqueue(DaliGroupBlockActionType.FadeRate, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.FadeRate, (uint)fadeRate, default(Guid), true));
                    }
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.ArcValueIn.PortDescriptor))
            {
                // Setting a level directly ends any active scene before the new value is read.
                ClearSceneNumber();

                var port = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.ArcValueIn.PortDescriptor);

                result = port.GetValue(port, out double value, out waitingForBlocks);

                if (result && waitingForBlocks is null)
                {
                    // Clamped to 0..100 percent; UpdateArcValue then decides whether the change is
                    // big enough to send.
                    if (value > 100.0)
                    {
                        value = 100.0;
                    }
                    else if (value < 0.0)
                    {
                        value = 0.0;
                    }

                    if (UpdateArcValue(value))
                    {
                        // lastDapc was just written by UpdateArcValue, so this is the byte for the
                        // clamped value.
                        actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.Dapc, (uint)lastDapc, default(Guid), true));
                    }
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.ArcValueIn.PropertyDescriptor))
            {
                ClearSceneNumber();
                var property = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.ArcValueIn.PropertyDescriptor);

                // Same path as the port input, with the property value clamped inline; the DAPC
                // byte is recomputed from arcValue, which UpdateArcValue has just set.
                if (UpdateArcValue(Math.Max(0.0, Math.Min(100.0, property.Value))))
                {
                    actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.Dapc, (uint)ConvertArcPercentToByte(arcValue, false), default(Guid), true));
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.HueValueIn.PortDescriptor))
            {
                ClearSceneNumber();
                var port = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.HueValueIn.PortDescriptor);

                result = port.GetValue(port, out double value, out waitingForBlocks);

                if (result && waitingForBlocks is null)
                {
                    // Hue is in degrees; 360 or more and negative values both become 0.
                    if (value >= 360.0)
                    {
                        value = 0.0;
                    }
                    else if (value < 0.0)
                    {
                        value = 0.0;
                    }

                    hue = value;
                    // SendColorHsl only sends for RGB-type colour ballasts and skips unchanged HSL
                    // values.
                    SendColorHsl();
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.HueValueIn.PropertyDescriptor))
            {
                ClearSceneNumber();
                var property = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.HueValueIn.PropertyDescriptor);

                // The property value is used as stored, without the 0..360 clamp of the port path.
                hue = property.Value;
                SendColorHsl();
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.SaturationValueIn.PortDescriptor))
            {
                ClearSceneNumber();

                var port = GetPort<double, double>((DataPortDescriptor<double, double>)DaliGroupBlock.SaturationValueIn.PortDescriptor);
                result = port.GetValue(port, out double value, out waitingForBlocks);

                if (result && waitingForBlocks is null)
                {
                    // Saturation is clamped to 0..100 percent before conversion to a byte in
                    // SendColorHsl.
                    if (value > 100.0)
                    {
                        value = 100.0;
                    }
                    else if (value < 0.0)
                    {
                        value = 0.0;
                    }

                    saturation = value;
                    SendColorHsl();
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.SaturationValueIn.PropertyDescriptor))
            {
                ClearSceneNumber();
                var property = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.SaturationValueIn.PropertyDescriptor);

                // The property value is used as stored, without the 0..100 clamp of the port path.
                saturation = property.Value;
                SendColorHsl();
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.ColorTemperatureIn.PortDescriptor))
            {
                var port = GetPort<long, long>((DataPortDescriptor<long, long>)DaliGroupBlock.ColorTemperatureIn.PortDescriptor);

                result = port.GetValue(port, out long kelvin, out waitingForBlocks);

                if (result && waitingForBlocks is null)
                {
                    // The port delivers kelvin; the command carries mirek, and a mirek equal to
                    // the last one queued is dropped.
                    var mirek = DaliGeneric.KelvinToMirek((uint)kelvin);

                    if (lastMirek != mirek)
                    {
                        lastMirek = mirek;
                        // The final argument is 0 when no scene is active or the active scene is
                        // enabled, and 255 when a disabled scene is active.
                        actionQueue.Enqueue(DaliGroupBlockActionType.ColorTemperature, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.SetColorTemperature, mirek,
                            Guid.Empty, IsSceneUnsetOrEnabled() ? (byte)0 : (byte)255));
                    }
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.ColorTemperatureIn.PropertyDescriptor))
            {
                var property = (RuntimeBlockProperty<long>)GetProperty(DaliGroupBlock.ColorTemperatureIn.PropertyDescriptor);
                var mirek = DaliGeneric.KelvinToMirek((uint)property.Value);

                if (lastMirek != mirek)
                {
                    lastMirek = mirek;
                    actionQueue.Enqueue(DaliGroupBlockActionType.ColorTemperature, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.SetColorTemperature, mirek,
                        Guid.Empty, IsSceneUnsetOrEnabled() ? (byte)0 : (byte)255));
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.SceneNumberIn.PortDescriptor))
            {
                RuntimeDataPort<long> port = (RuntimeDataPort<long>)GetPort(DaliGroupBlock.SceneNumberIn.PortDescriptor);
                result = port.GetValue(port, out long scene, out waitingForBlocks);

                if (result && waitingForBlocks is null)
                {
                    // The setter clamps the number to -1..15 and takes a new harvesting id;
                    // RecallScene then ignores values outside 0..15.
                    SceneNumber = (int)scene;
                    RecallScene((int)scene, ref waitingForBlocks);
                }
                else
                {
                    // Both a failed read and a port that is not ready yet clear the active scene.
                    ClearSceneNumber();
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.SceneNumberIn.PropertyDescriptor))
            {
                // lastDapc is invalidated before the recall so a later arc value is not mistaken
                // for a repeat.
                ResetLastDapc();
                var property = (RuntimeBlockProperty<long>)GetProperty(DaliGroupBlock.SceneNumberIn.PropertyDescriptor);

                RecallScene((int)property.Value, ref waitingForBlocks);
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.FadeTimeValueIn.PropertyDescriptor))
            {
                var property = (RuntimeBlockProperty<DaliFadeTime>)GetProperty(DaliGroupBlock.FadeTimeValueIn.PropertyDescriptor);

                actionQueue.Enqueue(DaliGroupBlockActionType.FadeTime, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.FadeTime, (uint)(byte)property.Value, default(Guid), true));
            }
            else if (ReferenceEquals(initiatorDescriptor, DaliGroupBlock.FadeRateValueIn.PropertyDescriptor))
            {
                var property = (RuntimeBlockProperty<DaliFadeRate>)GetProperty(DaliGroupBlock.FadeRateValueIn.PropertyDescriptor);

                actionQueue.Enqueue(DaliGroupBlockActionType.FadeRate, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.FadeRate, (uint)(byte)property.Value, default(Guid), true));
            }
            else if (sceneNumber >= 0 && sceneNumber < 16)
            {
                var sceneSetup = sceneNumber < sceneSetups.Count ? sceneSetups[sceneNumber] : null;

                if (sceneSetup != null && sceneSetup.Enabled && !sceneSetup.HasFormulaError)
                {
                    RuntimeDataPort dataPort = initiator as RuntimeDataPort;

                    if (dataPort != null
                        && sceneSetup.FormulaVariables != null && sceneSetup.FormulaVariables.ContainsKey(dataPort.Identifier) && TryEvaluateFormula(sceneSetup.Formula, sceneSetup.FormulaVariables, ref waitingForBlocks, out var sceneValue))
                    {
                        switch (sceneSetup.ValueControlMode)
                        {
                            case DaliTargetValueControlMode.Direct:
                                // Direct sends the computed level at once with ramp gradient 0;
                                // RampByGradient passes the scene's gradient instead.
                                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.DirectArcValue, (uint)ConvertArcPercentToByte(sceneValue, false),
                                    referenceBallastId, 0.0, harvestingId, false));
                                break;
                            case DaliTargetValueControlMode.RampByGradient:
                                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.RampByGradient, (uint)ConvertArcPercentToByte(sceneValue, false),
                                    referenceBallastId, sceneSetup.RampGradient, harvestingId, false));
                                break;
                        }
                    }
                }
            }

            // Commands are sent only when every needed input was available; otherwise they stay
            // queued for a later run.
            if (waitingForBlocks is null)
            {
                FlushActions();
            }
            return (result);
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            // An empty target means no group; a non-empty string must be a valid Guid or the Guid
            // constructor throws.
            groupId = string.IsNullOrEmpty(newTargetId) ? Guid.Empty : new Guid(newTargetId);
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // The reference ballast is looked up by ID among the manager's current devices; if no
            // device matches, referenceBallastId and the ballast attributes keep their previous
            // values.
            if (property.Descriptor.Identifier == DaliGroupBlock.ReferenceBallast.Identifier)
            {
                var referenceBallast = ((RuntimeBlockProperty<DaliDevice>)property).Value;

                if (referenceBallast != null)
                {
                    for (var i = 0; i < daliManager.DaliDevices.Count; i++)
                    {
                        var device = daliManager.DaliDevices[i];

                        if (((IAttributedElement)device).ID == referenceBallast.ID)
                        {
                            referenceBallastId = ((IAttributedElement)device).ID;
                            ApplyReferenceBallast(device);
                            break;
                        }
                    }
                }
                else
                {
                    referenceBallastId = Guid.Empty;
                    ApplyReferenceBallast(null);
                }
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.DaliSceneSetups.Identifier)
            {
                // A null list is ignored; otherwise the values are copied into the existing setup
                // objects rather than replacing the list.
                var setups = ((RuntimeBlockProperty<DaliSceneSetupList>)property).Value;

                if (setups != null)
                {
                    CopySceneSetups(setups);
                }
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.ToggleSceneList.Identifier)
            {
                var toggleSceneList = ((RuntimeBlockProperty<string>)property).Value;

                SetToggleSceneList(toggleSceneList);
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastColorType.Identifier)
            {
                // Only controls whether HSL commands are sent, so it does not force a new
                // addressing command.
                colorType = ((RuntimeBlockProperty<DaliBallastColorType>)property).Value;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastDimmingCurve.Identifier)
            {
                // The dimming curve and temperature range are part of the addressing command, so
                // changing them makes the next FlushActions send addressing again.
                dimmingCurve = ((RuntimeBlockProperty<DaliBallastDimmingCurveType>)property).Value;
                groupAddressingDone = false;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastTemperatureMin.Identifier)
            {
                colorTemperatureMin = (uint)((RuntimeBlockProperty<long>)property).Value;
                groupAddressingDone = false;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.RefBallastTemperatureMax.Identifier)
            {
                colorTemperatureMax = (uint)((RuntimeBlockProperty<long>)property).Value;
                groupAddressingDone = false;
            }
            else if (property.Descriptor.Identifier == DaliGroupBlock.SendDapcOnlyOnLuminanceChanges.Identifier)
            {
                sendDapcOnlyOnLuminanceChanges = ((RuntimeBlockProperty<bool>)property).Value;
            }

            // The base implementation runs after the local fields have been updated.
            base.OnPropertyChanged(property);
        }

        /// <summary>
        /// Runs on each timer tick: the first tick sends the configured start values, and every
        /// tick checks the ready deadline.
        /// </summary>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            if (!initialValuesSent)
            {
                initialValuesSent = true;
                SendInitialValues();
                UpdateStateText();
            }

            // Example: a deadline set at time T to T plus 5 minutes expires on the first tick
            // after that; moving to Error sets readyTimeout to 0, so the warning is logged once.
            if (readyTimeout > 0L && readyTimeout < HighResolutionCounter.Microseconds)
            {
                _logbook.Warn($"{DisplayName} - timeout while waiting for all ballasts reply [{groupName}]. Stop the timer.");
                State = GroupState.Error;
            }
        }

        /// <summary>
        /// Advances cyclically: with three entries the index goes -1, 0, 1, 2, 0. The chosen scene
        /// is also written to SceneNumber, and a negative entry gives -1.
        /// </summary>
        internal int SelectNextToggleScene()
        {
            if (toggleScenes.Count == 0)
            {
                toggleIndex = -1;
            }
            else if (toggleIndex < toggleScenes.Count - 1)
            {
                toggleIndex++;
            }
            else
            {
                toggleIndex = 0;
            }

            SceneNumber = GetToggleScene();
            return (toggleIndex);
        }

        internal int GetToggleScene()
        {
            // Uses the clamped ToggleIndex, so it returns -1 for an empty list or before the first
            // toggle.
            return ToggleIndex < 0 ? -1 : toggleScenes[ToggleIndex];
        }

        /// <summary>
        /// An empty or null string keeps the existing list rather than clearing it.
        /// </summary>
        internal void SetToggleSceneList(string toggleSceneList)
        {
            if (string.IsNullOrEmpty(toggleSceneList))
            {
                return;
            }

            try
            {
                // Each comma-separated item is read with int.Parse, so "1, 3,5" works, but an
                // empty item such as in "1,,3" throws and is handled below.
                List<int> scenes = new List<int>(Array.ConvertAll<string, int>(toggleSceneList.Split(new[] { ',' }), int.Parse));
                var unchanged = false;

                if (scenes.Count == toggleScenes.Count)
                {
                    unchanged = true;

                    for (var i = 0; i < scenes.Count; i++)
                    {
                        if (scenes[i] != toggleScenes[i])
                        {
                            unchanged = false;
                            break;
                        }
                    }
                }

                // An identical list keeps the current toggle position; any change restarts the
                // cycle from the first entry.
                if (!unchanged)
                {
                    toggleScenes.Clear();

                    foreach (var scene in scenes)
                    {
                        toggleScenes.Add(scene);
                    }

                    toggleIndex = -1;
                }
            }
            catch (Exception ex)
            {
                _logbook.Error(string.Format("{0}[{1}] - error reading scene toggle list property: {2}", DisplayName, Id, ex.Message));
                _notifier.Error("A DALI group block is not valid, check the log for details.");
            }
        }

        private bool IsSceneUnsetOrEnabled()
        {
            return sceneNumber < 0 || IsSceneEnabled(sceneNumber);
        }

        /// <summary>
        /// True only for scenes 0..15 that exist in sceneSetups and are enabled.
        /// </summary>
        private bool IsSceneEnabled(int scene)
        {
            if (scene < 0 || scene >= 16)
            {
                return false;
            }

            if (sceneSetups.Count <= scene)
            {
                return false;
            }

            return sceneSetups[scene].Enabled;
        }

        /// <summary>
        /// Returns true when the level should be sent and then records the value and its DAPC byte.
        /// Either way the scene and the remembered scene are dropped, so On and Toggle no longer
        /// recall them.
        /// </summary>
        private bool UpdateArcValue(double value)
        {
            // The fields are written directly, not through SceneNumber, so no port update or
            // harvesting id change happens here; callers clear the scene through ClearSceneNumber
            // first.
            sceneNumber = -1;
            lastSceneNumber = -1;
            byte dapc;
            // Example with the filter on: arcValue 40 and a new value of 40.0005 are treated as
            // equal; 40.2 is compared by DAPC byte, and if it maps to the same byte nothing is
            // sent and arcValue stays 40.
            if (sendDapcOnlyOnLuminanceChanges)
            {
                if (Math.Abs(arcValue - value) < 0.001)
                {
                    return (false);
                }
                dapc = ConvertArcPercentToByte(value, false);
                if (lastDapc == dapc)
                {
                    return (false);
                }
            }
            else
            {
                dapc = ConvertArcPercentToByte(value, false);
            }

            arcValue = value;
            lastArcValue = arcValue;
            lastDapc = dapc;
            return (true);
        }

        /// <summary>
        /// Takes the dimming curve, colour type and temperature range from a DALI ballast; any
        /// other device or null falls back to an undefined curve and colour and a 2000..20000
        /// range.
        /// </summary>
        private void ApplyReferenceBallast(ISystemDevice device)
        {
            if (device != null && device.Type == DaliBallastType.DaliBallast)
            {
                dimmingCurve = ((IAttributedElement)device).GetAttributeValue<DaliBallastDimmingCurveType>(DaliBallastType.AttributeDimmingCurve);
                colorType = DaliBallastColorConvert.ConvertToDaliBallastColorType(((IAttributedElement)device).GetAttributeValue<DaliBallastColor>(DaliBallastType.AttributeColorType));
                colorTemperatureMin = (ushort)((IAttributedElement)device).GetAttributeValue<int>(DaliBallastType.AttributeColorTemperatureMin);
                colorTemperatureMax = (ushort)((IAttributedElement)device).GetAttributeValue<int>(DaliBallastType.AttributeColorTemperatureMax);
            }
            else
            {
                dimmingCurve = DaliBallastDimmingCurveType.NotDefined;
                colorType = DaliBallastColorType.Undefined;
                colorTemperatureMin = 2000u;
                colorTemperatureMax = 20000u;
            }

            groupAddressingDone = false;
        }

        /// <summary>
        /// Packs hue, saturation and level into one HSL value and queues it only for RGB-type
        /// colour ballasts and only when it differs from the last packed value.
        /// </summary>
        private void SendColorHsl()
        {
            if (colorType != DaliBallastColorType.Rgb && colorType != DaliBallastColorType.Rgbwaf && colorType != DaliBallastColorType.Rgbw
                && colorType != DaliBallastColorType.Rgbaf && colorType != DaliBallastColorType.Rgba)
            {
                return;
            }

            if (arcValue < 0.0)
            {
                arcValue = lastArcValue;
            }

            // Each part is scaled to 0..255 and rounded by Convert.ToByte, which rounds halves to
            // even: hue 180 gives 127.5, which becomes 128; saturation 50 gives 128; level 100
            // gives 255.
            uint hsl = DaliGeneric.AhslToUInt(0, Convert.ToByte(hue * (255.0 / 360.0)), Convert.ToByte(saturation * 2.55), Convert.ToByte(arcValue * 2.55));

            if (hsl == lastHsl)
            {
                return;
            }

            lastHsl = hsl;
            actionQueue.Enqueue(DaliGroupBlockActionType.ColorHsl, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.SetColorHsl, hsl, default(Guid), true));
        }

        /// <summary>
        /// Any defined dimming curve is treated as logarithmic; only NotDefined is passed through
        /// unchanged.
        /// </summary>
        private byte ConvertArcPercentToByte(double percent, bool flag)
        {
            DaliBallastDimmingCurveType curve = dimmingCurve == DaliBallastDimmingCurveType.NotDefined ? DaliBallastDimmingCurveType.NotDefined : DaliBallastDimmingCurveType.Logarithmic;
            return DaliGeneric.ConvertArcPercentToByte(curve, percent, flag);
        }

        /// <summary>
        /// The deadline is five minutes after the current high-resolution time, in microseconds.
        /// </summary>
        private static long GetReadyTimeout()
        {
            return HighResolutionCounter.AddMinutesToMicros(HighResolutionCounter.Microseconds, 5L);
        }

        /// <summary>
        /// Resets to Normal first so the next assignment is accepted even if the block was already
        /// in ControlDone or Error.
        /// </summary>
        private void Subscribe()
        {
            State = GroupState.Normal;
            // If the manager already reports the group ready, ControlDone is entered at once,
            // which flushes the queue and triggers AllBallastsReady; otherwise Sending starts the
            // timeout.
            State = daliManager.AreAllBallastsReady(groupId) ? GroupState.ControlDone : GroupState.Sending;
            UpdateStateText();
            daliManager.AllBallastsReady += OnAllBallastsReady;
            daliManager.RegisterVirtualGroupTargetLightLevelChangedAction(groupId, OnTargetLightLevelChanged);
            daliManager.RegisterVirtualGroupTargetHueLevelChangedAction(groupId, OnTargetHueLevelChanged);
            daliManager.RegisterVirtualGroupTargetSaturationLevelChangedAction(groupId, OnTargetSaturationLevelChanged);
            daliManager.RegisterVirtualGroupTargetColorTemperatureChangedAction(groupId, OnTargetColorTemperatureChanged);
        }

        private void Unsubscribe()
        {
            // Mirrors Subscribe using the current groupId.
            daliManager.AllBallastsReady -= OnAllBallastsReady;
            daliManager.UnregisterVirtualGroupTargetLightLevelChangedAction(groupId);
            daliManager.UnregisterVirtualGroupTargetHueLevelChangedAction(groupId);
            daliManager.UnregisterVirtualGroupTargetSaturationLevelChangedAction(groupId);
            daliManager.UnregisterVirtualGroupTargetColorTemperatureChangedAction(groupId);
        }

        /// <summary>
        /// The manager raises this for every group, so only events for this block's group are acted
        /// on.
        /// </summary>
        private void OnAllBallastsReady(object sender, Guid readyGroupId)
        {
            if (readyGroupId.Equals(groupId))
            {
                State = GroupState.ControlDone;
            }
        }

        /// <summary>
        /// Stores the reported level and publishes it; this level is what UpdateStateText shows and
        /// what the next addressing command carries.
        /// </summary>
        private void OnTargetLightLevelChanged(Guid targetGroupId, double value)
        {
            if (targetGroupId.Equals(groupId))
            {
                RuntimeDataPort<double> port = GetPort<double, double>(DaliGroupBlock.TargetArcValueOut);
                targetArcValue = value;
                port?.SetValueFromOwner(this, targetArcValue);
                UpdateStateText();
            }
        }

        private void OnTargetHueLevelChanged(Guid targetGroupId, double value)
        {
            if (targetGroupId.Equals(groupId))
            {
                RuntimeDataPort<double> port = GetPort<double, double>(DaliGroupBlock.TargetHueValueOut);
                // The manager reports hue in percent, converted here to degrees: 50 gives 180, and
                // anything outside 0..360 degrees becomes 0.
                double degrees = value * (360.0 / 100.0);
                targetHue = degrees < 0.0 || degrees > 360.0 ? 0.0 : degrees;
                port?.SetValueFromOwner(this, targetHue);
                UpdateStateText();
            }
        }

        private void OnTargetSaturationLevelChanged(Guid targetGroupId, double value)
        {
            if (targetGroupId.Equals(groupId))
            {
                RuntimeDataPort<double> port = GetPort<double, double>(DaliGroupBlock.TargetSaturationValueOut);
                targetSaturation = value;
                port?.SetValueFromOwner(this, targetSaturation);
                UpdateStateText();
            }
        }

        private void OnTargetColorTemperatureChanged(Guid targetGroupId, ushort value)
        {
            // A temperature equal to the stored one is not published again.
            if (targetGroupId.Equals(groupId) && colorTemperature != value)
            {
                colorTemperature = value;

                RuntimeDataPort<long> port = GetPort<long, long>(DaliGroupBlock.TargetColorTemperatureOut);
                port?.SetValueFromOwner(this, (long)colorTemperature);
                UpdateStateText();
            }
        }

        /// <summary>
        /// Runs once from the first timer tick and queues the configured values in order: fade
        /// time, fade rate, arc level, then the configured scene. The scene is recalled after the
        /// arc level, so when both are configured the scene decides the final level.
        /// </summary>
        private void SendInitialValues()
        {
            List<RuntimeBlock> waitingForBlocks = null;
            var fadeTime = (RuntimeBlockProperty<DaliFadeTime>)GetProperty(DaliGroupBlock.FadeTimeValueIn.PropertyDescriptor);

            if (fadeTime != null)
            {
                actionQueue.Enqueue(DaliGroupBlockActionType.FadeTime, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.FadeTime, (uint)(byte)fadeTime.Value, default(Guid), true));
            }

            var fadeRate = (RuntimeBlockProperty<DaliFadeRate>)GetProperty(DaliGroupBlock.FadeRateValueIn.PropertyDescriptor);

            if (fadeRate != null)
            {
                actionQueue.Enqueue(DaliGroupBlockActionType.FadeRate, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.FadeRate, (uint)(byte)fadeRate.Value, default(Guid), true));
            }

            // Unlike UpdateArcValue, this always queues the level, so the first DAPC goes out even
            // if it equals lastDapc.
            var arcProperty = (RuntimeBlockProperty<double>)GetProperty(DaliGroupBlock.ArcValueIn.PropertyDescriptor);

            if (arcProperty != null)
            {
                ClearSceneNumber();
                var value = arcProperty.Value;

                if (value > 100.0)
                {
                    value = 100.0;
                }
                else if (value < 0.0)
                {
                    value = 0.0;
                }

                byte dapc = ConvertArcPercentToByte(value, false);
                arcValue = value;
                lastArcValue = arcValue;
                lastDapc = dapc;
                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.Dapc, (uint)lastDapc, default(Guid), true));
            }

            var sceneProperty = (RuntimeBlockProperty<long>)GetProperty(DaliGroupBlock.SceneNumberIn.PropertyDescriptor);

            if (sceneProperty != null)
            {
                SceneNumber = (int)sceneProperty.Value;
                // Any waiting list from the recall is discarded here, so a scene whose inputs are
                // not ready is not retried by this method.
                RecallScene((int)sceneProperty.Value, ref waitingForBlocks);
            }

            // ApplyCurrentScene queues another harvesting id and level for the scene just recalled
            // before the whole queue is flushed.
            ApplyCurrentScene();
            FlushActions();
        }

        /// <summary>
        /// Sends the addressing command if needed, then empties the queue unless the group is still
        /// waiting for its ballasts.
        /// </summary>
        private void FlushActions()
        {

            if (groupAddressingDone == false)
            {
                groupAddressingDone = true;
                // Addressing carries the dimming curve, the manager-reported target level and the
                // colour temperature with its range, with both colour values set to 0.
                DaliInitialGroupValues initialValues = new DaliInitialGroupValues(dimmingCurve, targetArcValue, 0.0, 0.0,
                        (ushort)colorTemperature, (ushort)colorTemperatureMin, (ushort)colorTemperatureMax);
                DaliInstantGroupCommand addressingCommand = new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.CompleteGroupAddressing, referenceBallastId, initialValues);

                daliManager.ExecuteGroupCommand(addressingCommand);
            }

            // While Sending, queued commands stay queued; the transition to ControlDone or Error
            // calls this method again and sends them.
            if (State != GroupState.Sending)
            {
                while (actionQueue.Count > 0)
                {
                    if (groupAddressingDone)
                    {
                        var action = actionQueue.Dequeue();
                        // A null entry gives a null command, which is still passed to the manager.
                        DaliInstantGroupCommand cmd = action?.Command;

                        daliManager.ExecuteGroupCommand(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the level as unknown after commands whose resulting level this block does not
        /// compute itself.
        /// </summary>
        private void ResetLastDapc()
        {
            lastDapc = 255;
            arcValue = -1.0;
        }

        /// <summary>
        /// Builds the text from the scene display name, a scene marker and the reported level, and
        /// publishes it only when it changed.
        /// </summary>
        private void UpdateStateText()
        {
            string text = sceneDisplayName;

            // Example: display name "Work", scene 2 and target 40 give "Work, Scene:40%, ON"; with
            // target 0 it becomes "Work, Scene:, OFF"; with no scene and an empty name, 75 gives
            // "75%, ON".
            if (sceneNumber >= 0)
            {
                text += ", Scene:";
            }

            if (targetArcValue < 1.0)
            {
                if (targetArcValue > 0.0)
                {
                    // The level is formatted with the current culture, so the decimal separator
                    // follows the machine settings.
                    text = text + string.Format("{0}%", targetArcValue) + ", ON";
                }
                else
                {
                    text += ", OFF";
                }
            }
            else
            {
                text = text + string.Format("{0}%", targetArcValue) + ", ON";
            }

            if (text == stateText)
            {
                return;
            }

            stateText = text;
            SetStateText(stateText);
        }

        private void SetStateText(string text)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            RuntimeDataPort<string> port = GetPort<string, string>(DaliGroupBlock.StateTextOut);
            port?.SetValueFromOwner(this, text);
        }

        /// <summary>
        /// Example: 0 gives 10, 10 gives 11, and uint.MaxValue wraps to 10, so ids below 10 are
        /// never handed out.
        /// </summary>
        private static uint NextHarvestingId()
        {
            lastHarvestingId = lastHarvestingId < 10u || lastHarvestingId == uint.MaxValue ? 10u : lastHarvestingId + 1u;
            return (lastHarvestingId);
        }

        /// <summary>
        /// The current scene must be read before it is cleared, so this order keeps it in
        /// lastSceneNumber for On and Toggle.
        /// </summary>
        private void ClearSceneNumber()
        {
            lastSceneNumber = SceneNumber;
            SceneNumber = -1;
        }

        /// <summary>
        /// Re-sends the active scene with a fresh harvesting id and, for an enabled formula scene,
        /// its computed level. A disabled scene sends only the harvesting id here, unlike
        /// RecallScene, which falls back to a DALI recall.
        /// </summary>
        private void ApplyCurrentScene()
        {
            if (sceneNumber >= 0 && sceneNumber < sceneSetups.Count)
            {
                harvestingId = NextHarvestingId();
                actionQueue.Enqueue(DaliGroupBlockActionType.HarvestingId, new DaliInstantGroupCommand(groupId, harvestingId, DaliInstantGroupCommand.GroupCommandType.HarvestingId));

                var sceneSetup = sceneSetups[sceneNumber];

                if (sceneSetup != null && sceneSetup.Enabled && !sceneSetup.HasFormulaError)
                {
                    // The waiting list is discarded; if an input is not ready, evaluation still
                    // runs with whatever value the shared parser last held for that variable.
                    List<RuntimeBlock> waitingForBlocks = null;

                    if (TryEvaluateFormula(sceneSetup.Formula, sceneSetup.FormulaVariables, ref waitingForBlocks, out var value))
                    {
                        switch (sceneSetup.ValueControlMode)
                        {
                            case DaliTargetValueControlMode.Direct:
                                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.DirectArcValue, (uint)ConvertArcPercentToByte(value, false),
                                    referenceBallastId, 0.0, harvestingId, false));
                                break;
                            case DaliTargetValueControlMode.RampByGradient:
                                actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.RampByGradient, (uint)ConvertArcPercentToByte(value, false),
                                    referenceBallastId, sceneSetup.RampGradient, harvestingId, false));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads each variable into the shared parser, then evaluates the formula. A port that is
        /// not ready adds its blocks to waitingForBlocks; a port with no value falls back to the
        /// bound property.
        /// </summary>
        private bool TryEvaluateFormula(string formula, Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> variables, ref List<RuntimeBlock> waitingForBlocks, out double result)
        {
            result = 0.0;

            foreach (var variable in variables)
            {
                List<RuntimeBlock> waiting = null;
                object value = null;
                // The port's value is preferred; a tuple without a port leaves value null and goes
                // straight to the property fallback.
                variable.Value?.Item1?.GetValue(variable.Value.Item1, out value, out waiting);

                if (waiting != null)
                {
                    if (waitingForBlocks == null)
                    {
                        // The first waiting list is copied rather than kept, so appending later
                        // entries does not change the port's own list.
                        waitingForBlocks = new List<RuntimeBlock>(waiting);
                    }
                    else
                    {
                        waitingForBlocks.AddRange(waiting);
                    }
                }
                else if (value != null)
                {
                    // The port value is parsed from its string form with the current culture; the
                    // parser variable is named by the port identifier, not by the dictionary key.
                    mathParser.LocalVariables[variable.Value.Item1.Identifier] = Double.Parse(value.ToString());
                }
                else if (variable.Value?.Item2 != null)
                {
                    try
                    {
                        mathParser.LocalVariables[variable.Value.Item2.Identifier] = Convert.ToDouble(variable.Value.Item2.Value);
                    }
                    catch (Exception)
                    {
                        // A property value that cannot be converted sets its variable to 0 and
                        // then throws; the exception is not caught in this method and reaches the
                        // caller.
                        RuntimeDataPort dataPort = null;

                        if (variable.Value.Item1 != null)
                        {
                            dataPort = variable.Value.Item1;
                        }

                        if (variable.Value.Item2.Identifier != null)
                        {
                            mathParser.LocalVariables[variable.Value.Item2.Identifier] = 0.0;
                        }

                        if (dataPort != null)
                        {
                            throw new Exception("Invalid or non existing signal value: " + dataPort.Identifier + ". Last value: " + dataPort.CurrentValue?.ToString() + ".");
                        }

                        throw new Exception("Scene value parameter is not valid.");
                    }
                }
            }

            try
            {
                // Evaluation errors are caught here and give false; an infinite result is logged
                // but still returns true with that value.
                result = mathParser.ProgrammaticallyParse(formula, true, true);

                if (double.IsInfinity(result))
                {
                    // The warning shows the formula both as written and with the current variable
                    // values substituted, to make the failing input visible.
                    _logbook.Warn(String.Concat(new String[]
                    {
                    "Invalid formula in block '",
                    DisplayName,
                    "' scene mode ",
                    SceneNumber.ToString(),
                    ": '",
                    formula,
                    "' ",
                    SubstituteVariables(mathParser, formula),
                    " resulted in '",
                    result.ToString(CultureInfo.InvariantCulture),
                    "'. ",
                    double.IsPositiveInfinity(result) ? "Possible division by zero." : ""
                    }));
                }
            }
            catch (Exception ex)
            {
                // Arithmetic failures and any other parse exception are logged and return false.
                if (ex is ArithmeticException)
                {
                    // arithmeticException is an error with curve, eg. division by zero
                    _logbook.Error(String.Format("Invalid curve in block '{0}' scene mode {1}: '{2}'. {3}",
                        DisplayName, SceneNumber, formula, ex.Message));
                    return (false);
                }

                _logbook.Error(String.Format("Invalid formula in block '{0}' scene mode {1}: '{2}'. {3}",
                    DisplayName, SceneNumber, formula, ex.Message));
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Replaces each variable name in the formula text with its invariant-culture value, for
        /// logging only: "a*2" with a = 3 gives "3*2".
        /// </summary>
        private static string SubstituteVariables(MathParser parser, string formula)
        {
            if (parser == null)
            {
                return string.Empty;
            }

            string text = formula;

            foreach (var variable in parser.LocalVariables)
            {
                text = text.Replace(variable.Key, variable.Value.ToString(CultureInfo.InvariantCulture));
            }

            return text;
        }

        /// <summary>
        /// Activates scene 0..15 and queues its harvesting id, then its level. An enabled scene
        /// sends a computed direct level; a disabled or missing setup sends a DALI recall-scene
        /// command.
        /// </summary>
        private void RecallScene(int scene, ref List<RuntimeBlock> waitingForBlocks)
        {
            if (scene < 0 || scene >= 16)
            {
                return;
            }

            // The setter picks a new harvesting id when the scene changes, and the id is queued
            // before the level command that carries it.
            SceneNumber = scene;
            actionQueue.Enqueue(DaliGroupBlockActionType.HarvestingId, new DaliInstantGroupCommand(groupId, harvestingId, DaliInstantGroupCommand.GroupCommandType.HarvestingId));
            var sceneSetup = sceneSetups[scene];

            if (sceneSetup != null && sceneSetup.Enabled)
            {
                // An enabled scene with a formula error, or one whose evaluation fails, sends only
                // the harvesting id and leaves arcValue unchanged.
                if (!sceneSetup.HasFormulaError && TryEvaluateFormula(sceneSetup.Formula, sceneSetup.FormulaVariables, ref waitingForBlocks, out var value))
                {
                    arcValue = value;
                    lastArcValue = arcValue;
                    lastDapc = ConvertArcPercentToByte(value, false);
                    actionQueue.Enqueue(DaliGroupBlockActionType.SceneNo, new DaliInstantGroupCommand(
                        groupId, DaliInstantGroupCommand.GroupCommandType.DirectArcValue, (uint)lastDapc, referenceBallastId, 0.0, harvestingId, true));
                }
            }
            else
            {
                // The ballasts choose the level from their stored scene, so the cached level is
                // marked unknown.
                ResetLastDapc();
                actionQueue.Enqueue(DaliGroupBlockActionType.SceneNo, new DaliInstantGroupCommand(
                    groupId, DaliInstantGroupCommand.GroupCommandType.RecallScene, (uint)(byte)scene, referenceBallastId, true));
            }

            // Recorded even if the formula could not be evaluated, so On and Toggle come back to
            // this scene.
            lastSceneNumber = scene;
        }

        /// <summary>
        /// Records an off level of 0 so a later arc value of 0 is treated as unchanged and not sent
        /// again.
        /// </summary>
        private void SwitchOff()
        {
            ClearSceneNumber();
            arcValue = 0.0;
            lastArcValue = arcValue;
            lastDapc = 0;
            actionQueue.Enqueue(DaliGroupBlockActionType.LightLevel, new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.Off, 0u, default(Guid), true));
        }

        /// <summary>
        /// Copies values index by index up to the shorter of the two lists into the existing setup
        /// objects.
        /// </summary>
        private void CopySceneSetups(DaliSceneSetupList source)
        {
            for (var i = 0; i < source.Count && i < sceneSetups.Count; i++)
            {
                var sourceSetup = source[i];
                var targetSetup = sceneSetups[i];

                if (sourceSetup != null && targetSetup != null)
                {
                    targetSetup.Enabled = sourceSetup.Enabled;
                    targetSetup.SceneNo = sourceSetup.SceneNo;
                    targetSetup.DisplayName = sourceSetup.DisplayName;
                    targetSetup.Formula = sourceSetup.Formula;
                    targetSetup.RampGradient = sourceSetup.RampGradient;
                    targetSetup.ValueControlMode = sourceSetup.ValueControlMode;

                    if (sourceSetup.Enabled)
                    {
                        // It can't be assumed that the formula is resolvable with FormuraValidation.ValidateFormula()
                        // because the parameters could not be defined so the formula cannot be calculated. So the FormulaVariables
                        // is copied from the serialized properties to the new properties and FormulaVariables is not generated.
                        TransferFormulaVariables(sourceSetup.FormulaVariables, targetSetup.FormulaVariables);
                        continue;
                    }

                    // Disabled scenes keep no variable bindings, so inputs never trigger their
                    // evaluation in RunInternal.
                    targetSetup.FormulaVariables.Clear();
                }
            }
        }

        /// <summary>
        /// Re-extracts variable names from each enabled scene's formula and binds them to this
        /// block's current ports and properties; disabled scenes lose their bindings.
        /// </summary>
        private void RefreshFormulaVariables()
        {
            var parser = new MathParser();

            for (var i = 0; i < sceneSetups.Count && i < sceneSetups.Count; i++)
            {
                var sceneSetup = sceneSetups[i];

                var extracted = new DaliSceneSetup();

                if (sceneSetup != null)
                {
                    if (sceneSetup.Enabled)
                    {
                        DaliSceneSetup.FormulaErrorType formulaErrorType;
                        // Only the extracted names are used; the reported error type is not stored
                        // here.
                        HashSet<string> variableNames = DaliSceneSetup.ValidateFormulaAndExtractVariables(sceneSetup.Formula, parser, out formulaErrorType, false);
                        extracted.SetFormulaVariables(variableNames);
                        TransferFormulaVariables(extracted.FormulaVariables, sceneSetup.FormulaVariables);
                        continue;
                    }

                    sceneSetup.FormulaVariables.Clear();
                }
            }
        }

        /// <summary>
        /// Transfer formula variables in a dictionary to contain the current state of the block.
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="target">Target</param>
        private void TransferFormulaVariables(Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> source, Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> target)
        {
            // The target is emptied first, so keys present only in the old bindings disappear; the
            // source supplies only keys.
            target.Clear();

            foreach (var variable in source)
            {
                RuntimeDataPort dataPort = GetDataPortByKey(variable.Key);
                RuntimeBlockProperty property = GetPropertyByKey(variable.Key);
                // Either element may be null when no port or property with that key exists;
                // TryEvaluateFormula handles both cases.
                target.Add(variable.Key, new Tuple<RuntimeDataPort, RuntimeBlockProperty>(dataPort, property));
            }
        }

        private RuntimeDataPort GetDataPortByKey(string key)
        {
            // Returns null when the key names no port or a port that is not a data port.
            return GetPort(key) as RuntimeDataPort;
        }

        private RuntimeBlockProperty GetPropertyByKey(string key)
        {
            return GetProperty(key);
        }
    }
}
