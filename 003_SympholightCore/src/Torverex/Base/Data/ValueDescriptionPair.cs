using System;

namespace Torverex.Base.Data
{
    /// <summary>
    /// A value together with the name shown for it (an entry of a choice). Two pairs are equal
    /// when their values are.
    /// </summary>
    [Serializable]
    public abstract class ValueDescriptionPair
    {
        protected ValueDescriptionPair(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>
        /// While set (the default), two pairs are equal when their values are; otherwise their
        /// names must be equal too.
        /// </summary>
        public bool DoCompareOnlyValue { get; set; } = true;

        protected abstract object PairValue { get; }

        public override bool Equals(object obj)
        {
            return obj is ValueDescriptionPair other && other.GetType() == GetType() && Equals(other.PairValue, PairValue)
                && (DoCompareOnlyValue || Name == other.Name);
        }

        public override int GetHashCode()
        {
            return PairValue?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
