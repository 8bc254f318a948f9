using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using System;
using System.Text.RegularExpressions;

namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    public sealed class RdmDeviceIdWrapper : IEquatable<RdmDeviceIdWrapper>
    {
        readonly RdmIdentifier id;
        string displayName;
        public RdmDeviceIdWrapper(RdmUniqueId id, ushort? subDeviceIndex = null, string displayName = null) : this(new RdmIdentifier(id, subDeviceIndex), displayName) { }
        public RdmDeviceIdWrapper(RdmIdentifier id, string displayName = null) => (this.DisplayName, this.id) = (displayName, id);

        public static readonly RdmDeviceIdWrapper Empty = new RdmDeviceIdWrapper(RdmIdentifier.Empty, ":NONE:");
        public RdmIdentifier RdmIdentifier => id;
        public string DisplayName { get => this.displayName; set => this.displayName = value; }

        public bool Equals(RdmDeviceIdWrapper other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equality and the hash code use only the identifier; two wrappers with different
            // display names compare equal.
            return id == other.RdmIdentifier;
        }
        public override int GetHashCode() => id.GetHashCode();
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj is RdmDeviceIdWrapper other) return this.Equals(other);
            // Comparing with a bare RdmIdentifier can return true, but RdmIdentifier.Equals will
            // not return true the other way round, so the relation is not symmetric.
            if (obj is RdmIdentifier rdmId) return this.id.Equals(rdmId);
            return false;
        }
        public override string ToString() => string.IsNullOrEmpty(this.DisplayName)
            ? this.RdmIdentifier.ToString()
            : this.DisplayName + string.Format("{0}", this.RdmIdentifier);

        /// <summary>
        /// Try to convert the given string to a RdmDeviceId and its display name.
        /// The identifier is searched from right to left; the text before it is taken as the display name.
        /// </summary>
        public static bool TryParse(string input, out RdmDeviceIdWrapper result)
        {
            // result is Empty, not null, whenever false is returned.
            result = Empty;
            if (string.IsNullOrEmpty(input)) return false;
            // RightToLeft finds the last identifier in the text, so a display name that itself
            // contains braces does not hide the real identifier at the end.
            var match = Regex.Match(input, @"{[a-fA-F0-9]{4}-[a-fA-F0-9]{8}\/\d{1,2}}", RegexOptions.RightToLeft);
            if (!match.Success) return false;
            if (!RdmIdentifier.TryParse(match.Value, out RdmIdentifier id)) return false;
            string displayName = null;
            // The display name is taken from where the match starts, with or without a space
            // before it, so the text ToString writes ("Dimmer 3{…}") gives its name back.
            var index = match.Index;
            if (index != -1)
            {
                // Everything before the identifier is the display name: "Dimmer 3 {…} " gives
                // "Dimmer 3", and an identifier at position 0 gives an empty name.
                displayName = input.Substring(0, index).Trim();
            }
            result = new RdmDeviceIdWrapper(id, displayName);
            return true;
        }
    }
}
