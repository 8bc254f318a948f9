using System;

namespace Renbevel.Undo.Transaction
{
    public class Transaction : ITransaction, IDisposable
    {
        private readonly IMultiCommand accumulatingCommand;
        private bool aborted;

        /// <summary>
        /// Every transaction starts out not aborted, with an empty MultiCommand that holds the
        /// given descriptions. Its commands are only collected until the commit, so it is delayed
        /// and the commit's Execute runs them.
        /// </summary>
        public Transaction(string undoDescription, string redoDescription)
        {
            this.accumulatingCommand = new MultiCommand(undoDescription, redoDescription) { IsDelayed = true };
            this.Aborted = false;
        }

        public IMultiCommand AccumulatingCommand
        {
            get { return accumulatingCommand; }
        }

        public bool Aborted
        {
            get { return aborted; }
            set { aborted = value; }
        }

        public void Dispose()
        {
            // Dispose only empties the accumulated list. Commands are neither undone nor executed.
            if (AccumulatingCommand != null)
                this.AccumulatingCommand.Clear();
        }
    }
}
