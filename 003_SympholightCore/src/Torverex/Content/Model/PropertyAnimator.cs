namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of content objects whose properties can be animated.
    /// </summary>
    public static class PropertyAnimator
    {
        public static readonly ObjectRefCollectionPropertyDescriptor PropertyAnimations = new ObjectRefCollectionPropertyDescriptor("PropertyAnimations", "Property Animations",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead,
            BaseContentClass.Class, "The animations of the object's properties.");

        public static readonly ContentClass Class = new ContentClass("PropertyAnimator", "Property Animator", "An object whose properties can be animated.",
            new ContentObjectPropertyDescriptor[] { PropertyAnimations }, null);
    }
}
