namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a blend method of RGBW effects.
    /// </summary>
    public interface IRgbwBlendMode : IRuntimeContentObject
    {
    }
}
