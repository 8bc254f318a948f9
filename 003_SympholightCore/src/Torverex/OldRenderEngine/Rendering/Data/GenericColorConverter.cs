// Stand-in for the product's renderer (Torverex.OldRenderEngine): a colour as the three DMX
// slots of a fixture of the given profile; the profile's colour maths is not rebuilt here.
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Rendering.Data
{
    public sealed class GenericColorConverter : IConverter<ProPhotoColor>
    {
        public GenericColorConverter(ColorProfile profile)
        {
            Profile = profile;
        }

        public ColorProfile Profile { get; }

        public int SlotCount => 3;

        public void Convert(ProPhotoColor value, byte[] slots, int offset)
        {
            DmxRgbColorConverter.Instance.Convert(value, slots, offset);
        }
    }
}
