using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.Model.Scenes
{
    /// <summary>
    /// The class all scenes derive from: the positions and sizes of the device functions a scene
    /// drives, as laid out when it was taken.
    /// </summary>
    public static class ContentScene
    {
        public static readonly ContentObjectPropertyDescriptor<CollectionPropertyValue<Vector3D>, CollectionPropertyValue<Vector3D>> PropertyFunctionPositions =
            new ContentObjectPropertyDescriptor<CollectionPropertyValue<Vector3D>, CollectionPropertyValue<Vector3D>>("FunctionPositions", "Function Positions", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
                new CollectionPropertyType<Vector3D>("CollectionPropertyValueVector3D"), default(CollectionPropertyValue<Vector3D>), null);

        public static readonly ContentObjectPropertyDescriptor<CollectionPropertyValue<Size3D>, CollectionPropertyValue<Size3D>> PropertyFunctionSizes =
            new ContentObjectPropertyDescriptor<CollectionPropertyValue<Size3D>, CollectionPropertyValue<Size3D>>("FunctionSizes", "Function Sizes", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
                new CollectionPropertyType<Size3D>("CollectionPropertyValueSize3D"), default(CollectionPropertyValue<Size3D>), null);

        public static readonly ContentClass Class = new ContentClass("ContentScene", "Scene", "The devices and channels an effect drives.",
            new ContentObjectPropertyDescriptor[] { PropertyFunctionPositions, PropertyFunctionSizes }, null);
    }
}
