using System.Collections.Generic;
using System.Globalization;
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

        public static readonly ContentObjectType BoolStepAnimation = new ContentObjectType("BooleanStepAnimation", "BooleanStepAnimation", new ContentClass("BooleanStepAnimation", "BooleanStepAnimation", "A BooleanStepAnimation.", StepAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(BoolProperty.Type) }, null));

        public static readonly ContentObjectType IntStepAnimation = new ContentObjectType("IntegerStepAnimation", "IntegerStepAnimation", new ContentClass("IntegerStepAnimation", "IntegerStepAnimation", "A IntegerStepAnimation.", StepAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(IntProperty.Type) }, null));

        public static readonly ContentObjectType LongStepAnimation = new ContentObjectType("LongStepAnimation", "LongStepAnimation", new ContentClass("LongStepAnimation", "LongStepAnimation", "A LongStepAnimation.", StepAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(LongProperty.Type) }, null));

        public static readonly ContentObjectType FloatStepAnimation = new ContentObjectType("SingleStepAnimation", "SingleStepAnimation", new ContentClass("SingleStepAnimation", "SingleStepAnimation", "A SingleStepAnimation.", StepAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(FloatProperty.Type) }, null));

        public static readonly ContentObjectType DoubleStepAnimation = new ContentObjectType("DoubleStepAnimation", "DoubleStepAnimation", new ContentClass("DoubleStepAnimation", "DoubleStepAnimation", "A DoubleStepAnimation.", StepAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(DoubleProperty.Type) }, null));

        public static readonly ContentObjectType AngleStepAnimation = new ContentObjectType("AngleStepAnimation", "AngleStepAnimation", new ContentClass("AngleStepAnimation", "AngleStepAnimation", "A AngleStepAnimation.", StepAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(AngleProperty.Type) }, null));

        public static readonly ContentObjectType VectorStepAnimation = new ContentObjectType("VectorStepAnimation", "VectorStepAnimation", new ContentClass("VectorStepAnimation", "VectorStepAnimation", "A VectorStepAnimation.", StepAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(DoubleProperty.Type), Component(), Dimensions() }, null));

        public static readonly ContentObjectType IntLinearAnimation = new ContentObjectType("IntegerLinearAnimation", "IntegerLinearAnimation", new ContentClass("IntegerLinearAnimation", "IntegerLinearAnimation", "A IntegerLinearAnimation.", LinearAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(IntProperty.Type) }, null));

        public static readonly ContentObjectType LongLinearAnimation = new ContentObjectType("LongLinearAnimation", "LongLinearAnimation", new ContentClass("LongLinearAnimation", "LongLinearAnimation", "A LongLinearAnimation.", LinearAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(LongProperty.Type) }, null));

        public static readonly ContentObjectType FloatLinearAnimation = new ContentObjectType("SingleLinearAnimation", "SingleLinearAnimation", new ContentClass("SingleLinearAnimation", "SingleLinearAnimation", "A SingleLinearAnimation.", LinearAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(FloatProperty.Type) }, null));

        public static readonly ContentObjectType DoubleLinearAnimation = new ContentObjectType("DoubleLinearAnimation", "DoubleLinearAnimation", new ContentClass("DoubleLinearAnimation", "DoubleLinearAnimation", "A DoubleLinearAnimation.", LinearAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(DoubleProperty.Type) }, null));

        public static readonly ContentObjectType AngleLinearAnimation = new ContentObjectType("AngleLinearAnimation", "AngleLinearAnimation", new ContentClass("AngleLinearAnimation", "AngleLinearAnimation", "A AngleLinearAnimation.", LinearAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(AngleProperty.Type) }, null));

        public static readonly ContentObjectType VectorLinearAnimation = new ContentObjectType("VectorLinearAnimation", "VectorLinearAnimation", new ContentClass("VectorLinearAnimation", "VectorLinearAnimation", "A VectorLinearAnimation.", LinearAnimationClass, new ContentObjectPropertyDescriptor[] { KeyFrames(DoubleProperty.Type), Component(), Dimensions() }, null));

        /// <summary>
        /// The key frames of an animation: times (microseconds, as the item's times) with the
        /// values of <paramref name="valueType"/>, each stored as its time and value separated by ';'.
        /// </summary>
        private static ContentObjectPropertyDescriptor KeyFrames<T>(ValueTypePropertyType<T> valueType)
        {
            var frameType = new ValueTypePropertyType<KeyValuePair<long, T>>("KeyFrame" + valueType.Name,
                frame => frame.Key.ToString(CultureInfo.InvariantCulture) + ";" + valueType.Format(frame.Value), ParseKeyFrame);
            return new ContentObjectPropertyDescriptor<CollectionPropertyValue<KeyValuePair<long, T>>, CollectionPropertyValue<KeyValuePair<long, T>>>(KeyFrameAnimationDescription.PropertyNameKeyFrames,
                "Key Frames", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new CollectionPropertyType<KeyValuePair<long, T>>(frameType.Name, frameType),
                new CollectionPropertyValue<KeyValuePair<long, T>>(), null);

            bool ParseKeyFrame(string text, out KeyValuePair<long, T> frame)
            {
                frame = default(KeyValuePair<long, T>);
                int separator = text.IndexOf(';');
                if (separator < 0 || !long.TryParse(text.Substring(0, separator), NumberStyles.Integer, CultureInfo.InvariantCulture, out long time) || !valueType.TryParse(text.Substring(separator + 1), out T value))
                {
                    return false;
                }
                frame = new KeyValuePair<long, T>(time, value);
                return true;
            }
        }

        /// <summary>The vector component a vector animation drives.</summary>
        private static ContentObjectPropertyDescriptor Component()
        {
            return new EnumPropertyDescriptor<VectorAnimationComponent>("Component", "Component", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
                new EnumPropertyType<VectorAnimationComponent>("VectorAnimationComponent"), VectorAnimationComponent.X, null);
        }

        /// <summary>The number of components of the animated vector (2 or 3).</summary>
        private static ContentObjectPropertyDescriptor Dimensions()
        {
            return new IntPropertyDescriptor("Dimensions", "Dimensions", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 3, null);
        }
    }
}
