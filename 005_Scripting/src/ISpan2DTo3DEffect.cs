namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect spreading a 2D effect through space.
    /// </summary>
    public interface ISpan2DTo3DEffect : IRenderEffect
    {
    }
}
