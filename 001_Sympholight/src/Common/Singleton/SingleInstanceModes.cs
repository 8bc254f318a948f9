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
        OnlyOnePerSystem,

        /// <summary>
        /// The mode RegisterSingleInstance() uses: one start signal per assembly.
        /// </summary>
        ActiveWindow,

        /// <summary>
        /// One start signal per user: the user's SID is part of the signal's name.
        /// </summary>
        MachineAndServerSession
    }
}
