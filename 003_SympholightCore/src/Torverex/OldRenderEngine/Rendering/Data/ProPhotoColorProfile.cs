// Stand-in for the product's renderer (Torverex.OldRenderEngine): the colour space the renderer
// computes in (ProPhoto RGB).
namespace Torverex.OldRenderEngine.Rendering.Data
{
    public static class ProPhotoColorProfile
    {
        public static readonly ColorProfile Profile = new ColorProfile("ProPhoto");
    }
}
