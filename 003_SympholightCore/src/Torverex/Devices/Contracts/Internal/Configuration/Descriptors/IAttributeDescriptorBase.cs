namespace Torverex.Devices.Contracts.Internal.Configuration.Descriptors
{
    /// <summary>
    /// Describes an attribute of the system model; the identifier names it in the show file.
    /// </summary>
    public interface IAttributeDescriptorBase
    {
        string Identifier { get; }

        /// <summary>
        /// The text shown for the attribute.
        /// </summary>
        string Description { get; }
    }
}
