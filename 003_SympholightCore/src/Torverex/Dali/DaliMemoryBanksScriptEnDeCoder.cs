using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Torverex.Dali
{
    /// <summary>
    /// Writes and reads the memory banks of a DALI device as the script the user edits:
    /// <code>
    /// &lt;DaliMemoryBanks&gt;
    ///   &lt;MemoryBank Bank="9"&gt;
    ///     &lt;Assignment Location="0" Value="10" /&gt;
    ///   &lt;/MemoryBank&gt;
    /// &lt;/DaliMemoryBanks&gt;
    /// </code>
    /// </summary>
    public static class DaliMemoryBanksScriptEnDeCoder
    {
        private const string RootElement = "DaliMemoryBanks";
        private const string BankElement = "MemoryBank";
        private const string BankAttribute = "Bank";
        private const string AssignmentElement = "Assignment";
        private const string LocationAttribute = "Location";
        private const string ValueAttribute = "Value";

        public static string MemoryBanksToScript(Dictionary<byte, Dictionary<byte, byte>> memoryBanks)
        {
            var root = new XElement(RootElement);
            foreach (var bank in memoryBanks.OrderBy(b => b.Key))
            {
                root.Add(new XElement(BankElement,
                    new XAttribute(BankAttribute, bank.Key),
                    bank.Value.OrderBy(a => a.Key).Select(a => new XElement(AssignmentElement,
                        new XAttribute(LocationAttribute, a.Key),
                        new XAttribute(ValueAttribute, a.Value)))));
            }

            return root.ToString();
        }

        /// <summary>
        /// False (and no banks) for a script that is not such a document, or whose numbers are not
        /// bytes.
        /// </summary>
        public static bool ScriptToMemoryBanks(string script, out Dictionary<byte, Dictionary<byte, byte>> memoryBanks)
        {
            memoryBanks = null;
            if (string.IsNullOrWhiteSpace(script))
                return false;

            XElement root;
            try
            {
                root = XElement.Parse(script);
            }
            catch (XmlException)
            {
                return false;
            }

            if (root.Name.LocalName != RootElement)
                return false;

            var result = new Dictionary<byte, Dictionary<byte, byte>>();
            foreach (var bank in root.Elements())
            {
                if (bank.Name.LocalName != BankElement || !TryByte(bank.Attribute(BankAttribute), out var bankNo))
                    return false;

                if (!result.TryGetValue(bankNo, out var assignments))
                    result[bankNo] = assignments = new Dictionary<byte, byte>();

                foreach (var assignment in bank.Elements())
                {
                    if (assignment.Name.LocalName != AssignmentElement
                        || !TryByte(assignment.Attribute(LocationAttribute), out var location)
                        || !TryByte(assignment.Attribute(ValueAttribute), out var value))
                        return false;

                    assignments[location] = value;
                }
            }

            memoryBanks = result;
            return true;
        }

        private static bool TryByte(XAttribute attribute, out byte value)
        {
            value = 0;
            return attribute != null && byte.TryParse(attribute.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }
    }
}
