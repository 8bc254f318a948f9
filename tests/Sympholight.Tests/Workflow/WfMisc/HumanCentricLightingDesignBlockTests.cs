using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.AppConfiguration;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow.WfMisc
{
    /// <summary>
    /// The human-centric lighting block's extra channels as the dynamic port update command
    /// changes them and its undo loads the saved block back.
    /// </summary>
    public class HumanCentricLightingDesignBlockTests
    {
        [Fact]
        public void ExtraChannelsComeBackWhenTheSavedBlockIsLoaded()
        {
            SympholightInitialization.Initialize();
            var model = new DesignTimeWorkflowModel();
            model.RegisterBlockFactory(new HumanCentricLightingDesignTimeBlockFactory(new DateTimeProvider(new SympholightConfiguration { TimezoneIndex = -1 }, true)));
            var tab = model.CreateTab("Main");
            var block = (HumanCentricLightingDesignTimeBlock)model.CreateDesignTimeBlock(HumanCentricLightingBlock.Type, 0, 0, tab.TabIdentifier, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            int fixedPorts = block.Ports.Count;

            block.UpdateDynamicPortList(new List<int> { 1, 2 });
            block.FindPropertyByIdentifier("MaxValue2").Value = 40.0;
            var saved = SympholightCore.Workflow.Model.PersistentModelWriter.SavePersistentBlock(block, new HashSet<IDesignTimeConnection>());
            block.UpdateDynamicPortList(new List<int> { 2 });
            Assert.Null(block.FindPortByIdentifier("OutPortDynamic1"));
            Assert.Null(block.FindPropertyByIdentifier("MinValue1"));

            block.UpdateDynamicPortList(new List<int>());
            Assert.True(block.LoadPersistentBlock(saved));

            Assert.Equal(fixedPorts + 2, block.Ports.Count);
            Assert.NotNull(block.FindPortByIdentifier("OutPortDynamic1"));
            Assert.Equal(40.0, block.FindPropertyByIdentifier("MaxValue2").Value);
        }

        [Fact]
        public void TheChannelIndexIsReadBackFromTheIdentifiersOfAChannel()
        {
            Assert.Equal(12, HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(HumanCentricLightingBlock.CreateDynamicOutPortIdentifier(12)));
            Assert.Equal(3, HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(HumanCentricLightingBlock.CreateDynamicValuesIdentifier(3)));
        }
    }
}
