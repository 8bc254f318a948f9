/*
 * Creates design-time astronomic trigger blocks with configured defaults.
 * AstronomicTriggerBlockFactory holds the configuration handed to its constructor and passes it to
 * each AstronomicTriggerDesignTimeBlock it makes. That block's constructor initialises the base
 * from AstronomicTriggerBlock.Type. It then overwrites each of the type's fifteen properties with
 * the matching value from the configuration. The code matches the condition block's counterpart
 * except for the block type and catalogue entry.
 */
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Properties;
using Torverex.Contracts.Internal;

using static SympholightCore.Workflow.Blocks.Misc.Model.AstronomicBlock;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	internal class AstronomicTriggerDesignTimeBlock : DesignTimeBlock
	{
		public AstronomicTriggerDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, System.Guid parentInstanceId, System.Guid parentTypeId, WorkflowScheduleModes scheduleMode, System.Guid id, ISympholightConfigurationInternal configuration) : base(model, AstronomicTriggerBlock.Type, x,y, parentInstanceId, parentTypeId, scheduleMode, id, 80)
		{
			// All fifteen descriptors from AstronomicTriggerBlock's property array receive a value
			// here, each exactly once. A property added to that array needs its own line here to
			// get a configured default. A null configuration throws on the first line.
			SetPropertyValue(PropertyAstronomicEvent, configuration.DefaultAstronomicEvent);
			SetPropertyValue(PropertyTwilight, configuration.DefaultAstronomicTwilight);
			SetPropertyValue(PropertyLocationName, configuration.DefaultAstronomicLocationName);
			SetPropertyValue(PropertyLocationCountry, configuration.DefaultAstronomicLocationCountry);
			SetPropertyValue(PropertyLocationLatitudeDegrees, configuration.DefaultAstronomicLatitudeDegrees);
			SetPropertyValue(PropertyLocationLatitudeMinutes, configuration.DefaultAstronomicLatitudeMinutes);
			SetPropertyValue(PropertyLocationLatitudeSign, configuration.DefaultAstronomicLatitudeSign);
			SetPropertyValue(PropertyLocationLongitudeDegrees, configuration.DefaultAstronomicLongitudeDegrees);
			SetPropertyValue(PropertyLocationLongitudeMinutes, configuration.DefaultAstronomicLongitudeMinutes);
			SetPropertyValue(PropertyLocationLongitudeSign, configuration.DefaultAstronomicLongitudeSign);
			SetPropertyValue(PropertyTimeOffset, configuration.DefaultAstronomicTimeOffset);
			SetPropertyValue(PropertyLatestStartOffset, configuration.DefaultAstronomicLatestStartOffset);
			SetPropertyValue(PropertyTimeZoneStandardName, configuration.DefaultAstronomicTimeZoneStandardName);
			SetPropertyValue(PropertyTimeZoneDisplayName, configuration.DefaultAstronomicTimeZoneDisplayName);
			SetPropertyValue(PropertyTimeZoneDaylightName, configuration.DefaultAstronomicTimeZoneDayLightName);
		}
	}
	
	internal sealed class AstronomicTriggerBlockFactory : DesignTimeBlockFactory
	{
		/// <summary>
		/// This shared static entry files the trigger under the Schedule category rather than
		/// Special, with its own display name and description.
		/// </summary>
		private static readonly HierarchyElement instance = new HierarchyElement(Strings.CategoryKey_Schedule, Strings.AstronomicTriggerDisplayName, 10, 8, string.Empty, Strings.AstronomicTriggerDescription, true, true, false);
		public override bool CreatesInstanceBasedBlocks => false;
		
		private readonly ISympholightConfigurationInternal configuration;
		
		/// <summary>
		/// The factory is built per configuration and has no static Instance. Blocks created later
		/// read whatever the stored configuration reports when they are constructed.
		/// </summary>
		public AstronomicTriggerBlockFactory(ISympholightConfigurationInternal configuration) : base(AstronomicTriggerBlock.Type, instance)
		{
			this.configuration = configuration;
		}


		/// <summary>
		/// factoryKey is not used; every call creates a new block tied to this factory's
		/// configuration.
		/// </summary>
		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string factoryKey, double x, double y, System.Guid parentInstanceId, System.Guid parentTypeId, WorkflowScheduleModes schedulingMode, System.Guid id)
		{
			return new AstronomicTriggerDesignTimeBlock(model, x, y, parentInstanceId, parentTypeId, schedulingMode, id, configuration);
		}
	}
}
