using System.Collections.Generic;
using Torverex.Contracts.Content;

namespace Torverex.Contracts.Providers
{
    /// <summary>
    /// The running content of the loaded project: its sequences, mutex groups and grand master.
    /// </summary>
    public interface IRuntimeContentProvider
    {
        /// <summary>
        /// The master brightness, from 0 to 100.
        /// </summary>
        float GrandMaster { get; set; }

        IEnumerable<ISequence> Sequences { get; }

        IEnumerable<IMutexGroup> MutexGroups { get; }

        /// <summary>
        /// The sequence with this identifier or name; null when there is none.
        /// </summary>
        ISequence GetSequence(string sequenceIdentifier);

        /// <summary>
        /// Null when there is no mutex group with this id.
        /// </summary>
        IMutexGroup GetMutexGroup(int mutexGroupId);
    }
}
