using System;
using A;
using SympholightCore.Content.Workflow;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.ContentMethod
{
    /// <summary>
    /// The content-object method block placed through the program's designer factory and run by
    /// its runtime factory: on its execute event it calls the chosen method of a show's sequence.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ContentObjectMethodBlockTests : IDisposable
    {
        private readonly DesignTimeContent content = new DesignTimeContent("Show");
        private readonly EngineCore engine;

        public ContentObjectMethodBlockTests()
        {
            SympholightInitialization.Initialize();
            engine = new EngineCore(content);
            engine.RuntimeContent.Register(new SequenceFactory());
            ContentObjectDataTypeDynamicInstanceSource.Init(content, engine.RuntimeContent);
        }

        public void Dispose()
        {
            ContentObjectDataTypeDynamicInstanceSource.Clear();
        }

        [Fact]
        public void ExecuteCallsTheChosenMethodOfTheContentObject()
        {
            var sequence = content.CreateObject(Sequence.Type);
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(ContentObjectMethodBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(CallContentMethodBlockFactory.Instance);
            var block = bench.Place(ContentObjectMethodBlockDefinitions.BlockTypeDefinition);
            block.SetPropertyValue(ContentObjectMethodBlockDefinitions.ContentObjectProperty, sequence);
            Assert.Contains(Sequence.MethodStart.Name, block.Properties[1].AvailableValues);
            block.Properties[1].SetValue(Sequence.MethodStart.Name);
            var running = (SequenceImpl)engine.RuntimeContent.GetInstance(sequence.ID);
            Assert.False(running.IsActive);

            ((RuntimeEventInPort)bench.Runtime.FindBlock(block.Id).FindPort(ContentObjectMethodBlockDefinitions.ExecuteInPort.Identifier)).ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => running.IsActive), "the sequence was not started");
        }
    }
}
