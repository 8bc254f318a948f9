using System;

namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// A DALI line of the show: its id and the name it is shown (and found) by.
    /// </summary>
    public interface ILine
    {
        Guid Id { get; }

        string DisplayName { get; }
    }
}
