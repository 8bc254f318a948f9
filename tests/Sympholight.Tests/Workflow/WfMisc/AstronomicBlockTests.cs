using System;
using System.Threading;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Locations;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Contracts.Internal.Astronomy;
using Xunit;

namespace Sympholight.Tests.Workflow.WfMisc
{
    /// <summary>
    /// The astronomic trigger and condition as the program's runtime factories make them, on the
    /// shared bench: solar noon at 0°N 0°E in UTC, moved by the block's time offset (seconds) onto
    /// the current minute of the core's clock.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class AstronomicBlockTests
    {
        private static DateTimeProvider UtcClock()
        {
            return new DateTimeProvider(new SympholightConfiguration { TimezoneIndex = -1 }, true);
        }

        /// <summary>Sets the block to solar noon at 0°N 0°E in UTC, shifted onto the current minute plus <paramref name="extraMinutes"/>.</summary>
        private static void SetNoonOnCurrentMinute(DesignTimeBlock block, DateTimeProvider clock, int extraMinutes)
        {
            // keep clear of a minute's end, so the minute does not roll over during the test
            while (clock.Now.Second > 45)
                Thread.Sleep(200);
            var now = clock.Now;
            var location = new Location("", "", 0, 0, LatitudeSign.North, 0, 0, LongitudeSign.East, "UTC", "UTC", "UTC");
            double noon = new SunriseCalculator(location, now.Date, 0.0, clock).NoonTime;
            double target = now.Hour + (now.Minute + extraMinutes + 0.1) / 60.0;

            block.SetPropertyValue(AstronomicBlock.PropertyAstronomicEvent, AstronomicEvent.Noon);
            block.SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeDegrees, 0L);
            block.SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeMinutes, 0L);
            block.SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeDegrees, 0L);
            block.SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeMinutes, 0L);
            block.SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeSign, LongitudeSign.East);
            block.SetPropertyValue(AstronomicBlock.PropertyTimeZoneStandardName, "UTC");
            block.SetPropertyValue(AstronomicBlock.PropertyTimeOffset, (long)Math.Round((target - noon) * 3600));
        }

        [Fact]
        public void NoonComesEarlierEastOfGreenwich()
        {
            double NoonAt(LongitudeSign sign) => new SunriseCalculator(new Location("", "", 0, 0, LatitudeSign.North, 15, 0, sign, "UTC", "UTC", "UTC"), new DateTime(2026, 1, 10), 0.0, UtcClock()).NoonTime;

            // 15° is one hour of the sun's way: noon at 15°E is two hours before noon at 15°W
            Assert.InRange(NoonAt(LongitudeSign.West) - NoonAt(LongitudeSign.East), 1.95, 2.05);
        }

        [Fact]
        public void TriggerFiresWhenItsEventIsDue()
        {
            var clock = UtcClock();
            using var bench = new BlockTestBench(new SympholightCore.Workflow.Blocks.Misc.Engine.AstronomicTriggerBlockFactory(clock));
            var block = bench.Place(AstronomicTriggerBlock.Type);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            Assert.NotNull(block.GetPort(AstronomicTriggerBlock.Trigger).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));

            SetNoonOnCurrentMinute(block, clock, 0);

            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
            Assert.True(BlockTestBench.WaitFor(() => sink.Events == 1), "the astronomic trigger did not fire on its event's minute");
        }

        [Fact]
        public void ConditionTellsWhetherItsEventIsNow()
        {
            var clock = UtcClock();
            using var bench = new BlockTestBench(new SympholightCore.Workflow.Blocks.Misc.Engine.AstronomicConditionBlockFactory(clock));
            var block = bench.Place(AstronomicConditionBlock.Type);
            var running = bench.Runtime.FindBlock(block.Id);
            var trigger = (RuntimeEventInPort)running.FindPort(AstronomicConditionBlock.Trigger.Identifier);
            var result = (RuntimeDataPort<bool>)running.FindPort(AstronomicConditionBlock.Result.Identifier);

            SetNoonOnCurrentMinute(block, clock, 0);
            trigger.ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => result.CurrentValue), "the condition was not true on its event's minute");

            SetNoonOnCurrentMinute(block, clock, 5);
            trigger.ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => !result.CurrentValue), "the condition stayed true five minutes before its event");
        }
    }
}
