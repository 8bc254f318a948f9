namespace Sympholight.Common.Singleton
{
    /// <summary>
    /// SingleInstanceModes
    /// </summary>
    public enum SingleInstanceModes
    {
        /// <summary>
        /// Invalid
        /// </summary>
        NotInited,

        /// <summary>
        /// Only one instance per user
        /// </summary>
        ForEveryUser,

        /// <summary>
        /// Only one instance per system
        /// </summary>
        OnlyOnePerSystem
    }
}
