using System;
using Torverex.DistributedData;

namespace Torverex.Sympholight.EDmx
{
    /// <summary>
    /// The mapping of one network DMX universe (Art-Net or sACN) to a DMX universe of the show.
    /// </summary>
    public abstract class EDmxUniverseSympholight : DistributedObject
    {
        protected EDmxUniverseSympholight(DistributedRepository owner, string type, string identifier)
            : base(owner, type, identifier)
        {
            UniverseId = RegisterProperty(nameof(UniverseId), 0);
            SympholightUniverse = RegisterProperty(nameof(SympholightUniverse), Guid.Empty);
            UnicastIp = RegisterProperty(nameof(UnicastIp), 0u);
            UseCredit = RegisterProperty(nameof(UseCredit), false);
        }

        /// <summary>
        /// The number of the universe on the network.
        /// </summary>
        public IDistributedObjectProperty<int> UniverseId { get; }

        /// <summary>
        /// The ID of the DMX universe of the show that is sent to or received from it.
        /// </summary>
        public IDistributedObjectProperty<Guid> SympholightUniverse { get; }

        /// <summary>
        /// The unicast destination as IPv4 address (as IPAddress keeps it); 0 sends to all.
        /// </summary>
        public IDistributedObjectProperty<uint> UnicastIp { get; }

        public IDistributedObjectProperty<bool> UseCredit { get; }

        /// <summary>
        /// Whether a credit of the licence covers the universe. The credits come with the licence
        /// (<see cref="CreditManager.ExistingCredits"/>); this machine has no dongle, so none does.
        /// </summary>
        public bool HasCredit => false;

        protected override bool RequestTypeChange(string newType)
        {
            return false;
        }
    }
}
