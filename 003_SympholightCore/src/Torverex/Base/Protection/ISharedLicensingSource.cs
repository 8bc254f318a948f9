namespace Torverex.Base.Protection
{
    /// <summary>
    /// An instance that holds a licence shared by another instance (or asks for one).
    /// </summary>
    public interface ISharedLicensingSource
    {
        string Name { get; }
    }
}
