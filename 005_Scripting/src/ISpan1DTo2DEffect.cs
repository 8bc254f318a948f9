namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect spreading a 1D effect over a plane.
    /// </summary>
    public interface ISpan1DTo2DEffect : IRenderEffect
    {
    }
}
