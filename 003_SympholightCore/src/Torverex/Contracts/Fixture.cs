// Stand-in for the product's renderer (the new engine's data): a fixture as the new engine's
// repository keeps it; the new engine itself is not part of this tree.
using System;

namespace Torverex.Contracts
{
    /// <summary>
    /// A fixture entry of the new engine's repository.
    /// </summary>
    public sealed class Fixture
    {
        public Fixture(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }
}
