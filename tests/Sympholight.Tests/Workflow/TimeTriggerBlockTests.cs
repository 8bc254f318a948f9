using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Base.Utils;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>A clock the test sets, as the program's date-time provider would be.</summary>
    internal sealed class FixedClock : IDateTimeProvider
    {
        public DateTime Now { get; set; }

        public ReadOnlyCollection<TimeZoneInfo> Timezones => new ReadOnlyCollection<TimeZoneInfo>(new List<TimeZoneInfo>());

        public bool DefaultToUtc => false;

        public IReadOnlyDictionary<TimeZoneInfo, string> IanaIds => new Dictionary<TimeZoneInfo, string>();

        public TimeZoneInfo GetTimeZoneInfo(int index)
        {
            return TimeZoneInfo.Local;
        }
    }

    /// <summary>
    /// The time trigger as the designer shows it: the next time it fires, worked out from its
    /// schedule.
    /// </summary>
    public class TimeTriggerBlockTests
    {
        [Fact]
        public void DailyTriggerShowsTomorrowOnceTodaysTimeHasPassed()
        {
            SympholightInitialization.Initialize();
            var clock = new FixedClock { Now = new DateTime(2026, 1, 10, 9, 0, 0) };
            var model = new DesignTimeWorkflowModel();
            var tab = model.CreateTab("Main").TabIdentifier;
            var block = new TimeTriggerDesignTimeBlock(model, 0, 0, tab, Guid.NewGuid(), WorkflowScheduleModes.Unspecified, Guid.Empty, clock);
            block.SetPropertyValue(TimeConfigurableBlock.PropertyPeriod, Period.Daily);
            block.SetPropertyValue(TimeConfigurableBlock.PropertyDayPeriod, 1L);
            block.SetPropertyValue(TimeConfigurableBlock.PropertyDayPeriodStart, new DateTime(2026, 1, 1));
            block.SetPropertyValue(TimeConfigurableBlock.PropertyStartTime, new DateTime(1, 1, 1, 8, 0, 0));

            block.UpdateBlockInformation();

            var next = new DateTime(2026, 1, 11, 8, 0, 0);
            Assert.Equal(next, block.GetPropertyValue(TimeTriggerBlock.InternalNextEventDateTime));
            Assert.StartsWith("Next event: " + next.ToShortDateString(), block.TargetDisplayName);
        }
    }
}
