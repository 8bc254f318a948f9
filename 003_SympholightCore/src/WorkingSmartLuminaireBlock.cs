using System;
using System.Collections.Generic;
using Torverex.Dali;
using Torverex.Dali.Model;
using Torverex.Dali.Engine;
using Torverex.Dali.Foundation;
using SympholightCore.ServerC2.Util.Datatype;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;


/// <summary>
/// Smart Luminaire Runtime Block...
/// </summary>
internal class WorkingSmartLuminaireBlock : RuntimeBlock
{
    /// <summary>
    /// The block type's factory class.
    /// </summary>
    internal class Factory : RuntimeBlockFactory
    {
        /// <summary>
        /// The workflow model that contains this block's definition.
        /// </summary>
        private readonly IDesignTimeWorkflowModel workflowModel;

        /// <summary>
        /// The external DALI manager for sending commands to configured lines.
        /// </summary>
        private readonly ExternalDaliManager manager;

        /// <summary>
        /// Initializes a new instance of the <see cref="Factory"/> class.
        /// </summary>
        /// <param name="workflowModel">The design-time workflow model for the lookup of design-time blocks.</param>
        /// <param name="manager">The external DALI manager instance.</param>
        internal Factory(IDesignTimeWorkflowModel workflowModel, ExternalDaliManager manager)
            : base(DaliBallastBlockType.TypeInstance)
        {
            // The manager is stored without a null check. A null manager only fails later, when
            // the target is resolved in the block constructor.
            this.manager = manager;
            this.workflowModel = workflowModel;
        }

