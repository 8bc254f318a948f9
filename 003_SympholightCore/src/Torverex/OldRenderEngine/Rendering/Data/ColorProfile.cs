// Stand-in for the product's renderer (Torverex.OldRenderEngine): names a colour space of
// fixtures; the colour maths behind it is not rebuilt here.
namespace Torverex.OldRenderEngine.Rendering.Data
{
    /// <summary>
    /// The colour profile of a fixture function.
    /// </summary>
    public sealed class ColorProfile
    {
        public ColorProfile(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
