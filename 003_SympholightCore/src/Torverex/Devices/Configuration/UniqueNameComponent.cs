using System.Collections.Generic;
using System.Globalization;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// The names taken by the devices or busses of one type.
    /// </summary>
    internal sealed class UniqueNameComponent : IUniqueNameComponent
    {
        private readonly HashSet<string> names = new HashSet<string>();

        /// <summary>
        /// Returns <paramref name="name"/> if it is free, else the name followed by the first free
        /// number from 2 on ("Fixture 2", "Fixture 3", ...).
        /// </summary>
        public string SuggestName(string name, bool register)
        {
            var suggestion = name;
            for (var number = 2; names.Contains(suggestion); number++)
                suggestion = name + " " + number.ToString(CultureInfo.InvariantCulture);

            if (register)
                names.Add(suggestion);

            return suggestion;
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
    }
}