        /// <inheritdoc />
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationNotifier, Guid blockId, object block, WorkflowScheduleModes scheduleMode, Guid targetId)
        {
            WorkingSmartLuminaireBlock ret = null;

            // A runtime block is created only when the design-time block with this id is a DALI
            // ballast block. In every other case this method returns null.
            if (this.workflowModel.FindBlockByBlockId(blockId) is DaliBallastDesignTimeBlock designTimeBlock)
            {
                // Get the target unique Id...
                Guid luminaireId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // An empty or missing target id on the design-time block becomes Guid.Empty. A
                // non-empty id that is not a valid GUID throws in the Guid constructor.
                ret = new WorkingSmartLuminaireBlock(workflowModel, initializationNotifier, blockId, block, scheduleMode, targetId, luminaireId, this.manager);
            }

            // A null result means that no runtime block exists for this id.
            return ret;
        }
    }


    /// <summary>
    /// The external DALI manager for sending commands to configured lines.
    /// </summary>
    private readonly ExternalDaliManager manager;

    /// <summary>
    /// The protocol type used to send commands to the target.
    /// </summary>
    private readonly DaliProtocolType protocolType = DaliProtocolType.Dali20;

    /// <summary>
    /// The address type to use.
    /// </summary>
    private DaliAddressType addressType = DaliAddressType.Broadcast;

    /// <summary>
    /// The address to address.
    /// </summary>
    private long address;

    /// <summary>
    /// The dimming curve type identifying the level functions to use.
    /// </summary>
    private DaliBallastDimmingCurveType curveType = DaliBallastDimmingCurveType.Logarithmic;

    /// <summary>
    /// The DALI line of the target.
    /// </summary>
    private ExternalDaliLine daliLine;

    /// <summary>
    /// The arc percent set by this element of the workflow.
    /// </summary>
    private double arcPercentValue;

    /// <summary>
    /// The hue value for the command (degrees).
    /// </summary>
    private double hueValue;

    /// <summary>
    /// The saturation value for the command (percent).
    /// </summary>
    private double saturationValue;

    /// <summary>
    /// The conversion factor from degrees to DALI Type 8 hue.
    /// </summary>
    private static readonly double hueConversion = 255.0 / 360.0;

    /// <summary>
    /// The color control mode to use.
    /// </summary>
    private DaliBallastColorControlMode colorControlMode = DaliBallastColorControlMode.RGBWAF;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkingSmartLuminaireBlock"/> class.
    /// </summary>
    /// <param name="workflowModel">The workflow model to which this block belongs.</param>
    /// <param name="initializationNotifier">The notifier to be used by this block when blocking its initialization operation.</param>
    /// <param name="blockId">The unique identifier of the block.</param>
    /// <param name="block">The block that has this runtime representation.</param>
    /// <param name="scheduleMode">The call mode for block execution.</param>
    /// <param name="targetId">The target that this runtime block wrote to last.</param>
    /// <param name="luminaireId">The unique identifier of the artificial target.</param>
    /// <param name="manager">The external DALI manager instance.</param>
    public WorkingSmartLuminaireBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationNotifier, Guid blockId, object block, WorkflowScheduleModes scheduleMode, Guid targetId, Guid luminaireId, ExternalDaliManager manager)
        : base(workflowModel, initializationNotifier, DaliBallastBlockType.TypeInstance, blockId, block, scheduleMode, targetId, luminaireId.ToString())
    {
        // The manager has to be assigned before the target is associated, because the association
        // calls the manager to look up the DALI line.
        this.manager = manager;

        // Associate the target...
        this.OnTargetIdChanged(luminaireId.ToString());
    }

    /// <summary>
    /// Gets the command address type that a ballast address type maps to.
    /// </summary>
    /// <param name="addressType">The ballast address type to map.</param>
    /// <returns>The command address type.</returns>
    public static DaliAddressType MapDaliBallastAddressType(DaliBallastAddressType addressType)
    {
        // Any ballast address type that is not listed here falls back to Broadcast, which sends
        // the command to every device on the line.
        switch (addressType)
        {
            case DaliBallastAddressType.Single:
                return DaliAddressType.Single;
            case DaliBallastAddressType.Group:
                return DaliAddressType.Group;
            case DaliBallastAddressType.Broadcast:
                return DaliAddressType.Broadcast;
            default:
                return DaliAddressType.Broadcast;
        }
    }

    /// <inheritdoc/>
    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
        // The result stays true for triggers that do not read a port value. It becomes false only
        // when reading a port value fails.
        bool validConfiguration = true;
        waitingForBlocks = null;
        // Each instant command carries a parameter of 0 because these commands take no value.
        if (initiatorDescriptor == DaliBallastBlockType.OffPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.Off, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.UpPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.Up, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.DownPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.Down, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.StepUpPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.StepUp, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.StepDownPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.StepDown, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.RecallMaxLevelPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.RecallMaxLevel, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.RecallMinLevelPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.RecallMinLevel, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.GoToLastActiveLevelPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.GoToLastActiveLevel, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.OnAndStepUpPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.OnAndStepUp, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.StepDownAndOffPortDescriptor)
        {
            this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.StepDownAndOff, 0);
        }
        else if (initiatorDescriptor == DaliBallastBlockType.ColorControlMode.PortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.ColorControlMode.PortDescriptor);
            long mode;
            validConfiguration = port.GetValue(port, out mode, out waitingForBlocks);
            // A non-null waiting list means the value is not ready yet, so nothing changes. The
            // block is expected to run again.
            if (waitingForBlocks == null)
            {
                // Only mode values 0 and 1 are accepted. Anything else leaves the previous colour
                // control mode unchanged.
                if (validConfiguration && mode >= 0 && mode <= 1)
                {
                    this.colorControlMode = (DaliBallastColorControlMode)mode;
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.ColorControlMode.PropertyDescriptor)
        {
            RuntimeBlockProperty<DaliBallastColorControlMode> property = (RuntimeBlockProperty<DaliBallastColorControlMode>)this.GetProperty(DaliBallastBlockType.ColorControlMode.PropertyDescriptor);
            if (property != null)
            {
                this.colorControlMode = property.Value;
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.AddressType.PortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.AddressType.PortDescriptor);
            long addressTypeValue;
            validConfiguration = port.GetValue(port, out addressTypeValue, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                // The port value is zero-based, the address type starts at Single...
                addressTypeValue++;
                if (validConfiguration && addressTypeValue >= 1 && addressTypeValue <= 3)
                {
                    this.addressType = (DaliAddressType)addressTypeValue;
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.AddressType.PropertyDescriptor)
        {
            RuntimeBlockProperty<DaliBallastAddressType> property = (RuntimeBlockProperty<DaliBallastAddressType>)this.GetProperty(DaliBallastBlockType.AddressType.PropertyDescriptor);
            if (property != null)
            {
                this.addressType = MapDaliBallastAddressType(property.Value);
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.Address.PortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.Address.PortDescriptor);
            long addressValue;
            validConfiguration = port.GetValue(port, out addressValue, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    // The address is not range-checked here. It is validated against the address
                    // type only when a command is sent.
                    this.address = addressValue;
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.Address.PropertyDescriptor)
        {
            RuntimeBlockProperty<long> property = (RuntimeBlockProperty<long>)this.GetProperty(DaliBallastBlockType.Address.PropertyDescriptor);
            if (property != null)
            {
                this.address = property.Value;
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.DimmingCurve.PortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.DimmingCurve.PortDescriptor);
            long curve;
            validConfiguration = port.GetValue(port, out curve, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    // Only the value 1 selects linear. Every other value, including out-of-range
                    // values, selects logarithmic.
                    this.curveType = curve == 1 ? DaliBallastDimmingCurveType.Linear : DaliBallastDimmingCurveType.Logarithmic;
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.DimmingCurve.PropertyDescriptor)
        {
            RuntimeBlockProperty<DaliBallastDimmingCurveType> property = (RuntimeBlockProperty<DaliBallastDimmingCurveType>)this.GetProperty(DaliBallastBlockType.DimmingCurve.PropertyDescriptor);
            if (property != null)
            {
                // The property holds the curve type directly.
                this.curveType = property.Value;
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.ArcLevelPortDescriptor)
        {
            RuntimeDataPort<double> port = this.GetPort<double, double>((DataPortDescriptor<double, double>)DaliBallastBlockType.ArcLevelPortDescriptor);
            double arcPercent;
            validConfiguration = port.GetValue(port, out arcPercent, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    // The percentage is stored before it is converted because the colour command
                    // later reuses it as the level component.
                    this.arcPercentValue = arcPercent;
                    // Map the double value to a DALI value...
                    byte arcValue = DaliGeneric.ConvertArcPercentToByte(this.curveType, this.arcPercentValue, false);
                    // Issue the arc command...
                    this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.Direct, arcValue);
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.HuePortDescriptor)
        {
            RuntimeDataPort<double> port = this.GetPort<double, double>((DataPortDescriptor<double, double>)DaliBallastBlockType.HuePortDescriptor);
            double hue;
            validConfiguration = port.GetValue(port, out hue, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    // Hue and saturation are stored separately, and each change resends the full
                    // colour using the stored values of the other components.
                    this.hueValue = hue;
                    this.ExecuteColorCommand();
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.SaturationPortDescriptor)
        {
            RuntimeDataPort<double> port = this.GetPort<double, double>((DataPortDescriptor<double, double>)DaliBallastBlockType.SaturationPortDescriptor);
            double saturation;
            validConfiguration = port.GetValue(port, out saturation, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    this.saturationValue = saturation;
                    this.ExecuteColorCommand();
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.ColourTemperaturePortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.ColourTemperaturePortDescriptor);
            long bus;
            validConfiguration = port.GetValue(port, out bus, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    // Map the value from the workflow to an actual value..
                    uint mireds = DaliGeneric.KelvinToMirek((uint)(bus < 2000 ? 2000 : bus > 20000 ? 20000 : bus));
                    this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.SetTemporaryColourTemperatureTc, mireds);
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.GoToScenePortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.GoToScenePortDescriptor);
            long scene;
            validConfiguration = port.GetValue(port, out scene, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                // Scene numbers outside 0 to 15 are ignored and no command is sent.
                if (validConfiguration && scene >= 0 && scene < 16)
                {
                    this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.GoToScene, (uint)scene);
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.FadeTimePortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.FadeTimePortDescriptor);
            long fadeTime;
            validConfiguration = port.GetValue(port, out fadeTime, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    // Fade time is clamped to the range 0 to 15, so for example -3 is sent as 0
                    // and 40 is sent as 15.
                    fadeTime = fadeTime < 0 ? 0 : fadeTime > 15 ? 15 : fadeTime;
                    this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.SetFadeTime, (byte)fadeTime);
                }
            }
        }
        else if (initiatorDescriptor == DaliBallastBlockType.FadeRatePortDescriptor)
        {
            RuntimeDataPort<long> port = this.GetPort<long, long>((DataPortDescriptor<long, long>)DaliBallastBlockType.FadeRatePortDescriptor);
            long fadeRate;
            validConfiguration = port.GetValue(port, out fadeRate, out waitingForBlocks);
            if (waitingForBlocks == null)
            {
                if (validConfiguration)
                {
                    // Fade rate is clamped to the range 1 to 15. Zero and negative values are sent
                    // as 1.
                    fadeRate = fadeRate < 1 ? 1 : fadeRate > 15 ? 15 : fadeRate;
                    this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.SetFadeRate, (byte)fadeRate);
                }
            }
        }
        // A failed port read is reported to the engine through this return value.
        return validConfiguration;
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
        // The dimming curve is read here as a DimmingCurveType property, as it is in the run path.
        if (property.Descriptor.Identifier == DaliBallastBlockType.AddressType.PropertyDescriptor.Identifier)
        {
            this.addressType = MapDaliBallastAddressType(((RuntimeBlockProperty<DaliBallastAddressType>)property).Value);
        }
        else if (property.Descriptor.Identifier == DaliBallastBlockType.Address.PropertyDescriptor.Identifier)
        {
            this.address = ((RuntimeBlockProperty<long>)property).Value;
        }
        else if (property.Descriptor.Identifier == DaliBallastBlockType.DimmingCurve.PropertyDescriptor.Identifier)
        {
            this.curveType = ((RuntimeBlockProperty<DaliBallastDimmingCurveType>)property).Value;
        }
        else if (property.Descriptor.Identifier == DaliBallastBlockType.ColorControlMode.PropertyDescriptor.Identifier)
        {
            this.colorControlMode = ((RuntimeBlockProperty<DaliBallastColorControlMode>)property).Value;
        }
    }

    /// <inheritdoc/>
    protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
    {
        // The base class updates its own state first. After that, the DALI line is resolved again
        // for the new target.
        base.OnTargetIdChanged(newTargetId, oldTargetId);
        this.OnTargetIdChanged(newTargetId);
    }

    /// <summary>
    /// To execute a color command to the ballast.
    /// </summary>
    private void ExecuteColorCommand()
    {
        // Assemble the temporary color code for one parameter set
        uint temporaryColour = DaliGeneric.AhslToUInt(0, (byte)(hueValue * hueConversion), (byte)(saturationValue * 2.55), (byte)(arcPercentValue * 2.55));
        int target = 0;
        // The level target is 1 only in HSL mode. RGBWAF and every other mode use 0.
        if (this.colorControlMode == DaliBallastColorControlMode.Hsl)
        {
            target = 1;
        }

        this.ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType.SetTemporaryRgbWaf, temporaryColour, target);
    }

    /// <summary>
    /// To execute a command to the ballast.
    /// </summary>
    /// <param name="command">The command to execute.</param>
    /// <param name="commandParameter">The command parameter for commands that require a parameter.</param>
    /// <param name="levelTarget">The level target for commands that require a level target.</param>
    private void ExecuteInstantCommand(DaliInstantDeviceCommand.InstantCommandType command, uint commandParameter, int levelTarget = 0)
    {
        // A command whose address does not suit the current address type is dropped without any
        // error.
        if (this.AddressValid())
        {
            // A null line, for example an unknown target, causes the command to be skipped. The
            // address is cast to a byte after validation.
            this.daliLine?.ExecuteDeviceInstantCommand(new DaliInstantDeviceCommand(this.protocolType, this.addressType, (byte)this.address, command, commandParameter, levelTarget));
        }
    }

    /// <summary>
    /// To associate a new target id.
    /// </summary>
    /// <param name="targetId">The new target id.</param>
    private void OnTargetIdChanged(string targetId)
    {
        // The new target id must be empty or a valid GUID, because otherwise the Guid constructor
        // throws.
        Guid m_TargetID = string.IsNullOrEmpty(targetId) ? Guid.Empty : new Guid(targetId);
        this.daliLine = this.manager.GetDaliLine(m_TargetID);
    }

    /// <summary>
    /// To determine whether the current address is valid.
    /// </summary>
    /// <returns>True when the address is valid.</returns>
    private bool AddressValid()
    {
        bool ret = false;
        switch (this.addressType)
        {
            // None never passes the check, so no command is sent while the address type is None.
            case DaliAddressType.None:
            {
                break;
            }
            case DaliAddressType.Single:
            {
                // A single address must be in the range 0 to 63.
                ret = this.address >= 0 && this.address < 64;
                break;
            }
            case DaliAddressType.Group:
            {
                // A group address must be in the range 0 to 15.
                ret = this.address >= 0 && this.address < 16;
                break;
            }
            case DaliAddressType.Broadcast:
            {
                // Broadcast ignores the stored address value.
                ret = true;
                break;
            }
        }

        return ret;
    }
}
