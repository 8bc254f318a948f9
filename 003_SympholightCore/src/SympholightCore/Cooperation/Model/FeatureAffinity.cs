using A;
using SympholightCore.ShowManagement.Persistence.CooperationModel;

namespace SympholightCore.Cooperation.Model
{
    /// <summary>
    /// The affinity of a cooperation device to a feature the cooperation manager handles,
    /// identified by the feature's name.
    /// </summary>
    internal sealed class FeatureAffinity : CooperationAffinity<string>
    {
        public FeatureAffinity(string identifier)
            : base(identifier)
        {
        }

        internal override string GetIdentifierString() => Identifier;

        internal override bool Matches(string identifier) => string.Equals(identifier, Identifier, System.StringComparison.Ordinal);

        /// <summary>
        /// Any text, also null or empty, is taken as the feature's name.
        /// </summary>
        internal override bool ReplaceIdentifier(string identifier)
        {
            Identifier = identifier;
            return true;
        }

        internal override PersistentCooperationAffinity ToPersistent()
        {
            return new PersistentFeatureAffinity { Priority = Priority, Identifier = Identifier };
        }
    }
}
