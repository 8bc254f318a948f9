using System;

namespace Torverex.Base.Data
{
    [Serializable]
    public sealed class StringDescriptionPair : ValueDescriptionPair
    {
        /// <summary>
        /// A pair that has only a name, no id.
        /// </summary>
        public StringDescriptionPair(string name)
            : this(null, name)
        {
        }

        public StringDescriptionPair(string id, string name)
            : base(name)
        {
            Id = id;
        }

        public string Id { get; set; }

        protected override object PairValue => Id;

        /// <summary>
        /// The pair in the text form its data type stores (see StringDescriptionPairSerializer).
        /// </summary>
        public string ToTextValue() => Serialization.StringDescriptionPairSerializer.Instance.GetTextValue(this);
    }
}
