namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D colour effect changing the output of other effects.
    /// </summary>
    public interface IColor3DTransformEffect : IColor3DEffect, ITransformEffect
    {
    }
}
