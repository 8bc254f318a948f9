using Torverex.Content.Model;

namespace Torverex.Content.Model.Scenes
{
    /// <summary>
    /// The effects playing a scene (their types are in <see cref="SceneEffectTypes"/>).
    /// </summary>
    public static class SceneEffect
    {
        public const string PropertyNameScene = "Scene";

        /// <summary>
        /// The scene the effect plays.
        /// </summary>
        public static readonly ObjectRefPropertyDescriptor PropertyScene = new ObjectRefPropertyDescriptor(PropertyNameScene, "Scene", ContentObjectPropertyAccess.InspectableForReadingAndWriting, ContentScene.Class, "The scene the effect plays.");

        public static ContentClass Class
        {
            get { return SceneEffectTypes.Class; }
        }
    }
}
