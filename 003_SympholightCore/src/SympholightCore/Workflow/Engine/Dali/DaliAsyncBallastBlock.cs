/*
 * Runs one workflow block that turns incoming port values and property changes into instant
 * commands for a DALI line. RunInternal checks which descriptor triggered the run. Command ports
 * send a command straight away. Configuration ports and properties only update the address type,
 * address value, dimming curve and color control mode fields. Value ports convert their input and
 * send a command. Every command goes through Preform, which checks the stored address against its
 * range and sends on the line resolved from the target id, so the addressing fields must be set
 * before commands will reach the intended devices. A change of target id resolves the line again.
 */
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Engine.Dali
{
    using Torverex.Devices.Contracts.Internal.Dali.Engine;
    using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
    using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
    using Torverex.Dali;

    /// <summary>
    /// Holds per-instance addressing and color state that persists between runs, so a value
    /// arriving on one port is combined with values set earlier on other ports.
    /// </summary>
    internal class DaliAsyncBallastBlock : RuntimeBlock
    {
        //----------------------------------------------------------------------------------------

        const long DaliSingleAddressCount = 64;
        const long DaliGroupAddressCount = 16;

        /// <summary>
        /// Maps hue degrees 0..360 onto 0..255; for example 180 * 255 / 360 = 127.5, which the byte
        /// cast in PerformAHSLSignal truncates to 127.
        /// </summary>
        static readonly double HueToByteFactor = 255.0 / 360.0;

        readonly ExternalDaliManager m_externalDaliManager;
        /// <summary>
        /// Every command built by Preform uses this fixed protocol type.
        /// </summary>
        readonly DaliProtocolType m_daliProtocolType = DaliProtocolType.DaliA;

        /// <summary>
        /// Resolved by SetDaliLine; Preform calls through it with a null-conditional, so while it
        /// is null, commands are skipped without error.
        /// </summary>
        ExternalDaliLine m_daliLine;
        /// <summary>
        /// Broadcast by default, so commands sent before any address is configured pass
        /// InternalVerifyData and reach every device on the line.
        /// </summary>
        DaliAddressType m_addressType = DaliAddressType.Broadcast;
        /// <summary>
        /// Interpreted according to m_addressType and cast to byte when a command is built.
        /// </summary>
        long m_addressValue = 0;

        /// <summary>
        /// Used only when converting the light percentage to an arc power byte, so it must be set
        /// before the light value arrives to take effect.
        /// </summary>
        DaliBallastDimmingCurveType m_dimmingCurveType = DaliBallastDimmingCurveType.Logarithmic;
        /// <summary>
        /// Stored both for the arc power command and as the intensity component of later AHSL
        /// signals.
        /// </summary>
        double m_valueLight = 0;

        /// <summary>
        /// Hue and saturation are kept so that an update on either port resends a full AHSL signal
        /// with the latest value of the other.
        /// </summary>
        double m_valueHue = 0;
        double m_valueSaturation = 0;
        /// <summary>
        /// Graphic by default; Direct makes PerformAHSLSignal pass a switch flag of 1.
        /// </summary>
        DaliBallastColorControlMode m_colorControlMode = DaliBallastColorControlMode.Graphic;

        //----------------------------------------------------------------------------------------

        public DaliAsyncBallastBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized contextObserver, Guid runtimeBlockId, object runtimeBlockContext, WorkflowScheduleModes runtimeBlockScheduleMode, Guid runtimeBlockScheduleKey, Guid targetId, ExternalDaliManager externalDaliManager)
            : base(workflowModel, contextObserver, DaliAsyncBallastBlockModel.BlockId, runtimeBlockId, runtimeBlockContext, runtimeBlockScheduleMode, runtimeBlockScheduleKey, targetId.ToString())
        {
            // Assigned before SetDaliLine, which reads this field to resolve the line.
            m_externalDaliManager = externalDaliManager;

            // Resolves the line immediately so commands can be sent on the first run; the Guid is
            // turned back into a string because SetDaliLine also serves OnTargetIdChanged.
            SetDaliLine(targetId.ToString());
        }

        //----------------------------------------------------------------------------------------

        public static DaliAddressType GetDaliAddressType(Blocks.Dali.Model.DaliBallastAddressType addressType)
        {
            // Translates the block model's address enum into the engine's enum.
            switch (addressType)
            {
                case Blocks.Dali.Model.DaliBallastAddressType.Single: { return DaliAddressType.Single; }
                case Blocks.Dali.Model.DaliBallastAddressType.Group: { return DaliAddressType.Group; }
                case Blocks.Dali.Model.DaliBallastAddressType.Broadcast: { return DaliAddressType.Broadcast; }
            }

            // Any value not listed above falls back to Broadcast rather than Invalid.
            return DaliAddressType.Broadcast;
        }

        //----------------------------------------------------------------------------------------

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Stays true in the command and property branches; only a port read can set it to
            // false.
            var result = true;

            // Null means the block is not waiting; a port read below can replace it with the
            // blocks it has to wait for.
            waitingForBlocks = null;

            //------------------------------------------------------------------------------------

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandTurnOffPort)
            {
                // Command ports carry no value, so Preform sends its default value 0 and switch
                // flag 0.
                Preform(DaliInstantDeviceCommand.InstantCommandType.TurnOff);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandTurnOnPort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.TurnOn);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandHigherPort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.StepUp);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandLowerPort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.StepDown);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandHighestPort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.RecallMax);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandLowestPort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.RecallMin);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandStepValuePort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.Step);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandStepNoActionValuePort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.StepNoAction);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandLightSceneValuePort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.RecallScene);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.CommandOnAndStepUpPort)
            {
                Preform(DaliInstantDeviceCommand.InstantCommandType.OnAndStepUp);
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortColorControlMode.PortDescriptor)
            {
                var colorControlModePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortColorControlMode.PortDescriptor);

                // When the read reports blocks to wait for, the stored mode is left unchanged and
                // the result is returned as is.
                result = colorControlModePort.GetValue(colorControlModePort, out long modelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // Only 0 and 1 are accepted: 1 selects Direct and 0 selects Graphic. Other
                    // values leave the mode unchanged.
                    if (result && modelValue >= 0 && modelValue <= 1)
                    {
                        m_colorControlMode = modelValue == 1 ? DaliBallastColorControlMode.Direct : DaliBallastColorControlMode.Graphic;
                    }
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortColorControlMode.PropertyDescriptor)
            {
                // The type pattern means a property whose value type differs changes nothing, and
                // the branch still returns true.
                if (GetProperty(DaliAsyncBallastBlockModel.PortColorControlMode.PropertyDescriptor) is RuntimeBlockProperty<DaliBallastColorControlMode> colorControlModeProperty)
                {
                    m_colorControlMode = colorControlModeProperty.Value;
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortAddressType.PortDescriptor)
            {
                var daliBallastAddressTypePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortAddressType.PortDescriptor);

                result = daliBallastAddressTypePort.GetValue(daliBallastAddressTypePort, out long modelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // The port value is zero-based, while the checks below are one-based. For
                    // example, a port value of 1 becomes 2 and selects Group. Values outside 0..2
                    // leave the address type unchanged.
                    modelValue++;
                    if (result && modelValue == 1) m_addressType = DaliAddressType.Single;
                    else if (result && modelValue == 2) m_addressType = DaliAddressType.Group;
                    else if (result && modelValue == 3) m_addressType = DaliAddressType.Broadcast;
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortAddressType.PropertyDescriptor)
            {
                if (GetProperty(DaliAsyncBallastBlockModel.PortAddressType.PropertyDescriptor) is RuntimeBlockProperty<Blocks.Dali.Model.DaliBallastAddressType> daliBallastAddressTypeProperty)
                {
                    m_addressType = GetDaliAddressType(daliBallastAddressTypeProperty.Value);
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortAddressValue.PortDescriptor)
            {
                var addressValuePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortAddressValue.PortDescriptor);

                result = addressValuePort.GetValue(addressValuePort, out long modelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (result)
                    {
                        // No range check is done here; InternalVerifyData checks the value at send
                        // time, so an out-of-range address blocks later commands instead of being
                        // rejected now.
                        m_addressValue = modelValue;
                    }
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortAddressValue.PropertyDescriptor)
            {
                if (GetProperty(DaliAsyncBallastBlockModel.PortAddressValue.PropertyDescriptor) is RuntimeBlockProperty<long> addressValueProperty)
                {
                    long value = (long)addressValueProperty.Value;
                    m_addressValue = value;
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortDimmingCurveType.PortDescriptor)
            {
                var dimmingCurveTypePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortDimmingCurveType.PortDescriptor);

                result = dimmingCurveTypePort.GetValue(dimmingCurveTypePort, out long modelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // A value of 1 selects Linear; any other value, including negative ones,
                    // selects Logarithmic.
                    if (result) m_dimmingCurveType = modelValue == 1 ? DaliBallastDimmingCurveType.Linear : DaliBallastDimmingCurveType.Logarithmic;
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortDimmingCurveType.PropertyDescriptor)
            {
                if (GetProperty(DaliAsyncBallastBlockModel.PortDimmingCurveType.PropertyDescriptor) is RuntimeBlockProperty<long> dimmingCurveTypeProperty)
                {
                    long value = (long)dimmingCurveTypeProperty.Value;
                    // This uses the same rule as the port: only 1 means Linear.
                    m_dimmingCurveType = value == 1 ? DaliBallastDimmingCurveType.Linear : DaliBallastDimmingCurveType.Logarithmic;
                }
                return result;
            }

            //------------------------------------------------------------------------------------

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortValueLight)
            {
                var valuePort = GetPort<double, double>((DataPortDescriptor<double, double>)DaliAsyncBallastBlockModel.PortValueLight);

                result = valuePort.GetValue(valuePort, out double todelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (result)
                    {
                        // Stored before conversion so that later AHSL signals use the new
                        // intensity as well.
                        m_valueLight = todelValue;

                        // The conversion uses whatever curve type is current, so a curve change
                        // applies only to light values that arrive after it.
                        var byteValue = DaliGeneric.ConvertArcPercentToByte(m_dimmingCurveType, m_valueLight, false);
                        Preform(DaliInstantDeviceCommand.InstantCommandType.ArcPower, byteValue);
                    }
                }
                return result;
            }

            //------------------------------------------------------------------------------------

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortSaturation)
            {
                var saturationPort = GetPort<double, double>((DataPortDescriptor<double, double>)DaliAsyncBallastBlockModel.PortSaturation);

                result = saturationPort.GetValue(saturationPort, out double modelSaturation, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (result)
                    {
                        m_valueSaturation = modelSaturation;

                        // Each hue or saturation update sends one AHSL command built from all
                        // three stored components.
                        PerformAHSLSignal();
                    }
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortHue)
            {
                var huePort = GetPort<double, double>((DataPortDescriptor<double, double>)DaliAsyncBallastBlockModel.PortHue);

                result = huePort.GetValue(huePort, out double modelHue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (result)
                    {
                        m_valueHue = modelHue;

                        // Hue is stored in degrees and scaled to a byte only when the signal is
                        // built.
                        PerformAHSLSignal();
                    }
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortColorTemperature)
            {
                var colorTemperaturePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortColorTemperature);

                result = colorTemperaturePort.GetValue(colorTemperaturePort, out long modelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (result)
                    {
                        var kelvinValue = modelValue;
                        // Clamped to the range 2000..20000 K. For example, 1500 becomes 2000 and
                        // 25000 becomes 20000. After clamping, the uint cast below cannot see a
                        // negative value.
                        kelvinValue = kelvinValue < 2000 ? 2000 : kelvinValue > 20_000 ? 20_000 : kelvinValue;

                        // Mirek is one million divided by kelvin, so 5000 K corresponds to 200
                        // mirek.
                        var mirekValue = DaliGeneric.KelvinToMirek((uint)kelvinValue);
                        Preform(DaliInstantDeviceCommand.InstantCommandType.FloatingCode, mirekValue);
                    }
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortPrimaryColorNumber)
            {
                var primaryColorNumberPort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortPrimaryColorNumber);

                result = primaryColorNumberPort.GetValue(primaryColorNumberPort, out long todelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    // Only primary colors 0..15 are sent; out-of-range numbers are dropped
                    // silently rather than clamped.
                    if (result && todelValue >= 0 && todelValue < 16)
                    {
                        Preform(DaliInstantDeviceCommand.InstantCommandType.SwitchPrimaryColor, (uint)todelValue);
                    }
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortWhiteLevel)
            {
                var valuePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortWhiteLevel);

                result = valuePort.GetValue(valuePort, out long todelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (result)
                    {
                        var value = todelValue;
                        // Clamped to 0..15, for example 20 becomes 15 and -3 becomes 0, so the
                        // byte cast that follows cannot truncate.
                        value = value < 0 ? 0 : value > 15 ? 15 : value;

                        Preform(DaliInstantDeviceCommand.InstantCommandType.SetRGBWAFLevelWhite, (uint)((byte)value));
                    }
                }
                return result;
            }

            if (initiatorDescriptor == DaliAsyncBallastBlockModel.PortAutoCalibrationLevel)
            {
                var valuePort = GetPort<long, long>((DataPortDescriptor<long, long>)DaliAsyncBallastBlockModel.PortAutoCalibrationLevel);

                result = valuePort.GetValue(valuePort, out long todelValue, out waitingForBlocks);
                if (waitingForBlocks == null)
                {
                    if (result)
                    {
                        var value = todelValue;
                        // Clamped to 1..15, so 0 or negative input sends level 1.
                        value = value < 1 ? 1 : value > 15 ? 15 : value;

                        Preform(DaliInstantDeviceCommand.InstantCommandType.SetRGBWAFFactoryLevel, (uint)((byte)value));
                    }
                }
                return result;
            }

            // A descriptor that matches no branch does nothing and reports success.
            return result;
        }

        //----------------------------------------------------------------------------------------

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // Branches match on the descriptor Identifier and cast the property directly, so the
            // cast assumes the value type; a mismatch throws InvalidCastException.
            if (property.Descriptor.Identifier == DaliAsyncBallastBlockModel.PortAddressType.PropertyDescriptor.Identifier)
            {
                m_addressType = GetDaliAddressType(((RuntimeBlockProperty<Blocks.Dali.Model.DaliBallastAddressType>)property).Value);
                return;
            }
            if (property.Descriptor.Identifier == DaliAsyncBallastBlockModel.PortAddressValue.PropertyDescriptor.Identifier)
            {
                m_addressValue = ((RuntimeBlockProperty<long>)property).Value;
                return;
            }
            if (property.Descriptor.Identifier == DaliAsyncBallastBlockModel.PortDimmingCurveType.PropertyDescriptor.Identifier)
            {
                m_dimmingCurveType = ((RuntimeBlockProperty<DaliBallastDimmingCurveType>)property).Value;
                return;
            }
            if (property.Descriptor.Identifier == DaliAsyncBallastBlockModel.PortColorControlMode.PropertyDescriptor.Identifier)
            {
                m_colorControlMode = ((RuntimeBlockProperty<Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliBallastColorControlMode>)property).Value;
                return;
            }
        }

        //----------------------------------------------------------------------------------------

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // The base handler runs first, then the line is resolved again so that following
            // commands go to the new target.
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            SetDaliLine(newTargetId);
        }

        //----------------------------------------------------------------------------------------

        private void PerformAHSLSignal()
        {
            // Hue 0-360, saturation and light 0-100 to byte range
            byte M_INS_0003_FB_H = (byte)(m_valueHue * HueToByteFactor);
            // Saturation and light are 0..100 percentages scaled by 2.55. For example, 50 * 2.55 =
            // 127.5, which truncates to 127, and 100 gives 255.
            byte M_INS_0003_FB_S = (byte)(m_valueSaturation * 2.55);
            byte M_INS_0003_FB_AHSL_I = (byte)(m_valueLight * 2.55);

            var mINS_0003_FB_AHSL = DaliGeneric.AhslToUInt(0, M_INS_0003_FB_H, M_INS_0003_FB_S, M_INS_0003_FB_AHSL_I);

            int switchOff = 0;
            // The switch flag passed to the command is 1 only in Direct mode and 0 in Graphic
            // mode.
            if (m_colorControlMode == DaliBallastColorControlMode.Direct) switchOff = 1;

            Preform(DaliInstantDeviceCommand.InstantCommandType.SetAHSLSignal, mINS_0003_FB_AHSL, switchOff);
        }

        //----------------------------------------------------------------------------------------

        private void Preform(DaliInstantDeviceCommand.InstantCommandType instantCommand, uint value = 0, int isSwitch = 0)
        {
            // Commands for an invalid address are dropped without any error or result change
            // reported to RunInternal.
            if (!InternalVerifyData()) return;

            // The address fields are read at send time, so the command uses whatever address was
            // configured most recently.
            m_daliLine?.ExecuteDeviceInstantCommand(new DaliInstantDeviceCommand(m_daliProtocolType, m_addressType, (byte)m_addressValue, instantCommand, value, isSwitch));
        }

        //----------------------------------------------------------------------------------------

        private void SetDaliLine(string workspaceID)
        {
            // A null or empty id maps to Guid.Empty; any other string must parse as a Guid, or new
            // Guid throws FormatException.
            var externalDaliWorkspaceID = string.IsNullOrEmpty(workspaceID) ? Guid.Empty : new Guid(workspaceID);

            m_daliLine = m_externalDaliManager.GetDaliLine(externalDaliWorkspaceID);
        }

        //----------------------------------------------------------------------------------------

        private bool InternalVerifyData()
        {
            switch (m_addressType)
            {
                // Invalid never sends, whatever the address value.
                case DaliAddressType.Invalid: { return false; }

                // A single address must lie in 0..63; for example, 64 fails and the command is
                // skipped.
                case DaliAddressType.Single: { return m_addressValue >= 0 && m_addressValue < DaliSingleAddressCount; }
                case DaliAddressType.Group: { return m_addressValue >= 0 && m_addressValue < DaliGroupAddressCount; }
                // Broadcast accepts any address value, because the value is not range-checked in
                // this case.
                case DaliAddressType.Broadcast: { return true; }
            }

            // Reached only for enum values not handled above, which are treated as not sendable.
            return false;
        }
    }
}
