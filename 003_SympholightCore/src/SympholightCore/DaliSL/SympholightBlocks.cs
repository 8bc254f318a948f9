/*
 * Supplies workflow blocks that drive DALI lighting: descriptors with a design-time factory and
 * block for a ballast arc-level block, a ballast configuration runtime block with its runtime and
 * design-time factories, and a runtime block that turns DALI push-button input into workflow
 * events. The configuration runtime block keeps its addressing, dimming curve, color mode and last
 * level, hue and saturation in fields. Port and property triggers either update those fields or
 * send an instant command through the DALI line found from the block's target id. Every command is
 * checked against the current address type and address, so address settings have to arrive before
 * the commands meant for that device. The button block does nothing on ordinary runs; it reacts
 * through an override for arriving input signals, setting a boolean port and raising one event
 * port for each push kind.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Blocks.Dali.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Contracts.Internal.Threading;
using Torverex.OldRenderEngine.Dali;
using Torverex.Dali;

namespace SympholightCore.DaliSL
{
    #region DALI Ballast Arc Level
    /// <summary>
    /// Holds the shared port and property descriptors and the block type for the arc-level block.
    /// The static constructor builds the block type from the descriptors declared here, so all of
    /// them exist before any factory or block reads BlockType.
    /// </summary>
    static class DaliBallastArcLevelPredefinedProperties
    {
        /// <summary>
        /// Assigned only in the static constructor. C# runs all static field initializers before
        /// the static constructor body, so the descriptor fields below are already built when
        /// BlockType is created.
        /// </summary>
        public static readonly IBlockType BlockType;

        // Input ports
        public static readonly BoolPortDescriptor BoolInitPortDescriptor = new BoolPortDescriptor(
            "Init", "Init",
            PortDirection.Out,
            AllowedPortModes.Active);

        /// <summary>
        /// Event port descriptor for the hard setup trigger. It is one of the two entries in the
        /// block type's port array.
        /// </summary>
        public static readonly EventOutPortDescriptor EventPortHardSetupDescriptor = new EventOutPortDescriptor(
            "HardSetup", "Hard Setup");

        /// <summary>
        /// Event port descriptor for the soft setup trigger, the second entry in the port array.
        /// </summary>
        public static readonly EventOutPortDescriptor EventPortSoftSetupDescriptor = new EventOutPortDescriptor(
            "SoftSetup", "Soft Setup");

        /// <summary>
        /// Boolean property that defaults to true and can be read at design time and at run time.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor IsStoreOperationValueDescriptor = new BoolBlockPropertyDescriptor(
            "IsStoreOperation", "IsStoreOperation", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable);

        /// <summary>
        /// Fade time property that defaults to 10.0. The static constructor attaches its allowed
        /// range.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor FadeTimeValueDescriptor = new DoubleBlockPropertyDescriptor(
            "FadeTime", "Fade Time", 10.0, WorkflowPropertyAccess.DesignTimeRuntimeReadable);

        /// <summary>
        /// Builds the port array and the property array, attaches the fade time range, and only
        /// then creates the block type, which needs the finished arrays and descriptors.
        /// </summary>
        static DaliBallastArcLevelPredefinedProperties()
        {

            // Exactly two event ports, hard setup then soft setup, form the port list of this
            // block type.
            IPortDescriptor[] inputPortDescriptors = new IPortDescriptor[] { EventPortHardSetupDescriptor, EventPortSoftSetupDescriptor};

            // The lower bound is 0.001 and there is no upper bound, so a fade time of 0 or less is
            // outside the allowed range, while 0.001 and above are inside it.
            FadeTimeValueDescriptor.AddAttributes(
                new BlockPropertyValueRangeAttribute(0.001, double.PositiveInfinity));

            // The two properties are registered in this order: the store-operation flag, then the
            // fade time.
            BlockPropertyDescriptor[] blockPropertyDescriptors = new BlockPropertyDescriptor[]
                {
                    IsStoreOperationValueDescriptor, FadeTimeValueDescriptor
                };

            // The fixed GUID string identifies this block type, so it has to stay unchanged for
            // workflows that refer to it. The false argument and both arrays are passed to the
            // BlockType constructor as given.
            BlockType = new BlockType(
                "f5ab26dc-a754-4500-b396-b73de7b13d80", "Set DALI Ballast - Arc Level",
                false, inputPortDescriptors, blockPropertyDescriptors);
        }
    }

    /// <summary>
    /// Design-time factory for the arc-level block. The shared setup lives in the target-based base
    /// class; this class only supplies the block type and its palette entry, and creates the
    /// concrete block.
    /// </summary>
    internal sealed class DaliBallastArcLevelDesignTimeBlockFactory : DaliTargetDesignTimeBlockFactory
    {
        /// <summary>
        /// Palette entry placed under the "DALI Lighting Control" group. The numeric and boolean
        /// arguments are passed to HierarchyElement as given.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(
           "DALI Lighting Control", "Set DALI Ballast - Arc Level",
           90, 8, string.Empty,
           "Simple implementation of a basic DALI ballast - arc control commands", true, true, false);

        /// <summary>
        /// Passes the shared block type and the static hierarchy element to the base factory,
        /// together with the device services and the synchronization target it receives.
        /// </summary>
        public DaliBallastArcLevelDesignTimeBlockFactory(
            IDevicesManager devicesManager, IExternalDataSource externalDataSource,
            IEnumerable<ISystemDeviceType> systemDeviceTypes, IDesignTimeWorkflowModel designTimeWorkflowModel,
            ISynchronizationTarget synchronizationTarget) :
            base(DaliBallastArcLevelPredefinedProperties.BlockType, devicesManager, externalDataSource, systemDeviceTypes,
                designTimeWorkflowModel, synchronizationTarget, hierarchyElement)
        {
        }

        /// <summary>
        /// Called through the base factory when a block is placed. It resolves the target id from
        /// the block name with GetTargetId and hands it to the new block together with the position
        /// and ids.
        /// </summary>
        protected override IDesignTimeBlock CreateTargetDesignTimeBlock(
            IDesignTimeWorkflowModel designTimeModel, String blockName,
            double left, double top,
            Guid uniqueId, Guid descriptorId, WorkflowScheduleModes scheduleMode, Guid workflowMasterBlockId)
        {
            // Each call returns a new block instance. Nothing is cached between calls.
            return new DaliBallastArcLevelDesignTimeBlock(
                designTimeModel, blockName, this.GetTargetId(blockName), left, top,
                uniqueId, descriptorId, scheduleMode, workflowMasterBlockId);
        }
    }

    /// <summary>
    /// Design-time form of the arc-level block. It only binds the shared block type and the target
    /// id to the target-based base class.
    /// </summary>
    internal sealed class DaliBallastArcLevelDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Forwards every argument to the base class and adds only
        /// DaliBallastArcLevelPredefinedProperties.BlockType.
        /// </summary>
        public DaliBallastArcLevelDesignTimeBlock(
            IDesignTimeWorkflowModel designTime, String blockName, String targetId,
            double left, double top,
            Guid uniqueId, Guid descriptorId, WorkflowScheduleModes scheduleMode, Guid workflowMasterBlockId) :
            base(designTime, DaliBallastArcLevelPredefinedProperties.BlockType, blockName, targetId, left, top, uniqueId, descriptorId, scheduleMode, workflowMasterBlockId)
        {
        }
    }
    #endregion




    /// <summary>
    /// Runtime block behind the DALI ballast configuration block. RunInternal checks which port or
    /// property descriptor started the run and either updates the cached addressing, curve, color
    /// mode or color fields, or builds a DaliInstantDeviceCommand from those fields and sends it on
    /// the resolved DALI line. OnPropertyChanged keeps the cached fields in step with property
    /// edits.
    /// </summary>
    internal class DaliBallastConfigureRuntimeBlock : RuntimeBlock
    {
        // Properties
        private ExternalDaliLine _externalDaliLine = null;
        /// <summary>
        /// Used to look up the DALI line each time the target id is set, in the constructor and on
        /// every target change.
        /// </summary>
        private readonly ExternalDaliManager _externalDaliManager = null;

        /// <summary>
        /// Set to IEC62386 in the constructor and passed with every command this block builds.
        /// </summary>
        private readonly DaliProtocolType _protocolType;
        /// <summary>
        /// Together with _address, decides whether a command is sent at all. IsAddressValid reads
        /// both fields before every send.
        /// </summary>
        private DaliAddressType _deviceAddress = DaliAddressType.Broadcast;
        /// <summary>
        /// A device number (valid 0..63) or a group number (valid 0..15), depending on
        /// _deviceAddress. It is cast to byte when a command is built.
        /// </summary>
        private Int64 _address = 0;
        private DaliBallastDimmingCurveType _dimmingCurve = DaliBallastDimmingCurveType.Linear;
        /// <summary>
        /// Last target level in percent. The arc-level port stores it, and SendAHSLColorCommand
        /// reuses it as the lightness of every later color command.
        /// </summary>
        private double _targetLevel = 0.0; // %
        /// <summary>
        /// Last saturation received. Color commands are built from this value together with _hue
        /// and _targetLevel.
        /// </summary>
        private double _saturation = 0.0;
        /// <summary>
        /// Last hue received. It is combined with the stored saturation and level each time a color
        /// command is sent.
        /// </summary>
        private double _hue = 0.0;

        /// <summary>
        /// Decides the subfunction of color commands: 0 in Rgb mode and 1 in any other mode.
        /// </summary>
        private DaliBallastColorControlMode _ccMode = DaliBallastColorControlMode.Rgb;
        /// <summary>
        /// Used only to scale the hue in SendAHSLColorCommand. Saturation and level are scaled by
        /// 2.55 instead.
        /// </summary>
        private static readonly double SaturationFactor = 0.7083333333333334;
        




        // Methods
        public DaliBallastConfigureRuntimeBlock(
            RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized,
            Guid blockId, object blockDescriptor,
            WorkflowScheduleModes scheduleMode, Guid workflowMasterBlockId, Guid targetId, ExternalDaliManager externalDaliManager) :
            base(workflowModel, notifyInitialized, DaliBallastConfigurePredefinedProperties.BlockType, blockId, blockDescriptor, scheduleMode, workflowMasterBlockId, targetId.ToString())
        {
            // The defaults below match the field initializers, so a new block addresses by
            // broadcast with a linear curve, Rgb color mode and zero level, saturation and hue
            // until ports or properties change them.
            _protocolType = DaliProtocolType.IEC62386;
            _externalDaliManager = externalDaliManager;

            _deviceAddress = DaliAddressType.Broadcast;
            _address = 0;

            _dimmingCurve = DaliBallastDimmingCurveType.Linear;
            _ccMode = DaliBallastColorControlMode.Rgb;

            _targetLevel = 0;
            _saturation = 0;
            _hue = 0;

            // Resolves the DALI line once at construction. OnTargetIdChanged repeats this lookup
            // whenever the target changes.
            this.UpdateDaliLineTarget(targetId.ToString());
        }

        /// <summary>
        /// Turns a target id string into a Guid and stores the line that the manager returns for
        /// it. This replaces any earlier line.
        /// </summary>
        private void UpdateDaliLineTarget(String targetId)
        {
            // An empty or null id becomes Guid.Empty. Any other string has to be a valid GUID,
            // because new Guid throws FormatException on text it cannot parse.
            Guid id = String.IsNullOrEmpty(targetId) ? Guid.Empty : new Guid(targetId);
            // Whatever GetDaliLine returns is stored as is. ExecuteDaliCommand sends nothing while
            // the stored line is null.
            _externalDaliLine = this._externalDaliManager.GetDaliLine(id);
        }

        /// <summary>
        /// Maps the ballast address setting to the engine's address type. Single becomes Device,
        /// while Group and Broadcast keep their names.
        /// </summary>
        public static DaliAddressType GetDaliAddressType(DaliBallastAddressType type)
        {
            switch (type)
            {
                case DaliBallastAddressType.Single:
                    return DaliAddressType.Device;

                case DaliBallastAddressType.Group:
                    return DaliAddressType.Group;

                case DaliBallastAddressType.Broadcast:
                    return DaliAddressType.Broadcast;

                // Any value outside the three named cases falls back to Broadcast, which
                // IsAddressValid accepts whatever _address holds.
                default:
                    return DaliAddressType.Broadcast;
            }
        }

        /// <summary>
        /// Dispatches on the descriptor that started the run. Event ports send a fixed instant
        /// command with value 0, data ports read their value and then either store it or send a
        /// command, and property descriptors copy the current property value into a field. The
        /// return value reflects only whether the port value was valid. Whether the send succeeded
        /// does not affect it.
        /// </summary>
        protected override bool RunInternal(
            object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Stays true for event ports and property triggers, which read no port value. Only the
            // data port branches overwrite it.
            bool valueIsValid = true;
            waitingForBlocks = null;

            // The twelve event-port branches below differ only in the command type they send, and
            // each passes 0 as the value.
            if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortHardSetupDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.HardSetup, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortSoftSetupDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.SoftSetup, 0);
            }

            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortQueryOperatingModeDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.QueryOperatingMode, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortResetFactoryValuesDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.ResetFactoryValues, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortInitialiseDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.Initialise, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortIdentifyStartDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.IdentifyStart, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortIdentifyStopDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.IdentifyStop, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortDtrQuerySearchAddressDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.DtrQuerySearchAddress, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortWithdrawDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.Withdraw, 0);
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.EventPortRandomiseAddressDescriptor)
            {
                this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.RandomiseAddress, 0);
            }



            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.ColorMode.PortDescriptor)
            {
                // A data port read can report that it is waiting on other blocks. In that case
                // waitingForBlocks is set and the field is left untouched, so the engine can run
                // the block again later.
                RuntimeDataPort<long> color = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.ColorMode.PortDescriptor);
                long lamp;
                valueIsValid = color.GetValue(color, out lamp, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // Only 0 and 1 are accepted and cast straight to the color control mode. For
                    // example, 2 or -1 leaves the current mode unchanged.
                    if ((valueIsValid) && (0 <= lamp) && (lamp <= 1))
                    {
                        _ccMode = ((DaliBallastColorControlMode)lamp);  
                    }
                }
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.ColorMode.PropertyDescriptor)
            {
                // The "as" cast gives null when the property has a different generic type. The
                // null check then skips the update instead of throwing.
                RuntimeBlockProperty<DaliBallastColorControlMode> color = this.GetProperty(DaliBallastConfigurePredefinedProperties.ColorMode.PropertyDescriptor) as RuntimeBlockProperty<DaliBallastColorControlMode>;
                if (color != null)
                {
                    _ccMode = color.Value; 
                }
            }

            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.AddressType.PortDescriptor)
            {
                RuntimeDataPort<long> prop = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.AddressType.PortDescriptor);
                long type;
                valueIsValid = prop.GetValue(prop, out type, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // The port value is shifted by one before the cast, so port values 0, 1 and 2
                    // become 1, 2 and 3. Any other value leaves the address type unchanged. For
                    // example, a port value of 3 becomes 4, fails the range check and is ignored.
                    type ++;
                    if ((valueIsValid) && (1 <= type) && (type <= 3))
                    {
                        _deviceAddress = (DaliAddressType)type;
                    }
                }
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.AddressType.PropertyDescriptor)
            {
                RuntimeBlockProperty<DaliBallastAddressType> prop = this.GetProperty(DaliBallastConfigurePredefinedProperties.AddressType.PropertyDescriptor) as RuntimeBlockProperty<DaliBallastAddressType>;
                if (prop != null) _deviceAddress = GetDaliAddressType(prop.Value);
            }

            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.AddressDevice.PortDescriptor)
            {
                RuntimeDataPort<long> address = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.AddressDevice.PortDescriptor);
                long newAddress;
                valueIsValid = address.GetValue(address, out newAddress, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // The address is stored without a range check here. IsAddressValid applies the
                    // range when a command is sent, so an out-of-range value silently blocks later
                    // commands.
                    if (valueIsValid) _address = newAddress;
                }
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.AddressDevice.PropertyDescriptor)
            {
                RuntimeBlockProperty<long> prop = this.GetProperty(DaliBallastConfigurePredefinedProperties.AddressDevice.PropertyDescriptor) as RuntimeBlockProperty<long>;
                if (prop != null)
                {
                    long value = prop.Value;
                    _address = value;
                }
            }


            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DimmerCurve.PortDescriptor)
            {
                RuntimeDataPort<long> prop = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.DimmerCurve.PortDescriptor);
                long mode;
                valueIsValid = prop.GetValue(prop, out mode, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (valueIsValid)
                    {
                        // Only 1 selects the logarithmic curve. Every other value, including 0,
                        // negative numbers and 2, selects linear.
                        if (mode == 1)
                            _dimmingCurve = DaliBallastDimmingCurveType.Logarithmic;
                        else
                            _dimmingCurve = DaliBallastDimmingCurveType.Linear;
                    }

                }
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DimmerCurve.PropertyDescriptor)
            {
                // Read as a long property with the same rule as the port: 1 means logarithmic,
                // anything else means linear.
                RuntimeBlockProperty<long> prop = this.GetProperty(DaliBallastConfigurePredefinedProperties.DimmerCurve.PropertyDescriptor) as RuntimeBlockProperty<long>;
                if (prop != null)
                {
                    long value = prop.Value;
                    if (value == 1)
                        _dimmingCurve = DaliBallastDimmingCurveType.Logarithmic;
                    else
                        _dimmingCurve = DaliBallastDimmingCurveType.Linear;
                }
            }



            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DataPortTargetLevelDescriptor)
            {
                RuntimeDataPort<double> level = this.GetPort<double, double>(DaliBallastConfigurePredefinedProperties.DataPortTargetLevelDescriptor);
                double targetLevel;
                valueIsValid = level.GetValue(level, out targetLevel, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (valueIsValid)
                    {
                        // The level is stored before it is converted, so later hue or saturation
                        // commands use this level even when the send below is blocked by an
                        // invalid address.
                        _targetLevel = targetLevel;
                        // Converts the percentage to the DALI arc byte using the current dimming
                        // curve. Setting the curve before the level therefore changes the byte
                        // that is sent.
                        byte targetArcLev = Torverex.Dali.DaliGeneric.ConvertArcPercentToByte(_dimmingCurve, _targetLevel, false);
                        this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.SetTargetArcLevel, (uint)targetArcLev);
                    }
                }
            }

            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DataPortTargetSaturationDescriptor)
            {
                RuntimeDataPort<double> saturation = this.GetPort<double, double>(DaliBallastConfigurePredefinedProperties.DataPortTargetSaturationDescriptor);
                double saturationValue;
                valueIsValid = saturation.GetValue(saturation, out saturationValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (valueIsValid)
                    {
                        // Storing the value first lets SendAHSLColorCommand build the command from
                        // the new saturation together with the last hue and level.
                        _saturation = saturationValue;
                        this.SendAHSLColorCommand();
                    }
                }
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DataPortTargetHueDescriptor)
            {
                RuntimeDataPort<double> hue = this.GetPort<double, double>(DaliBallastConfigurePredefinedProperties.DataPortTargetHueDescriptor);
                double hueValue;
                valueIsValid = hue.GetValue(hue, out hueValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (valueIsValid)
                    {
                        _hue = hueValue;
                        this.SendAHSLColorCommand();
                    }
                }
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DataPortCctDescriptor)
            {
                RuntimeDataPort<long> level = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.DataPortCctDescriptor);
                long value;
                valueIsValid = level.GetValue(level, out value, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (valueIsValid)
                    {
                        // Clamps to the range 2000..20000 K before the conversion. For example,
                        // 1500 becomes 2000, 25000 becomes 20000 and 4000 is kept as it is.
                        long kelvin = value < 2000 ? 2000 : value > 20000 ? 20000 : value;
                        uint mirek = Torverex.Dali.DaliGeneric.KelvinToMirek((uint) kelvin);
                        this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.SetColorTemperatureTcValue, mirek);
                    }
                }
            }
            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DataPortColorPrimaryDescriptor)
            {
                RuntimeDataPort<long> prop = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.DataPortColorPrimaryDescriptor);
                long primario;
                valueIsValid = prop.GetValue(prop, out primario, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // Values from 0 to 15 are sent as the primary index. Anything outside that
                    // range is dropped rather than clamped, so 16 sends nothing.
                    if ((valueIsValid) && (0 <= primario) && (primario < 16))
                    {
                        this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.StorePrimaryNValue, (uint) primario);
                    }
                }
            }

            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DataPortGroupNumberDescriptor)
            {
                RuntimeDataPort<long> prop = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.DataPortGroupNumberDescriptor);
                long newGroup;
                valueIsValid = prop.GetValue(prop, out newGroup, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (valueIsValid)
                    {
                        // Clamped to 0..15 rather than rejected. For example, -3 becomes 0 and 20
                        // becomes 15, and the result is sent as the value through a byte cast.
                        newGroup = newGroup < 0 ? 0 : newGroup > 15 ? 15 : newGroup;
                        this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.StoreDtrAsGroupMembership, (uint) (byte) newGroup);
                    }
                }
            }

            else if (initiatorDescriptor == DaliBallastConfigurePredefinedProperties.DataPortFadeRateDescriptor)
            {
                RuntimeDataPort<long> prop = this.GetPort<long, long>(DaliBallastConfigurePredefinedProperties.DataPortFadeRateDescriptor);
                long newFadeRate;
                valueIsValid = prop.GetValue(prop, out newFadeRate, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (valueIsValid)
                    {
                        // Clamped to 1..15. For example, 0 becomes 1 and 40 becomes 15, so a valid
                        // port value always produces a fade-rate command when the address is
                        // valid.
                        newFadeRate = newFadeRate < 1 ? 1 : newFadeRate > 15 ? 15 : newFadeRate;
                        this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.SetFadeRate, (uint) (byte) newFadeRate);
                    }
                }
            }

            // Is false only when a data port read reported an invalid value.
            return valueIsValid; // Default: successful run
        }

        /// <summary>
        /// Copies edited property values into the cached fields so that later commands use them
        /// without waiting for a run. Descriptors are compared by Identifier. Each branch casts
        /// directly, so a property whose runtime type does not match throws InvalidCastException
        /// instead of being skipped.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {

            if (property.Descriptor.Identifier == DaliBallastConfigurePredefinedProperties.AddressType.PropertyDescriptor.Identifier)
            {
                // Goes through the same mapping as the property branch in RunInternal, so both
                // paths produce the same address type.
                _deviceAddress = GetDaliAddressType(((RuntimeBlockProperty<DaliBallastAddressType>)property).Value);
            }
            else if (property.Descriptor.Identifier == DaliBallastConfigurePredefinedProperties.AddressDevice.PropertyDescriptor.Identifier)
            {
                _address = ((RuntimeBlockProperty<long>)property).Value;
            }
            else if (property.Descriptor.Identifier == DaliBallastConfigurePredefinedProperties.DimmerCurve.PropertyDescriptor.Identifier)
            {
                // Read here as the dimming curve enum itself, whereas the matching branch in
                // RunInternal reads the same property as a long.
                _dimmingCurve = ((RuntimeBlockProperty<DaliBallastDimmingCurveType>)property).Value;
            }
            else if (property.Descriptor.Identifier == DaliBallastConfigurePredefinedProperties.ColorMode.PropertyDescriptor.Identifier)
            {
                _ccMode = ((RuntimeBlockProperty<DaliBallastColorControlMode>) property).Value;
            }
        }


        /// <summary>
        /// Packs the cached hue, saturation and level into one value with alpha 0 and sends it as a
        /// target color command. Level, saturation and hue updates all feed it, so the most recent
        /// value of each is always combined.
        /// </summary>
        private void SendAHSLColorCommand()
        {
            // Hue is scaled by SaturationFactor, and saturation and level are scaled by 2.55. The
            // casts to byte truncate the result. For example, hue 100 gives 70.83, which is
            // sent as 70, and saturation 100 gives 255.
            uint hslValue = Torverex.Dali.DaliGeneric.AhslToUInt(0, (byte) (_hue * SaturationFactor), (byte) (_saturation * 2.55), (byte) (_targetLevel * 2.55));

            // The subfunction argument is 1 whenever the color control mode is anything other than
            // Rgb, and 0 in Rgb mode.
            bool noColor = false;
            if (_ccMode != DaliBallastColorControlMode.Rgb)
            {
                noColor = true;
            }
            this.ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType.SetTargetColorValue, hslValue, noColor ? 1 : 0);
        }

        /// <summary>
        /// Lets the base class record the new target first, then re-resolves the DALI line so that
        /// later commands go to the new line.
        /// </summary>
        protected override void OnTargetIdChanged(String newTargetId, String oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            this.UpdateDaliLineTarget(newTargetId);
        }

        /// <summary>
        /// Sends a command only when the address check passes and a line is present, and returns
        /// the line's result. Otherwise it returns false without sending. Every command carries the
        /// fixed protocol and the current address type and address, and subfunction defaults to 0.
        /// </summary>
        private bool ExecuteDaliCommand(DaliInstantDeviceCommand.InstantCommandType commandType, uint value, int subfunction = 0)
        {
            if (this.IsAddressValid())
            {
                if (_externalDaliLine != null)
                {
                    // _address is narrowed to a byte here. For Device and Group it is already
                    // within range, while for Broadcast its value is not checked at all.
                    return _externalDaliLine.ExecuteDeviceInstantCommand(
                        new DaliInstantDeviceCommand(_protocolType, _deviceAddress, (byte)_address, commandType, value, subfunction));
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the cached address against the range for its type: Device needs 0..63 and Group
        /// needs 0..15, so for example Device with address 64 returns false. Broadcast always
        /// passes, and Invalid or any unlisted type never does.
        /// </summary>
        private bool IsAddressValid()
        {
            switch (_deviceAddress)
            {
                case DaliAddressType.Invalid: return false;
                case DaliAddressType.Device: return (_address >= 0) && (_address < 64);
                case DaliAddressType.Group: return (_address >= 0) && (_address < 16);
                case DaliAddressType.Broadcast: return true;
                default: return false;
            }
        }
    }




    /// <summary>
    /// Builds runtime configuration blocks by pairing each block id with its design-time block in
    /// the model. The design-time block supplies the target id, and the shared DALI manager is
    /// handed to every block.
    /// </summary>
    class DaliBallastConfigureRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly ExternalDaliManager _externalDaliManager;

        /// <summary>
        /// The manager passed in here is stored and handed unchanged to every runtime block this
        /// factory creates.
        /// </summary>
        internal DaliBallastConfigureRuntimeBlockFactory(IDesignTimeWorkflowModel designTimeWorkflowModel, ExternalDaliManager dmxManager) :
            base(DaliBallastConfigurePredefinedProperties.BlockType)
        {
            this._externalDaliManager = dmxManager;
            _designTimeWorkflowModel = designTimeWorkflowModel;
        }

        /// <summary>
        /// Returns null when the model has no block with this id or when the block found is not a
        /// DaliBallastConfigureTargetDesignTimeBlock. Callers have to handle that null.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid blockId, object blockDescriptor, WorkflowScheduleModes scheduleMode, Guid workflowMasterBlockId)
        {
            DaliBallastConfigureRuntimeBlock newBlock = null;

            DaliBallastConfigureTargetDesignTimeBlock designTimeBlock = this._designTimeWorkflowModel.FindBlockByBlockId(blockId) as DaliBallastConfigureTargetDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // An empty target id becomes Guid.Empty. A non-empty id that is not valid GUID
                // text makes new Guid throw.
                Guid targetId = String.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                newBlock = new DaliBallastConfigureRuntimeBlock(workflowModel, notifyInitialized, blockId, blockDescriptor, scheduleMode, workflowMasterBlockId, targetId, this._externalDaliManager);
            }

            return newBlock;
        }
    }

    /// <summary>
    /// Design-time factory for the ballast configuration block. It checks its required services and
    /// passes the layout model, the DALI manager and the data source to every block it creates.
    /// </summary>
    internal sealed class DaliBallastConfigureDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Palette entry placed under the "DALI Lighting Control" group. The numeric and boolean
        /// arguments are passed to HierarchyElement as given.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(
           "DALI Lighting Control", "DALI Ballast",
           90, 12, string.Empty,
           "Simple implementation of a basic DALI ballast control commands", true, true, false);

        private readonly LayoutModel _layoutModel;
        private readonly ExternalDaliManager _externalDaliManager;
        private readonly IExternalDataSource _externalDataSource;

        public DaliBallastConfigureDesignTimeBlockFactory(LayoutModel layoutModel, ExternalDaliManager externalDaliManager, IExternalDataSource externalDataSource) :
            base(DaliBallastPredefinedProperties.BlockType, hierarchyElement)
        {
            // The layout model and the DALI manager are required and rejected when null. The
            // external data source is not checked and may be stored as null.
            if (layoutModel == null)
                throw new ArgumentNullException("layoutModel");
            
            if (externalDaliManager == null)
                throw new ArgumentNullException("externalDaliManager");

            this._layoutModel = layoutModel;
            this._externalDaliManager = externalDaliManager;
            this._externalDataSource = externalDataSource;

        }

        /// <summary>
        /// Always returns false for this factory.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a new design-time block on each call. The block name argument is not passed on,
        /// unlike the arc-level factory, which derives a target id from it.
        /// </summary>
        internal override IDesignTimeBlock CreateDesignTimeBlock(
            IDesignTimeWorkflowModel designTimeModel, String blockName,
            double left, double top,
            Guid uniqueId, Guid descriptorId, WorkflowScheduleModes scheduleMode, Guid workflowMasterBlockId)
        {
            return new DaliBallastConfigureDesignTimeBlock(
                designTimeModel, left, top,
                uniqueId, descriptorId, scheduleMode, workflowMasterBlockId, this._layoutModel, this._externalDaliManager,
                this._externalDataSource);
        }
    }


    /// <summary>
    /// Runtime block for a DALI push button. Workflow runs do nothing; button signals arrive
    /// through TrigerArrivedAtSystemInput, which maps each push kind to its own event port and
    /// drives a shared boolean output port around the raise.
    /// </summary>
    internal sealed class DaliButtonRuntimeBlock : DaliInputBlockBase
    {
        /// <summary>
        /// Reports the DALI button device type for this block.
        /// </summary>
        public override ISystemDeviceType SystemDeviceType
        {
            get
            {
                return DaliInputTypes.DaliButton;
            }
        }

        public DaliButtonRuntimeBlock(
            SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized,
            IDevicesManager devicesManager, ExternalDaliManager externalDaliManager,
            Guid blockId, object blockDescriptor, WorkflowScheduleModes scheduleMode, Guid workflowMasterBlockId, Guid targetId)
            : base(workflowModel, notifyInitialized, DaliButtonPredefinedProperties.BlockType, devicesManager, externalDaliManager,
                blockId, blockDescriptor, scheduleMode, workflowMasterBlockId, targetId)
        {

        }

        /// <summary>
        /// Always succeeds without reading ports or waiting, because all output comes from input
        /// signals rather than from port triggers.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            return true;
        }

        /// <summary>
        /// Looks up the boolean port and the event port for the push kind on every signal and skips
        /// either one when it is missing. Single and Hold_Repeat set the boolean true, raise the
        /// event, then set it false, so connected blocks read true only while the event is being
        /// handled. Double and Pressed set it true and leave it true, and Hold and Release set it
        /// false before raising.
        /// </summary>
        protected override void TrigerArrivedAtSystemInput(DaliInputSignalEventArgs e)
        {
            DaliInputSignalEventArgs.PushValueType val = e.PushValue;

            switch (val)
            {
                case DaliInputSignalEventArgs.PushValueType.Single:
                    RuntimeDataPort<bool> presetWr = this.GetPort<bool, bool>(DaliButtonPredefinedProperties.DataPortModePushValuePresetWrDescriptor);
                    if (presetWr != null)
                    {
                        // Set before the event is raised, so handlers triggered by the event read
                        // true.
                        presetWr.SetValueFromOwner(this, true);
                    }

                    SympholightCore.Workflow.Engine.RuntimeEventPort evtPort = this.GetPort(DaliButtonPredefinedProperties.EventPortPushValueModeRaiseSingleDescriptor) as SympholightCore.Workflow.Engine.RuntimeEventPort;
                    // The null-conditional call skips the raise when the port is missing or is not
                    // a RuntimeEventPort.
                    evtPort?.RaiseEvent();

                    if (presetWr != null)
                    {
                        // Reset after the raise, so the next signal starts from false.
                        presetWr.SetValueFromOwner(this, false);
                    }
                    break;

                case DaliInputSignalEventArgs.PushValueType.Double:

                    RuntimeDataPort<bool> presetWr1 = this.GetPort<bool, bool>(DaliButtonPredefinedProperties.DataPortModePushValuePresetWrDescriptor);
                    if (presetWr1 != null)
                    {
                        presetWr1.SetValueFromOwner(this, true);
                    }

                    SympholightCore.Workflow.Engine.RuntimeEventPort evtPort1 = this.GetPort(DaliButtonPredefinedProperties.EventPortPushValueModeRaiseDoubleDescriptor) as SympholightCore.Workflow.Engine.RuntimeEventPort;
                    if (evtPort1 != null)
                    {
                        evtPort1.RaiseEvent();
                    }
                    break;

                case DaliInputSignalEventArgs.PushValueType.Hold:

                    RuntimeDataPort<bool> presetWr2 = this.GetPort<bool, bool>(DaliButtonPredefinedProperties.DataPortModePushValuePresetWrDescriptor);
                    if (presetWr2 != null)
                    {
                        // Hold clears the boolean before raising the hold-started event, so
                        // handlers read false.
                        presetWr2.SetValueFromOwner(this, false);
                    }

                    SympholightCore.Workflow.Engine.RuntimeEventPort evtPort2 = this.GetPort(DaliButtonPredefinedProperties.EventPortPushValueModeRaiseHoldStartedDescriptor) as SympholightCore.Workflow.Engine.RuntimeEventPort;
                    if (evtPort2 != null)
                    {
                        evtPort2.RaiseEvent();
                    }
                    break;

                case DaliInputSignalEventArgs.PushValueType.Hold_Repeat:

                    RuntimeDataPort<bool> presetWr3 = this.GetPort<bool, bool>(DaliButtonPredefinedProperties.DataPortModePushValuePresetWrDescriptor);
                    if (presetWr3 != null)
                    {
                        // Same order as Single: true while the repeat event is raised, then false
                        // again.
                        presetWr3.SetValueFromOwner(this, true);
                    }

                    SympholightCore.Workflow.Engine.RuntimeEventPort evtPort3 = this.GetPort(DaliButtonPredefinedProperties.EventPortPushValueModeRaiseHoldRepeatDescriptor) as SympholightCore.Workflow.Engine.RuntimeEventPort;
                    if (evtPort3 != null)
                    {
                        evtPort3.RaiseEvent();
                    }

                    if (presetWr3 != null)
                    {
                        presetWr3.SetValueFromOwner(this, false);
                    }
                    break;

                case DaliInputSignalEventArgs.PushValueType.Release:

                    {
                        RuntimeDataPort<bool> presetWr4 = this.GetPort<bool, bool>(DaliButtonPredefinedProperties.DataPortModePushValuePresetWrDescriptor);
                        if (presetWr4 != null)
                        {
                            // Release clears the boolean before raising its event.
                            presetWr4.SetValueFromOwner(this, false);
                        }

                        SympholightCore.Workflow.Engine.RuntimeEventPort evtPort4 = this.GetPort(DaliButtonPredefinedProperties.EventPortPushValueModeRaiseReleaseDescriptor) as SympholightCore.Workflow.Engine.RuntimeEventPort;
                        if (evtPort4 != null)
                        {
                            evtPort4.RaiseEvent();
                        }
                    }

                    break;

                case DaliInputSignalEventArgs.PushValueType.Pressed:

                    RuntimeDataPort<bool> presetWr5 = this.GetPort<bool, bool>(DaliButtonPredefinedProperties.DataPortModePushValuePresetWrDescriptor);
                    if (presetWr5 != null)
                    {
                        // Pressed sets the boolean true before its event, and this branch does not
                        // clear it afterwards.
                        presetWr5.SetValueFromOwner(this, true);
                    }

                    SympholightCore.Workflow.Engine.RuntimeEventPort evtPort5 = this.GetPort(DaliButtonPredefinedProperties.EventPortPushValueModeRaisePressedDescriptor) as SympholightCore.Workflow.Engine.RuntimeEventPort;
                    evtPort5?.RaiseEvent();
                    break;
            }
        }
    }

}
