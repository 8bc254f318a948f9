using Torverex.Content.Model;
using Keyframing = Torverex.Content.Model.Animation.PropertyKeyframing;

namespace Torverex.Content.Model.Animation
{
    /// <summary>
    /// The key frame animations of properties, by value type and interpolation.
    /// </summary>
    public static class KeyFrameAnimationTypes
    {
        public static readonly ContentClass AnimationDescriptionClass = new ContentClass("AnimationDescription", "Animation", "An animation of a property.", null, null);

        public static readonly ContentClass PropertyKeyframingClass = new ContentClass("PropertyKeyframing", "Property Key Framing", "The animation of one property of an object.", AnimationDescriptionClass,
            new ContentObjectPropertyDescriptor[] { Keyframing.PropertyTarget, Keyframing.PropertyTargetPropertyId, Keyframing.PropertyAnimationSpec, Keyframing.PropertyIsEnabled }, null);

        public static readonly ContentObjectType PropertyKeyframing = new ContentObjectType("PropertyKeyframing", "PropertyKeyframing", PropertyKeyframingClass);

        public static readonly ContentClass KeyFrameAnimationClass = new ContentClass("KeyFrameAnimation", "Key Frame Animation", "An animation through key frames.", AnimationDescriptionClass, null, null);

        public static readonly ContentClass StepAnimationClass = new ContentClass("StepAnimation", "Step Animation", "An animation stepping from key frame to key frame.", KeyFrameAnimationClass, null, null);

        public static readonly ContentClass LinearAnimationClass = new ContentClass("LinearAnimation", "Linear Animation", "An animation running linearly between key frames.", KeyFrameAnimationClass, null, null);

        public static readonly ContentObjectType BoolStepAnimation = new ContentObjectType("BooleanStepAnimation", "BooleanStepAnimation", new ContentClass("BooleanStepAnimation", "BooleanStepAnimation", "A BooleanStepAnimation.", StepAnimationClass, null, null));

        public static readonly ContentObjectType IntStepAnimation = new ContentObjectType("IntegerStepAnimation", "IntegerStepAnimation", new ContentClass("IntegerStepAnimation", "IntegerStepAnimation", "A IntegerStepAnimation.", StepAnimationClass, null, null));

        public static readonly ContentObjectType LongStepAnimation = new ContentObjectType("LongStepAnimation", "LongStepAnimation", new ContentClass("LongStepAnimation", "LongStepAnimation", "A LongStepAnimation.", StepAnimationClass, null, null));

        public static readonly ContentObjectType FloatStepAnimation = new ContentObjectType("SingleStepAnimation", "SingleStepAnimation", new ContentClass("SingleStepAnimation", "SingleStepAnimation", "A SingleStepAnimation.", StepAnimationClass, null, null));

        public static readonly ContentObjectType DoubleStepAnimation = new ContentObjectType("DoubleStepAnimation", "DoubleStepAnimation", new ContentClass("DoubleStepAnimation", "DoubleStepAnimation", "A DoubleStepAnimation.", StepAnimationClass, null, null));

        public static readonly ContentObjectType AngleStepAnimation = new ContentObjectType("AngleStepAnimation", "AngleStepAnimation", new ContentClass("AngleStepAnimation", "AngleStepAnimation", "A AngleStepAnimation.", StepAnimationClass, null, null));

        public static readonly ContentObjectType VectorStepAnimation = new ContentObjectType("VectorStepAnimation", "VectorStepAnimation", new ContentClass("VectorStepAnimation", "VectorStepAnimation", "A VectorStepAnimation.", StepAnimationClass, null, null));

        public static readonly ContentObjectType IntLinearAnimation = new ContentObjectType("IntegerLinearAnimation", "IntegerLinearAnimation", new ContentClass("IntegerLinearAnimation", "IntegerLinearAnimation", "A IntegerLinearAnimation.", LinearAnimationClass, null, null));

        public static readonly ContentObjectType LongLinearAnimation = new ContentObjectType("LongLinearAnimation", "LongLinearAnimation", new ContentClass("LongLinearAnimation", "LongLinearAnimation", "A LongLinearAnimation.", LinearAnimationClass, null, null));

        public static readonly ContentObjectType FloatLinearAnimation = new ContentObjectType("SingleLinearAnimation", "SingleLinearAnimation", new ContentClass("SingleLinearAnimation", "SingleLinearAnimation", "A SingleLinearAnimation.", LinearAnimationClass, null, null));

        public static readonly ContentObjectType DoubleLinearAnimation = new ContentObjectType("DoubleLinearAnimation", "DoubleLinearAnimation", new ContentClass("DoubleLinearAnimation", "DoubleLinearAnimation", "A DoubleLinearAnimation.", LinearAnimationClass, null, null));

        public static readonly ContentObjectType AngleLinearAnimation = new ContentObjectType("AngleLinearAnimation", "AngleLinearAnimation", new ContentClass("AngleLinearAnimation", "AngleLinearAnimation", "A AngleLinearAnimation.", LinearAnimationClass, null, null));

        public static readonly ContentObjectType VectorLinearAnimation = new ContentObjectType("VectorLinearAnimation", "VectorLinearAnimation", new ContentClass("VectorLinearAnimation", "VectorLinearAnimation", "A VectorLinearAnimation.", LinearAnimationClass, null, null));
    }
}
