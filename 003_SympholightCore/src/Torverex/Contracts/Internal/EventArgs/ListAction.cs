namespace Torverex.Contracts.Internal.EventArgs
{
    /// <summary>
    /// What happened to a list.
    /// </summary>
    public enum ListAction
    {
        Add,

        /// <summary>
        /// Items came into the list; the same as <see cref="Add"/>.
        /// </summary>
        Insert = Add,

        /// <summary>
        /// The same as <see cref="Add"/>.
        /// </summary>
        ItemAdded = Add,

        /// <summary>
        /// The same as <see cref="Add"/>.
        /// </summary>
        Added = Add,

        Remove,

        /// <summary>
        /// The same as <see cref="Remove"/>.
        /// </summary>
        ItemRemoved = Remove,

        /// <summary>
        /// The same as <see cref="Remove"/>.
        /// </summary>
        Removed = Remove,

        Replace,
        Set,
        Update,
        Clear,
        Reset,

        /// <summary>
        /// The list was filled anew.
        /// </summary>
        Initialized
    }
}
