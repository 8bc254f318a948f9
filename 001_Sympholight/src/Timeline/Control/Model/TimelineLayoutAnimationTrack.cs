using System;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Devices.Arrangement;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.Control.Model
{
    /// <summary>
    /// This class represents one animation track in the timeline control.
    /// </summary>
    public class TimelineLayoutAnimationTrack : TimelineLayoutObject
    {
        #region Fields

        readonly DesignTimeContent productionTimeline;
        Guid animationParentID;
        bool isMuted;
        readonly string caption;
        double height;
        AnimationVM layer;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="animation">The actual animation that will be played</param>
        /// <param name="animationParent">The object that will be animated</param>
        public TimelineLayoutAnimationTrack(DesignTimeContentObject animation, DesignTimeContentObject animationParent, double height, TimeLineEditor editor)
            : base(animation, animation.ID, editor)
        {
            // The owner is kept so AnimationParent can look the parent up by ID each time instead
            // of holding the object itself.
            this.productionTimeline = animation.Owner;
            this.animationParentID = animationParent.ID;
            // The caption starts as the target property ID; a vector animation's component is
            // appended, giving e.g. "Position.X".
            this.caption = animation.GetPropertyValue(PropertyKeyframing.PropertyTargetPropertyId);
            DesignTimeProperty<VectorAnimationComponent> pp = animation
              .GetPropertyValue(PropertyKeyframing.PropertyAnimationSpec)
              .FindPropertyByIdentifier("Component") as DesignTimeProperty<VectorAnimationComponent>;
            if (pp != null) {
                this.caption += "." + pp.Value;
            }
              
            // A height within 10 of the default is left at zero, so GetHeight falls back to the
            // default track height; only clearly different heights are kept.
            if (Math.Abs(height - TimeLineEditor.DefaultTrackHeight) > 10)
                this.Height = height;

            // Content stores an enabled flag while the track exposes muted, so the value is
            // inverted on read here and on write in IsMuted.
            this.isMuted = !animation.GetPropertyValue(PropertyKeyframing.PropertyIsEnabled);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The id of the animation parent
        /// </summary>
        public Guid AnimationParentID
        {
            get { return this.animationParentID; }
        }

        /// <summary>
        /// Gets the animation's parent.
        /// </summary>
        /// <value>An <see cref="Object"/> that represents the animation's parent.</value>
        public DesignTimeContentObject AnimationParent
        {
            // Resolved on every call; returns whatever Find returns when the parent ID is no
            // longer in the owner.
            get { return this.productionTimeline.Find(this.animationParentID); }
        }

        /// <summary>
        /// Gets the content caption.
        /// </summary>
        /// <value>A <see cref="String"/> that represents the content caption.</value>
        public string Caption
        {
            get { return this.caption; }
        }

        /// <summary>
        ///  Gets and sets the Height of the object.
        /// </summary>
        /// <value>A <see cref="Double"/> that represents the object's Height, in unit.</value>
        public double Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        /// <summary>
        /// Get the animation specification.
        /// </summary>
        public DesignTimeContentObject AnimationSpec
        {
            get { return Content?.GetPropertyValue(PropertyKeyframing.PropertyAnimationSpec); }
        }

        /// <summary>
        /// Gets the animation's target.
        /// </summary>
        /// <value>An <see cref="Object"/> that represents the animation's target.</value>
        public DesignTimeContentObject Target
        {
            get
            {
                return Content?.GetPropertyValue(PropertyKeyframing.PropertyTarget);
            }
        }

        /// <summary>
        /// Get property id to be animated.
        /// </summary>
        public string PropertyID
        {
            get
            {
                return Content?.GetPropertyValue(PropertyKeyframing.PropertyTargetPropertyId);
            }
        }

        /// <summary>
        /// Boolean for if animation track is muted.
        /// </summary>
        public bool IsMuted
        {
            get { return this.isMuted; }

            set
            {
                // Content is written only on a real change, so setting the same value never
                // touches the content object.
                if (this.isMuted != value)
                {
                    this.isMuted = value;

                    Content.SetPropertyValue<bool, bool>(PropertyKeyframing.PropertyIsEnabled, this.isMuted == false);
                }

            }
        }

        internal AnimationVM Layer
        {
            get { return this.layer; }
            set { this.layer = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the height specific to this object
        /// </summary>
        internal double GetHeight()
        {
            // The negated comparison also catches NaN, which fails every comparison; zero and any
            // height up to 5 use the default.
            if (!(Height > 5))
                return TimeLineEditor.DefaultTrackHeight;
            return Height;
        }
        /// <summary>
        /// Change the animation for another one.
        /// </summary>
        /// <param name="animationParent">The animation to be used.</param>
        /// <returns>True if successfull, otherwise false.</returns>
        public bool UpdateAnimation(DesignTimeContentObject animationParent)
        {

            // Only animators are accepted; anything else returns false with no change at all.
            if (animationParent.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
            {

                // The parent ID changes before the target check, so a false return for a
                // mismatched target still leaves the track pointing at the new animator.
                this.animationParentID = animationParent.ID;

                var animation = Content;

                // AreSameTarget rewrites the animation's target as a side effect when it matches;
                // the animation is then added to the new animator's collection.
                if (animation != null && AreSameTarget(animation, animationParent))
                {

                    ((ObjectRefCollectionDesignTimeProperty)animationParent.GetProperty(PropertyAnimator.PropertyAnimations)).AddCollectionValue(animation);

                    return true;
                }
            }

            return false;

        }

        protected override Layout GetLayout()
        {
            return this.Parent?.Layout;
        }

        /// <summary>
        /// Returns true when b, or a non-animator object reachable through b's properties, fits a's
        /// current target, and in that case points a's target at that object.
        /// </summary>
        private static bool AreSameTarget(DesignTimeContentObject a, DesignTimeContentObject b)
        {
            var baseTargetA = a.GetPropertyValue(PropertyKeyframing.PropertyTarget);
            // Equal types match outright; the three kind checks below also accept differing types
            // within the 2D, 3D or blended effect families.
            if (baseTargetA.Type == b.Type)
            {   // obvious
                a.SetPropertyValue(PropertyKeyframing.PropertyTarget, b);
                return true;
            }
            
            if (baseTargetA.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class) &&
                b.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class)) {
                a.SetPropertyValue(PropertyKeyframing.PropertyTarget, b);
                return true;
            }

            if (baseTargetA.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class) &&
                b.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class)) {
                a.SetPropertyValue(PropertyKeyframing.PropertyTarget, b);
                return true;
            }

            if (baseTargetA.Type.ContentClass.IsKindOf(BlendedEffect.Class) &&
                b.Type.ContentClass.IsKindOf(BlendedEffect.Class)) {
                a.SetPropertyValue(PropertyKeyframing.PropertyTarget, b);
                return true;
            }

            // Descends into every object-valued property of b but skips animators, so the search
            // does not run through nested animations; the first match found wins.
            foreach (var property in b.Properties)
            {
                var child = property.Value as DesignTimeContentObject;
                if (child != null &&
                    !child.Type.ContentClass.IsKindOf(PropertyAnimator.Class) &&
                    AreSameTarget(a, child))
                {
                    return true;
                }
            }

            return false;
        }

        internal long GetDropEndTime()
        {
            // Assumes Layer and its AnimationLayer hold at least one item; an empty list makes the
            // index below -1 and throws.
            var xxx = ((AnimationLayer)Layer.Layer).Items;
            
            // One unit past the start of the last item, e.g. a last start of 5000 gives 5001.
            return xxx[xxx.Count - 1].Start + 1;
        }
        #endregion


    }
}
