namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a scene: the devices and channels an effect drives.
    /// </summary>
    public interface IContentScene : IRuntimeContentObject
    {
    }
}
