/*
 * Design-time block of the AstronomicConditionBlock type whose constructor seeds its astronomic
 * settings from configuration defaults. CNE creates it and passes in the configuration it holds.
 * The base constructor runs first. Then fifteen SetPropertyValue calls copy the event, twilight,
 * location, coordinates, offsets and time-zone names into the block's properties.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;
using System;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Contracts.Internal;

namespace A
{
    internal class BNE : DesignTimeBlock
    {
        public BNE(IDesignTimeWorkflowModel
            V,
            double Left,
            double Top,
            Guid TypeMajorVersion,
            Guid TypeId,
            WorkflowScheduleModes ScheduleMode,
            Guid BlockId,
            ISympholightConfigurationInternal Configuration)
            : base(V, AstronomicConditionBlock.Type, Left, Top, TypeMajorVersion, TypeId, ScheduleMode, BlockId)
        {
            // Defaults are read from Configuration once, here, when the block is built. A null
            // Configuration throws NullReferenceException on this first read, after the base
            // constructor has already run. Each value goes to its own property descriptor, so a
            // new configurable default needs a matching pair added here.
            SetPropertyValue(AstronomicConditionBlock.PropertyAstronomicEvent,
                Configuration.DefaultAstronomicEvent);
            SetPropertyValue(AstronomicConditionBlock.PropertyTwilight,
                Configuration.DefaultAstronomicTwilight);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationName,
                Configuration.DefaultAstronomicLocationName);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationCountry,
                Configuration.DefaultAstronomicLocationCountry);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationLatitudeDegrees,
                Configuration.DefaultAstronomicLatitudeDegrees);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationLatitudeMinutes,
                Configuration.DefaultAstronomicLatitudeMinutes);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationLatitudeSign,
                Configuration.DefaultAstronomicLatitudeSign);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationLongitudeDegrees,
                Configuration.DefaultAstronomicLongitudeDegrees);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationLongitudeMinutes,
                Configuration.DefaultAstronomicLongitudeMinutes);
            SetPropertyValue(AstronomicConditionBlock.PropertyLocationLongitudeSign,
                Configuration.DefaultAstronomicLongitudeSign);
            SetPropertyValue(AstronomicConditionBlock.PropertyTimeOffset,
                Configuration.DefaultAstronomicTimeOffset);
            SetPropertyValue(AstronomicConditionBlock.PropertyLatestStartOffset,
                Configuration.DefaultAstronomicLatestStartOffset);
            // The time zone is carried by three separate name properties: standard, display and
            // daylight. Each is copied from its own default rather than derived from the others.
            SetPropertyValue(AstronomicConditionBlock.PropertyTimeZoneStandardName,
                Configuration.DefaultAstronomicTimeZoneStandardName);
            SetPropertyValue(AstronomicConditionBlock.PropertyTimeZoneDisplayName,
                Configuration.DefaultAstronomicTimeZoneDisplayName);
            SetPropertyValue(AstronomicConditionBlock.PropertyTimeZoneDaylightName,
                Configuration.DefaultAstronomicTimeZoneDayLightName);
        }
    }
}
