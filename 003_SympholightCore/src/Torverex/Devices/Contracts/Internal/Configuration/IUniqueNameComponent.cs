namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// Keeps the names of the devices or busses of one type unique.
    /// </summary>
    public interface IUniqueNameComponent
    {
        /// <summary>
        /// Suggests a name that is not taken yet, made from <paramref name="name"/>, and takes it;
        /// with <paramref name="allowFreeNames"/> a number given back is used again.
        /// </summary>
        string SuggestName(string name, bool allowFreeNames = false);

        string ChangeName(string oldName, string newName);

        void RegisterNameWithoutCheck(string name);

        void ReleaseName(string name);
    }
}
