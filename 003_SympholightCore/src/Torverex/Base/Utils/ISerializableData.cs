namespace Torverex.Base.Utils
{
    /// <summary>
    /// A value kept as text; the implementing class takes the text back in a constructor.
    /// </summary>
    public interface ISerializableData
    {
        string Serialize();
    }
}
