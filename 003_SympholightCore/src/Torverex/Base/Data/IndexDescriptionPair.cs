using System;

namespace Torverex.Base.Data
{
    [Serializable]
    public sealed class IndexDescriptionPair : ValueDescriptionPair
    {
        public IndexDescriptionPair(int index, string name)
            : base(name)
        {
            Index = index;
        }

        public int Index { get; }

        protected override object PairValue => Index;
    }
}
