/*
 * Builds the design-time form of an astronomic trigger block. The base constructor registers the
 * block under AstronomicTriggerBlock.Type with its position, ids and schedule modes. The
 * constructor body then fills each astronomic setting from the configuration defaults, so a newly
 * placed trigger starts from the configured event, location, offsets and time zone rather than
 * from the descriptors' own defaults.
 */
using System;
using A;
using Torverex.Contracts.Internal;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal class AstronomicTriggerDesignTimeBlock : DesignTimeBlock
    {
        public AstronomicTriggerDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId, ISympholightConfigurationInternal configuration)
            : base(model, AstronomicTriggerBlock.Type, x, y, blockId, parentId, scheduleModes, ownerId)
        {
            // These writes run after the base constructor has set up the block. Each line copies
            // one configuration default as it stands, and nothing here checks or converts the
            // value.
            SetPropertyValue(AstronomicBlock.PropertyAstronomicEvent, configuration.DefaultAstronomicEvent);
            SetPropertyValue(AstronomicBlock.PropertyTwilight, configuration.DefaultAstronomicTwilight);
            SetPropertyValue(AstronomicBlock.PropertyLocationName, configuration.DefaultAstronomicLocationName);
            SetPropertyValue(AstronomicBlock.PropertyLocationCountry, configuration.DefaultAstronomicLocationCountry);
            // Latitude and longitude are each held as three separate properties (degrees, minutes
            // and sign), so a default position takes all six writes.
            SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeDegrees, configuration.DefaultAstronomicLatitudeDegrees);
            SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeMinutes, configuration.DefaultAstronomicLatitudeMinutes);
            SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeSign, configuration.DefaultAstronomicLatitudeSign);
            SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeDegrees, configuration.DefaultAstronomicLongitudeDegrees);
            SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeMinutes, configuration.DefaultAstronomicLongitudeMinutes);
            SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeSign, configuration.DefaultAstronomicLongitudeSign);
            SetPropertyValue(AstronomicBlock.PropertyTimeOffset, configuration.DefaultAstronomicTimeOffset);
            SetPropertyValue(AstronomicBlock.PropertyLatestStartOffset, configuration.DefaultAstronomicLatestStartOffset);
            SetPropertyValue(AstronomicBlock.PropertyTimeZoneStandardName, configuration.DefaultAstronomicTimeZoneStandardName);
            SetPropertyValue(AstronomicBlock.PropertyTimeZoneDisplayName, configuration.DefaultAstronomicTimeZoneDisplayName);
            SetPropertyValue(AstronomicBlock.PropertyTimeZoneDaylightName, configuration.DefaultAstronomicTimeZoneDayLightName);
        }
    }
}
