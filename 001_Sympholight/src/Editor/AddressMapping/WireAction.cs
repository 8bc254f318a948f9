namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// What a <see cref="WireEventArgs"/> announces: wires added to or removed from the wire model,
    /// or new addresses of the devices on the wires.
    /// </summary>
    public enum WireAction
    {
        Changed,
        ValueUpdated,
    }
}
