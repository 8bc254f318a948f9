using System;
using SympholightCore.Workflow.Blocks.Concatenation;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The concatenation block as the program's factory makes it, mirrored by the program's
    /// adapter from the designer into the runtime: a test source block sets a text on a token's
    /// input and the result is the block's format with the token filled in.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ConcatenateBlockTests : IDisposable
    {
        private readonly BlockTestBench bench = new BlockTestBench(ConcatenateRuntimeBlockFactory.Instance);

        public void Dispose()
        {
            bench.Dispose();
        }

        [Fact]
        public void ConcatenateFillsTheTokensOfItsFormat()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(Concatenate.Descriptor);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.TextOut).Connect(block.GetPort(Concatenate.Token1)));
            block.SetPropertyValue(Concatenate.ResultFormatProperty, "Room <token 1/> is <token 1>!");

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var result = (RuntimeDataPort<string>)bench.Running<RuntimeBlock>(block).FindPort(Concatenate.ResultPort.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit("A"); return result.CurrentValue == "Room A is A!"; }), "the token was not filled in: " + result.CurrentValue);
        }
    }
}
