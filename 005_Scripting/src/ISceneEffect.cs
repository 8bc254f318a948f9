namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect playing a scene.
    /// </summary>
    public interface ISceneEffect : IRenderEffect
    {
    }
}
