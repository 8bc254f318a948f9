/*
 * Carries a ChainAction with lists of new chains and, optionally, old chains as event data for
 * chain changes.
 */
using System.Collections.Generic;

namespace Sympholight.Editor.AddressMapping
{
    public class ChainEventArgs : System.EventArgs
    {
        public IList<IChain> NewChains;
        public IList<IChain> OldChains;
        public ChainAction Action;

        /// <summary>
        /// This constructor leaves OldChains null, so handlers must check it before use.
        /// </summary>
        public ChainEventArgs(ChainAction action, IList<IChain> newChains)
        {
            Action = action;
            NewChains = newChains;
        }

        public ChainEventArgs(ChainAction action, IList<IChain> newChains, IList<IChain> oldChains)
        {
            Action = action;
            NewChains = newChains;
            OldChains = oldChains;
        }
    }
}
