namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D colour effect.
    /// </summary>
    public interface IColor3DEffect : IEffect
    {
    }
}
