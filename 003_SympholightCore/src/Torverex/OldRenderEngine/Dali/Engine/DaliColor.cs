// Stand-in for the product's renderer (Torverex.OldRenderEngine): the colour of a DALI channel as
// the renderer mixes it, each component from 0 to 1.
namespace Torverex.OldRenderEngine.Dali.Engine
{
    public struct DaliColor
    {
        public float A;

        public float R;

        public float G;

        public float B;
    }
}
