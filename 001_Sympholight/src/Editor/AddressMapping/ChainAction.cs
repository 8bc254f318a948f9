namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// What happened to the chains of a <see cref="ChainEventArgs"/>.
    /// </summary>
    public enum ChainAction
    {
        Added,
        Removed,
        Updated,
        Reset
    }
}
