using System;

namespace Torverex.Base.Data
{
    [Serializable]
    public sealed class GuidDescriptionPair : ValueDescriptionPair
    {
        public GuidDescriptionPair(Guid id, string name)
            : base(name)
        {
            Id = id;
        }

        public Guid Id { get; }

        protected override object PairValue => Id;
    }
}
