using System;
using A;
using SympholightCore.ShowManagement.Persistence.CooperationModel;

namespace SympholightCore.Cooperation.Model
{
    /// <summary>
    /// The affinity of a cooperation device to a device of the show, identified by the system
    /// device's id.
    /// </summary>
    internal sealed class DeviceAffinity : CooperationAffinity<Guid>
    {
        public DeviceAffinity(Guid identifier)
            : base(identifier)
        {
        }

        internal DeviceAffinity(string identifier)
            : base(identifier, Guid.TryParse)
        {
        }

        internal override string GetIdentifierString() => Identifier.ToString();

        internal override bool Matches(string identifier) => Guid.TryParse(identifier, out var id) && id == Identifier;

        internal override bool ReplaceIdentifier(string identifier)
        {
            if (!Guid.TryParse(identifier, out var id))
                return false;
            Identifier = id;
            return true;
        }

        internal override PersistentCooperationAffinity ToPersistent()
        {
            return new PersistentDeviceAffinity { Priority = Priority, Identifier = GetIdentifierString() };
        }
    }
}
