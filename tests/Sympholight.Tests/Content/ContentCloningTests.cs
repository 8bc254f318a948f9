using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.Effects;
using Xunit;

namespace Sympholight.Tests.Content
{
    /// <summary>
    /// The content model as the timeline editor uses it: sequences cloned for editing into a
    /// content of their own, objects offered for release when the edits are saved back, and the
    /// effect a timeline item plays found for copy and paste.
    /// </summary>
    public class ContentCloningTests
    {
        private readonly DesignTimeContent _show = new DesignTimeContent("Show");

        private DesignTimeContentObject NewSequence(params DesignTimeContentObject[] cues)
        {
            var sequence = _show.CreateObject(Sequence.Type);
            ((ObjectRefCollectionDesignTimeProperty)sequence.GetProperty(Sequence.PropertyCues)).ReplaceCollection(new List<DesignTimeContentObject>(cues));
            return sequence;
        }

        [Fact]
        public void SequencesClonedTogetherShareTheCloneOfWhatTheyShareAndMappedObjectsStandIn()
        {
            var shared = _show.CreateObject(SequenceCue.Type);
            var mapped = _show.CreateObject(SequenceCue.Type);
            var first = NewSequence(shared);
            var second = NewSequence(shared, mapped);
            var edit = new DesignTimeContent("Edit");
            var standIn = edit.CreateObject(SequenceCue.Type);

            var clones = edit.CreateDeepClones(new[] { first, second }, out var map, new Dictionary<Guid, Guid> { { mapped.ID, standIn.ID } });

            Assert.Equal(new[] { map[first], map[second] }, clones);
            var secondCues = clones[1].GetPropertyValue(Sequence.PropertyCues);
            Assert.Same(clones[0].GetPropertyValue(Sequence.PropertyCues)[0], secondCues[0]);
            Assert.NotSame(shared, secondCues[0]);
            Assert.Same(standIn, secondCues[1]);
            Assert.Equal(4, edit.Elements.Count());
        }

        [Fact]
        public void AnObjectOfferedForReleaseIsRemovedByCleanupUnlessAnObjectStillRefersToIt()
        {
            var kept = _show.CreateObject(SequenceCue.Type);
            var dropped = _show.CreateObject(SequenceCue.Type);
            NewSequence(kept);
            kept.Release();

            _show.SuggestReleaseObject(kept);
            _show.SuggestReleaseObject(dropped);
            _show.Cleanup();

            Assert.Same(kept, _show.Find(kept.ID));
            Assert.Null(_show.Find(dropped.ID));
        }

        [Fact]
        public void ATimelineItemGivesTheRenderEffectItPlaysThroughItsBlendedEffect()
        {
            var item = _show.CreateObject(ColorEffect2DSequenceItem.Type);
            var blended = _show.CreateObject(BlendedColorEffect.Type2D);
            var solid = _show.CreateObject(SolidColorEffect.Type2D);
            blended.SetPropertyValue(BlendedEffect.PropertyEffect, solid);
            item.SetPropertyValue(ChannelGroupEffectSequenceItem.PropertyEffect, blended);

            Assert.Same(solid, item.GetNestedRenderEffect());
            Assert.Same(blended, item.GetNestedEffect(BlendedEffect.Class));
            // Without an effect in the blend there is nothing to copy.
            blended.SetPropertyValue(BlendedEffect.PropertyEffect, null);
            Assert.Null(item.GetNestedRenderEffect());
        }
    }
}
