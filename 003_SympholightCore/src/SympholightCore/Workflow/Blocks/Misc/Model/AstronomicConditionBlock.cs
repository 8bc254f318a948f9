/*
 * Defines the block type for an astronomic condition. The static constructor creates an incoming
 * event port and an outgoing active boolean result port. It adds them to Panel2 and fifteen
 * property descriptors imported from AstronomicBlock, then stores the BlockType in Type. The
 * design-time block and factory use these same descriptor objects as keys.
 */
using Torverex.Contracts.Internal;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Properties;
using SympholightCore.Workflow.Model.Descriptors;

using static SympholightCore.Workflow.Blocks.Misc.Model.AstronomicBlock;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public static class AstronomicConditionBlock
    {
        public static readonly IBlockType Type;
        public static readonly EventInPortDescriptor Trigger;
        public static readonly BoolPortDescriptor Result;

        static AstronomicConditionBlock()
        {
            Trigger = new EventInPortDescriptor(Strings.PortTrigger, Strings.PortTriggerDescription);
            Result = new BoolPortDescriptor(Strings.PortAstronomicConditionResult, Strings.PortAstronomicConditionResultDescription, PortDirection.Out, AllowedPortModes.Active);

            // Panel2 comes first, then the trigger input, then the result output; this array and
            // the property array are all that BlockType receives.
            var ports = new IPortDescriptor[] { Panel2, Trigger, Result };
            var properties = new BlockPropertyDescriptor[] { PropertyLocationLongitudeMinutes, PropertyLocationLatitudeMinutes, PropertyLocationLongitudeDegrees, PropertyLocationLatitudeDegrees,
                PropertyAstronomicEvent, PropertyTwilight, PropertyTimeZoneStandardName, PropertyTimeZoneDisplayName, PropertyTimeZoneDaylightName, PropertyLocationName, PropertyLocationCountry,
                PropertyLocationLatitudeSign, PropertyLocationLongitudeSign, PropertyTimeOffset, PropertyLatestStartOffset };

            Type = new BlockType(Strings.AstronomicConditionDisplayName, Strings.AstronomicConditionDescription, false, ports, properties);
        }
    }
}
