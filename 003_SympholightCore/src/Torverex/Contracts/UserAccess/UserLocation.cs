namespace Torverex.Contracts.UserAccess
{
    /// <summary>
    /// The folders of the user storage that clients may write to.
    /// </summary>
    public enum UserLocation
    {
        Media,
    }
}
