namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect using an intensity effect as white channel.
    /// </summary>
    public interface IIntensityAsWEffect : IRenderEffect
    {
    }
}
