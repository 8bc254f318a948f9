using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.Model.Scenes
{
    /// <summary>
    /// The scenes: which devices and channels an effect drives, for colour, intensity and RGBW.
    /// </summary>
    public static class ContentSceneTypes
    {
        public static readonly ContentClass Class = ContentScene.Class;

        public static readonly ContentClass ColorClass = new ContentClass("ColorScene", "Colour Scene", "The colour channels an effect drives.", Class, new ContentObjectPropertyDescriptor[] { ValuesProperty<ProPhotoColor>("CollectionPropertyValueProPhotoColor") }, null);

        public static readonly ContentClass IntensityClass = new ContentClass("IntensityScene", "Intensity Scene", "The intensity channels an effect drives.", Class, new ContentObjectPropertyDescriptor[] { ValuesProperty<HdrIntensity>("CollectionPropertyValueHdrIntensity") }, null);

        public static readonly ContentClass RgbwClass = new ContentClass("RgbwScene", "RGBW Scene", "The RGBW channels an effect drives.", Class, new ContentObjectPropertyDescriptor[] { ValuesProperty<RgbwColor>("CollectionPropertyValueRgbwColor") }, null);

        public static readonly ContentObjectType ColorType = new ContentObjectType("ColorScene", "ColorScene", ColorClass);

        public static readonly ContentObjectType IntensityType = new ContentObjectType("IntensityScene", "IntensityScene", IntensityClass);

        public static readonly ContentObjectType RgbwType = new ContentObjectType("RgbwScene", "RgbwScene", RgbwClass);

        /// <summary>
        /// The value of each device function of the scene, in the order of its layout group; a new
        /// scene has none.
        /// </summary>
        private static ContentObjectPropertyDescriptor<CollectionPropertyValue<T>, CollectionPropertyValue<T>> ValuesProperty<T>(string typeName)
        {
            return new ContentObjectPropertyDescriptor<CollectionPropertyValue<T>, CollectionPropertyValue<T>>(SceneEffectTypes.ElementsProperty, "Values",
                ContentObjectPropertyAccess.InspectableForReadingAndWriting, new CollectionPropertyType<T>(typeName), new CollectionPropertyValue<T>(), null);
        }
    }
}
