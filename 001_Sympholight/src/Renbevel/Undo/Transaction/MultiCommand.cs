using System.Collections.Generic;
using log4net;

namespace Renbevel.Undo.Transaction
{
    /// <summary>
    /// Groups the commands of one transaction into a single undo entry. Commands are executed in
    /// list order and undone in reverse order.
    /// </summary>
    public class MultiCommand : List<ICommand>, IMultiCommand
    {
        private readonly string redoDescription;
        private readonly string undoDescription;
        private readonly log4net.ILog log;
        private bool isDelayed;
        private bool alreadyExecutedOnce;
        private bool allowToMergeWithPrevious;

        /// <summary>
        /// Initializes a new instance of the MultiCommand class.
        /// </summary>
        public MultiCommand(string undoDescription, string redoDescription)
        {
            this.log = log4net.LogManager.GetLogger("GUI");
            this.undoDescription = undoDescription;
            this.redoDescription = redoDescription;

            // note that it is not the responsibility of this command to check for its sub commands
            // its external and they already handle that

            this.IsDelayed = false;

            SetFocus = null;
        }

        public bool IsDelayed
        {
            get { return isDelayed; }
            set { isDelayed = value; }
        }

        public bool AlreadyExecutedOnce
        {
            get { return alreadyExecutedOnce; }
            private set { alreadyExecutedOnce = value; }
        }

        /// <summary>
        /// Focus comes from the first contained command, and assignments are ignored.
        /// </summary>
        public CommandManager.FocusDelegate SetFocus
        {
            get
            {
                if (this.Count > 0)
                    return this[0].SetFocus;
                else
                    return null;
            }
            set { }
        }

        public void Execute()
        {
            // Unless delayed, the first Execute call only sets the flag and does nothing else.
            // Commands are actually run from the second call on, for example by a later redo. This
            // assumes they already took effect when they were recorded.
            if (!this.IsDelayed)
            {
                this.IsDelayed = true;
                return;
            }

            // should never be null a this point
            foreach (ICommand command in this)
            {
                command.Execute();
            }

            AlreadyExecutedOnce = true;
        }

        public void UnExecute()
        {
            // The list is reversed on a copy, so undo walks the commands backward without changing
            // the stored order.
            List<ICommand> copy = new List<ICommand>(this);
            copy.Reverse();

            // should never be null a this point
            foreach (ICommand command in copy)
            {
                command.UnExecute();
            }
        }

        public bool CanExecute()
        {
            // Only the first command is checked for execute, and only the last one for undo. An
            // empty group reports true for both.
            return (this.Count > 0) ? this[0].CanExecute() : true;
        }

        public bool CanUnExecute()
        {
            return (this.Count > 0) ? this[this.Count - 1].CanUnExecute() : true;
        }

        public bool TryToMerge(ICommand followingCommand)
        {
            return false;
        }

        public bool AllowToMergeWithPrevious
        {
            get { return allowToMergeWithPrevious; }
            set { allowToMergeWithPrevious = value; }
        }

        public string GetUndoDescription()
        {
            return this.undoDescription;
        }

        public string GetRedoDescription()
        {
            return this.redoDescription;
        }
    }
}
