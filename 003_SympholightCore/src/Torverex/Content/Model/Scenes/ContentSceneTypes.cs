using Torverex.Content.Model;

namespace Torverex.Content.Model.Scenes
{
    /// <summary>
    /// The scenes: which devices and channels an effect drives, for colour, intensity and RGBW.
    /// </summary>
    public static class ContentSceneTypes
    {
        public static readonly ContentClass Class = new ContentClass("ContentScene", "Scene", "The devices and channels an effect drives.", null, null);

        public static readonly ContentClass ColorClass = new ContentClass("ColorScene", "Colour Scene", "The colour channels an effect drives.", Class, null, null);

        public static readonly ContentClass IntensityClass = new ContentClass("IntensityScene", "Intensity Scene", "The intensity channels an effect drives.", Class, null, null);

        public static readonly ContentClass RgbwClass = new ContentClass("RgbwScene", "RGBW Scene", "The RGBW channels an effect drives.", Class, null, null);

        public static readonly ContentObjectType ColorType = new ContentObjectType("ColorScene", "ColorScene", ColorClass);

        public static readonly ContentObjectType IntensityType = new ContentObjectType("IntensityScene", "IntensityScene", IntensityClass);

        public static readonly ContentObjectType RgbwType = new ContentObjectType("RgbwScene", "RgbwScene", RgbwClass);
    }
}
