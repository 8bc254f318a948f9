using System;
using System.Collections.Generic;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// Compares strings the way people read them: runs of digits compare by their number, so
    /// "Fixture 2" comes before "Fixture 10"; other characters compare ignoring case. Null sorts
    /// before any string.
    /// </summary>
    public sealed class StringLogicalComparer : IComparer<string>
    {
        public static readonly StringLogicalComparer Default = new StringLogicalComparer();

        int IComparer<string>.Compare(string x, string y) => Compare(x, y);

        public static int Compare(string x, string y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;

                    // Leading zeros do not count for the value; the longer run of significant
                    // digits is the larger number.
                    var numberX = x.Substring(startX, i - startX).TrimStart('0');
                    var numberY = y.Substring(startY, j - startY).TrimStart('0');
                    if (numberX.Length != numberY.Length)
                        return numberX.Length < numberY.Length ? -1 : 1;
                    var byDigits = string.CompareOrdinal(numberX, numberY);
                    if (byDigits != 0)
                        return byDigits < 0 ? -1 : 1;
                    // Equal values: fewer leading zeros first.
                    if (i - startX != j - startY)
                        return (i - startX) < (j - startY) ? -1 : 1;
                    continue;
                }

                var byChar = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                if (byChar != 0)
                    return byChar < 0 ? -1 : 1;
                i++;
                j++;
            }

            // The string with characters left over is the larger one.
            var restX = x.Length - i;
            var restY = y.Length - j;
            if (restX != restY)
                return restX < restY ? -1 : 1;
            return Math.Sign(string.CompareOrdinal(x, y));
        }
    }
}
