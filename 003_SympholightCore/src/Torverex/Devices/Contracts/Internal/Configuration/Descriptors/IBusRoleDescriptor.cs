namespace Torverex.Devices.Contracts.Internal.Configuration.Descriptors
{
    /// <summary>
    /// Describes a role of a bus type; the name tells the roles of a bus apart.
    /// </summary>
    public interface IBusRoleDescriptor
    {
        string Name { get; }

        /// <summary>
        /// How many bus interfaces the role takes at most.
        /// </summary>
        int Cardinality { get; }
    }
}
