/*
 * Pairs an RDM parameter id with a display name and an optional index, compares instances by all
 * three, and turns them into text and back. ToString writes the name with the byte-swapped id in
 * hex. TryParse finds the hex id, with an index if one follows it, swaps the bytes back to get the
 * enum value and takes the text before the id as the name.
 */
using Torverex.Base.Data;
using Torverex.Devices.Rdm.Enum;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Text.RegularExpressions;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Base.Utils;

namespace SympholightCore.Workflow.Blocks.Rdm
{
    internal sealed class RdmBlockParameterId : IEquatable<RdmBlockParameterId>
    {
        private readonly RdmParameterId rdmParameterId;
        /// <summary>
        /// Name and index can change after construction, and as both feed Equals and GetHashCode,
        /// changing them changes how the instance compares.
        /// </summary>
        private string displayName;
        private short index;

        internal RdmBlockParameterId(RdmParameterId parameterId, string displayName = null, short index = -1)
        {
            rdmParameterId = parameterId;
            this.DisplayName = displayName;
            this.Index = index;
        }

        /// <summary>
        /// Returned through TryParse's out parameter whenever it fails: id 0, empty name and index
        /// -1, where -1 means no index.
        /// </summary>
        internal static readonly RdmBlockParameterId EmptyInstance = new RdmBlockParameterId((RdmParameterId)0, string.Empty, -1);

        internal RdmParameterId RdmParameterId
        {
            get { return rdmParameterId; }
        }

        internal string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        internal short Index
        {
            get { return index; }
            set { index = value; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var castedObj = obj as RdmBlockParameterId;
            if (!ReferenceEquals(null, castedObj))
            {
                return Equals(castedObj);
            }
            // A boxed RdmParameterId counts as equal when its value matches, whatever the name and
            // index.
            if (obj is RdmParameterId)
            {
                return RdmParameterId.Equals((RdmParameterId)obj);
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Combines the three fields that Equals compares, so equal instances hash alike.
            return ((int)RdmParameterId * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0) ^ Index;
        }

        public static bool operator ==(RdmBlockParameterId left, RdmBlockParameterId right)
        {
            // The static object.Equals treats two nulls as equal and otherwise calls the override,
            // so == handles null on either side.
            return Equals(left, right);
        }

        public static bool operator !=(RdmBlockParameterId left, RdmBlockParameterId right)
        {
            return !Equals(left, right);
        }

        public bool Equals(RdmBlockParameterId other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return RdmParameterId == other.RdmParameterId && string.Equals(DisplayName, other.DisplayName) && other.Index == Index;
        }

        public override string ToString()
        {
            var id = (ushort)RdmParameterId;

            var indexIfAny = (Index >= 0
                ? string.Format(":{0}", Index)
                : string.Empty);

            // The id is shown byte-swapped, as TryParse swaps it back, and an index follows it
            // after a colon, the form TryParse reads, so a string produced here parses to the same
            // id and index, e.g. "Identify Device (0x0010)" or "Sensor Value (0x0102:3)".
            return string.Format("{0} (0x{1:X4}{2})", this.DisplayName, id.ReverseBytes(), indexIfAny);

        }

        public static bool TryParse(string stringValue, out RdmBlockParameterId outputValue)
        {
            outputValue = EmptyInstance;
            short index = -1;
            var address = string.Empty;

            if (string.IsNullOrEmpty(stringValue))
            {
                return false;
            }

            // Tried first to capture an index written after the id; "Sensor Value (0x0102:3)"
            // gives address "0102" and index 3.
            var indexRegex = Regex.Match(stringValue, @"(0x|0X)([a-fA-F0-9]{4}):[0-9]+"); //select a string like "0X1234:9223 Boot Softwire Version", where 1234 is a Hex sequence and '9223' is the index
            
            if (indexRegex.Success)
            {
                var start = indexRegex.Value.IndexOfAny(new[] { 'x', 'X' }) + 1;
                var end = indexRegex.Value.IndexOf(':');
                var length = end - start;
                address = indexRegex.Value.Substring(start, length);

                var indexString = indexRegex.Value.Substring(indexRegex.Value.IndexOf(':') + 1);
                // An index beyond the short range, such as ":40000", fails the whole parse.
                if (!short.TryParse(indexString, out index))
                {
                    return false;
                }
            }

            // Run even when the indexed form matched, since its match text also marks where the
            // name ends.
            var regex = Regex.Match(stringValue, @"(0x|0X)([a-fA-F0-9]{4})"); //select a string like ("0X1234" where "1234 is a Hex sequence
            if (regex.Success && address == string.Empty)
            {
                address = regex.Value.Substring(regex.Value.IndexOfAny(new[] { 'x', 'X' }) + 1);
            }

            if (address == string.Empty)
            {
                return false;
            }

            var hexValue = ushort.Parse(address, System.Globalization.NumberStyles.HexNumber);

            
            //Look for a value like "Identify Device" = "0x1000 Identify Device".
            if (!ushort.TryParse(hexValue.ToString(), out ushort value))
            {
                return false;
            }
            // Four hex digits always parse to a ushort, and their bytes are swapped back here. So
            // "1234" becomes 0x3412 and the string "13330" is parsed, which Enum.TryParse accepts
            // even when no member has that value.
            if (!Enum.TryParse(value.ReverseBytes().ToString(), out RdmParameterId parameterId))
            {
                return false;
            }

            var displayName = string.Empty;
            // The name is the text before the id minus the one character just before it, such as
            // "(", then trimmed; a string that starts with the id gives no name.
            var endNameIndex = stringValue.IndexOf(regex.Value, StringComparison.InvariantCulture);
            if (endNameIndex > 0)
            {
                displayName = stringValue.Substring(0, endNameIndex - 1).Trim();
            }

            // In that case the enum member name is used, with " [3]" added for index 3.
            if (displayName == string.Empty)
            {
                var endString = index >= 0 ? string.Format(" [{0}]", index) : string.Empty;
                displayName = Enum.GetName(typeof(RdmParameterId), parameterId) + endString;
            }

            outputValue = new RdmBlockParameterId(parameterId, displayName, index);

            return true;
        }
    }
}
