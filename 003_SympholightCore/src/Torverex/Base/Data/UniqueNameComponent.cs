using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.Base.Data
{
    /// <summary>
    /// Names kept unique within one set (the devices or busses of one type, sequences, tabs...).
    /// </summary>
    public sealed class UniqueNameComponent : IUniqueNameComponent
    {
        private readonly HashSet<string> names = new HashSet<string>();
        private readonly string baseName;
        private readonly bool createNamesCaseSensitive;
        private readonly bool allowFreeNamesForCasing;

        public UniqueNameComponent()
            : this(string.Empty, ' ')
        {
        }

        /// <summary>
        /// <paramref name="baseName"/> is the name suggested when none is given; a taken name gets
        /// <paramref name="separator"/> and a number. <paramref name="createNamesCaseSensitive"/>
        /// off: a numbered name also avoids the taken names in other casing;
        /// <paramref name="allowFreeNamesForCasing"/> off: so does a wanted name.
        /// </summary>
        public UniqueNameComponent(string baseName, char? separator = null, bool createNamesCaseSensitive = true, bool allowFreeNamesForCasing = true)
        {
            this.baseName = baseName;
            Separator = separator;
            this.createNamesCaseSensitive = createNamesCaseSensitive;
            this.allowFreeNamesForCasing = allowFreeNamesForCasing;
        }

        /// <summary>
        /// Put between a taken name and its number; none when null.
        /// </summary>
        public char? Separator { get; set; }

        /// <summary>
        /// Takes and returns <paramref name="name"/> if it is free, else the name followed by the
        /// separator and a number from 2 on ("Fixture 2", "Fixture 3", ...): with
        /// <paramref name="allowFreeNames"/> the first free number, else one above the highest in use.
        /// </summary>
        public string SuggestName(string name, bool allowFreeNames = false)
        {
            if (string.IsNullOrEmpty(name))
                name = baseName;

            var suggestion = name;
            if (IsTaken(name, !allowFreeNamesForCasing))
            {
                var prefix = name + Separator;
                var number = 2;
                foreach (var taken in allowFreeNames ? Enumerable.Empty<string>() : names)
                {
                    if (taken.StartsWith(prefix, StringComparison.Ordinal) &&
                        int.TryParse(taken.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out var used) && used >= number)
                        number = used + 1;
                }

                while (IsTaken(prefix + number.ToString(CultureInfo.InvariantCulture), !createNamesCaseSensitive))
                    number++;
                suggestion = prefix + number.ToString(CultureInfo.InvariantCulture);
            }

            names.Add(suggestion);
            return suggestion;
        }

        public string GetUniqueName(string name, bool allowFreeNames = false)
        {
            return SuggestName(name, allowFreeNames);
        }

        public string RegisterName(string name)
        {
            return SuggestName(name, true);
        }

        /// <summary>
        /// Gives <paramref name="oldName"/> back and takes <paramref name="newName"/>, made unique.
        /// </summary>
        public string ChangeName(string oldName, string newName)
        {
            ReleaseName(oldName);
            return SuggestName(newName, true);
        }

        public void RegisterNameWithoutCheck(string name)
        {
            if (name != null)
                names.Add(name);
        }

        public void ReleaseName(string name)
        {
            if (name != null)
                names.Remove(name);
        }

        public void Clear()
        {
            names.Clear();
        }

        internal bool Contains(string name)
        {
            return IsTaken(name, !allowFreeNamesForCasing);
        }

        private bool IsTaken(string name, bool ignoreCase)
        {
            return ignoreCase
                ? names.Any(taken => string.Equals(taken, name, StringComparison.OrdinalIgnoreCase))
                : names.Contains(name);
        }
    }
}
