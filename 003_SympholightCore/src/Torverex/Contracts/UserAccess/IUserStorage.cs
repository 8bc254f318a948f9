namespace Torverex.Contracts.UserAccess
{
    /// <summary>
    /// The folders of the user storage.
    /// </summary>
    public interface IUserStorage
    {
        /// <summary>
        /// The full path of the folder for the location; the folder exists.
        /// </summary>
        string GetPath(UserLocation location);
    }
}
