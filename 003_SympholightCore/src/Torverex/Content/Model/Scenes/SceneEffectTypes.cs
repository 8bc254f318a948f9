using Torverex.Content.Model;

namespace Torverex.Content.Model.Scenes
{
    /// <summary>
    /// The effects playing a scene, for colour, intensity and RGBW.
    /// </summary>
    public static class SceneEffectTypes
    {
        /// <summary>
        /// The property of a scene holding the value of each of its functions; scripts read it as
        /// the scene's Values.
        /// </summary>
        public const string ElementsProperty = "Values";

        public static readonly ContentClass Class = new ContentClass("SceneEffect", "Scene Effect", "An effect playing a scene.", RenderEffect.Class, new ContentObjectPropertyDescriptor[] { SceneEffect.PropertyScene }, null);

        public static readonly ContentObjectType ColorType = new ContentObjectType("ColorSceneEffect", "ColorSceneEffect", new ContentClass("ColorSceneEffect", "ColorSceneEffect", "A colour effect playing a scene.", Class, null, null));

        public static readonly ContentObjectType IntensityType = new ContentObjectType("IntensitySceneEffect", "IntensitySceneEffect", new ContentClass("IntensitySceneEffect", "IntensitySceneEffect", "An intensity effect playing a scene.", Class, null, null));

        public static readonly ContentObjectType RgbwType = new ContentObjectType("RgbwSceneEffect", "RgbwSceneEffect", new ContentClass("RgbwSceneEffect", "RgbwSceneEffect", "An RGBW effect playing a scene.", Class, null, null));
    }
}
