/*
 * Defines the astronomic trigger block type. Its ports are Panel2, an outgoing event port and an
 * outgoing active object port that carries the next event's date and time. It uses the same
 * fifteen AstronomicBlock property descriptors as the condition block. The static constructor
 * builds the ports, attaches attributes to the date-time port, and only then creates the BlockType
 * stored in Type.
 */
using Torverex.Contracts.Internal;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Properties;
using SympholightCore.Workflow.Model.Descriptors;

using static SympholightCore.Workflow.Blocks.Misc.Model.AstronomicBlock;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public static class AstronomicTriggerBlock
    {
        public static readonly IBlockType Type;
        public static readonly EventOutPortDescriptor Trigger;
        public static readonly DataPortDescriptor NextEventDateTime;

        static AstronomicTriggerBlock()
        {
            Trigger = new EventOutPortDescriptor(Strings.PortTrigger, Strings.PortTriggerDescription);
            NextEventDateTime = new ObjectPortDescriptor(Strings.PortAstronomicTriggerDateTime, Strings.PortAstronomicTriggerDateTimeDescription, PortDirection.Out, AllowedPortModes.Active);

            var ports = new IPortDescriptor[] { Panel2, Trigger, NextEventDateTime };

            // Three attributes are attached to the date-time port, among them a resume-after-pause
            // behaviour of PushPortValue. They are added before the BlockType is built from the
            // ports array.
            NextEventDateTime.AddAttributes(
                new PortInputValuesUnqueuedAttribute(),
                new FetchAndPropagatePortValuesOnConnectAttribute(),
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

            var properties = new BlockPropertyDescriptor[] { PropertyLocationLongitudeMinutes, PropertyLocationLatitudeMinutes, PropertyLocationLongitudeDegrees, PropertyLocationLatitudeDegrees,
                PropertyAstronomicEvent, PropertyTwilight, PropertyTimeZoneStandardName, PropertyTimeZoneDisplayName, PropertyTimeZoneDaylightName, PropertyLocationName, PropertyLocationCountry,
                PropertyLocationLatitudeSign, PropertyLocationLongitudeSign, PropertyTimeOffset, PropertyLatestStartOffset };

            Type = new BlockType(Strings.AstronomicTriggerDisplayName, Strings.AstronomicTriggerDescription, false, ports, properties);
        }
    }
}
