/*
 * Creates design-time astronomic condition blocks whose properties start from the program's
 * configuration. The factory keeps the configuration it is given and passes it into every block it
 * creates. Each block constructor first lets the base set it up from
 * AstronomicConditionBlock.Type. It then copies one configured default into each of the fifteen
 * properties that the type declares.
 */
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Properties;
using Torverex.Contracts.Internal;

using static SympholightCore.Workflow.Blocks.Misc.Model.AstronomicBlock;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	internal class AstronomicConditionDesignTimeBlock : DesignTimeBlock
	{
		public AstronomicConditionDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, System.Guid parentInstanceId, System.Guid parentTypeId, WorkflowScheduleModes scheduleMode, System.Guid id, ISympholightConfigurationInternal configuration) : base(model, AstronomicConditionBlock.Type, x,y, parentInstanceId, parentTypeId, scheduleMode, id, 80)
		{
			// Each of the fifteen descriptors in AstronomicConditionBlock's property array is set
			// exactly once here, from its matching Default setting. Because every line reads a
			// member of configuration, a null configuration makes construction throw.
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
	
	internal sealed class AstronomicConditionBlockFactory : DesignTimeBlockFactory
	{
		/// <summary>
		/// This static entry lists the block under the Special category with the condition's
		/// display name and description, and every factory instance shares it.
		/// </summary>
		private static readonly HierarchyElement instance = new HierarchyElement(Strings.CategoryKey_Special, Strings.AstronomicConditionDisplayName, 50, 4, string.Empty, Strings.AstronomicConditionDescription, false, true, false);
		public override bool CreatesInstanceBasedBlocks => false;
		
		private readonly ISympholightConfigurationInternal configuration;
		
		/// <summary>
		/// There is no static Instance here because the factory needs a configuration; whoever
		/// creates it must supply one.
		/// </summary>
		public AstronomicConditionBlockFactory(ISympholightConfigurationInternal configuration) : base(AstronomicConditionBlock.Type, instance)
		{
			this.configuration = configuration;
		}


		/// <summary>
		/// factoryKey is ignored. Each call returns a new block that reads its defaults from this
		/// factory's configuration at that moment.
		/// </summary>
		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string factoryKey, double x, double y, System.Guid parentInstanceId, System.Guid parentTypeId, WorkflowScheduleModes schedulingMode, System.Guid id)
		{
			return new AstronomicConditionDesignTimeBlock(model, x, y, parentInstanceId, parentTypeId, schedulingMode, id, configuration);
		}
	}
}
