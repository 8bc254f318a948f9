using Torverex.Content.Model;

namespace Torverex.Content.Model.Animation
{
    /// <summary>
    /// The animation of one property of an object: the object, the property's identifier, the
    /// animation that drives it and whether it runs.
    /// </summary>
    public static class PropertyKeyframing
    {
        public static readonly ObjectRefPropertyDescriptor PropertyTarget = new ObjectRefPropertyDescriptor("Target", "Target",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead,
            BaseContentClass.Class, "The object whose property is animated.");

        public static readonly StringPropertyDescriptor PropertyTargetPropertyId = new StringPropertyDescriptor("PropertyID", "Target Property",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead,
            null, "The identifier of the animated property.");

        public static readonly ObjectRefPropertyDescriptor PropertyAnimationSpec = new ObjectRefPropertyDescriptor("KeyframingSpecification", "Animation",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead,
            BaseContentClass.Class, "The key frame animation that drives the property.");

        public static readonly BoolPropertyDescriptor PropertyIsEnabled = new BoolPropertyDescriptor("IsEnabled", "Enabled",
            ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the animation runs.");

        public static ContentClass Class => KeyFrameAnimationTypes.PropertyKeyframingClass;

        public static ContentObjectType Type => KeyFrameAnimationTypes.PropertyKeyframing;
    }
}
