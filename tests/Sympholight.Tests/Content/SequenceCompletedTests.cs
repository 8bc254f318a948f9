using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Content
{
    /// <summary>
    /// The engine's sequencer tells when a sequence played to its end (the preview player stops
    /// an effect preview on it).
    /// </summary>
    public class SequenceCompletedTests
    {
        [Fact]
        public void SequencerReportsASequencePlayedToItsEndOnce()
        {
            var design = new DesignTimeContent("Show");
            var engine = new EngineCore(design);
            engine.RuntimeContent.Register(new SequenceFactory());
            engine.RuntimeContent.Register(new SequenceCueFactory());
            var sequence = design.CreateObject(Sequence.Type);
            var cue = design.CreateObject(SequenceCue.Type);
            cue.SetPropertyValue(SequenceCue.PropertyLength, 1000000L);
            ((ObjectRefCollectionDesignTimeProperty)sequence.GetProperty(Sequence.PropertyCues)).ReplaceCollection(new List<DesignTimeContentObject> { cue });
            var runtime = (SequenceImpl)engine.RuntimeContent.GetInstance(sequence.ID, true);
            var completed = new List<SequenceImpl>();
            engine.Sequencer.SequenceCompleted += (s, e) => completed.Add(e.Sequence);

            runtime.Play();
            runtime.SetFinish(true);
            engine.Sequencer.Update(600000);
            Assert.Empty(completed);

            engine.Sequencer.Update(600000);
            engine.Sequencer.Update(600000);
            Assert.Equal(new[] { runtime }, completed);
        }
    }
}
