namespace Torverex.Contracts.Internal.EventArgs
{
    /// <summary>
    /// What happened to a list.
    /// </summary>
    public enum ListAction
    {
        Add,
        Insert,
        Remove,
        Replace,
        Set,
        Update,
        Clear,
        Reset
    }
}
