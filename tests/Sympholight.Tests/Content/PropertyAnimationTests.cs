using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.OldRenderEngine.Effects.Engine.Animation;
using Xunit;

namespace Sympholight.Tests.Content
{
    /// <summary>
    /// A property of a timeline item animated as the authoring tool's add-keyframing command does
    /// it, and the animation saved and read back with the show's content.
    /// </summary>
    public class PropertyAnimationTests
    {
        [Fact]
        public void AnAnimatedAngleHoldsItsValueAtTheItemsStartAndEndAndIsSavedWithTheShow()
        {
            var show = new DesignTimeContent("Show");
            var item = show.CreateObject(ColorEffect2DSequenceItem.Type);
            item.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle, 0.5);
            var angle = item.FindPropertyByIdentifier(ChannelGroupEffect2DSequenceItem.PropertyAngle);
            var ids = new PropertyKeyframingCreator(angle, item, 5000000).CreatePropertyKeyframing(new List<Guid>());

            var stored = (PersistentContentModel)new SympholightCore.ContentModel.PersistentModelWriter(show).SaveToPersistentModel();
            var loaded = new DesignTimeContent("Loaded");
            var types = new[] { ColorEffect2DSequenceItem.Type, PropertyKeyframing.Type, KeyFrameAnimationTypes.AngleLinearAnimation };
            Assert.True(new SympholightCore.ContentModel.PersistentModelReader(loaded, types).LoadFromPersistentModel(stored));

            var keyframing = loaded.Find(Assert.Single(ids));
            var loadedItem = loaded.Find(item.ID);
            Assert.Same(keyframing, loadedItem.GetPropertyValue(PropertyAnimator.PropertyAnimations).Single());
            Assert.Same(loadedItem, keyframing.GetPropertyValue(PropertyKeyframing.PropertyTarget));
            Assert.Equal("Angle", keyframing.GetPropertyValue(PropertyKeyframing.PropertyTargetPropertyId));
            var spec = keyframing.GetPropertyValue(PropertyKeyframing.PropertyAnimationSpec);
            Assert.Same(KeyFrameAnimationTypes.AngleLinearAnimation, spec.Type);
            Assert.Equal(new[] { new KeyValuePair<long, double>(0, 0.5), new KeyValuePair<long, double>(5000000, 0.5) },
                (IEnumerable<KeyValuePair<long, double>>)spec.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames).Value);
        }
    }
}
