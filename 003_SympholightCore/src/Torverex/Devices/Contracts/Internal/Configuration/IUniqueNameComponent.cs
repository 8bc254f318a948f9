namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// Keeps the names of the devices or busses of one type unique.
    /// </summary>
    public interface IUniqueNameComponent
    {
        /// <summary>
        /// Suggests a name that is not taken yet, made from <paramref name="name"/>; with
        /// <paramref name="register"/> set, the suggested name is taken at once.
        /// </summary>
        string SuggestName(string name, bool register);

        void RegisterNameWithoutCheck(string name);

        void ReleaseName(string name);
    }
}
