using System;

namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// A copy of a DALI line's id and name, as handed out by the DALI access provider.
    /// </summary>
    public class DaliLine : ILine
    {
        public DaliLine(Guid id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public Guid Id { get; }

        public string DisplayName { get; }
    }
}
