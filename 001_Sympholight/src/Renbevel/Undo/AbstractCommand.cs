using System;

namespace Renbevel.Undo
{
    /// <summary>
    /// Base class for undoable commands. ExecuteCount tracks how many net times the command has
    /// been executed versus undone. That count decides whether the Core checks are consulted.
    /// </summary>
    public abstract class AbstractCommand : ICommand
    {
        private readonly log4net.ILog log;
        private CommandManager.FocusDelegate focus;
        private bool allowToMergeWithPrevious;
        private bool alreadyExecutedOnce;
        private int executeCount = 0;

        /// <summary>
        /// Initializes a new instance of the AbstractCommand class.
        /// </summary>
        protected AbstractCommand(CommandManager.FocusDelegate focus)
        {
            this.log = log4net.LogManager.GetLogger("GUI");
            this.allowToMergeWithPrevious = false;
            this.SetFocus = focus;
        }

        /// <summary>
        /// Gets or sets the focus element on the GUI
        /// </summary>
        public CommandManager.FocusDelegate SetFocus
        {
            get { return focus; }
            set { focus = value; }
        }

        /// <summary>
        /// Gets or sets if the command should be merged with a previous command when they both satisfy CanMergeWith and the current transaction
        /// is of type MergingTransaction.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the command should start merging when possible; otherwise, <c>false</c>.
        /// </value>
        public bool AllowToMergeWithPrevious
        {
            get { return allowToMergeWithPrevious; }
            set { allowToMergeWithPrevious = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the command was already executed one time. This is to avoid executing the
        ///     command a second time
        ///     the first time it is recorded in an undo transaction and executed "Immediately".
        /// </summary>
        /// <value>
        ///     <c>true</c> if the command has already been executed one time; otherwise, <c>false</c>.
        /// </value>
        public bool AlreadyExecutedOnce
        {
            get { return alreadyExecutedOnce; }
            private set { alreadyExecutedOnce = value; }
        }

        protected int ExecuteCount
        {
            get { return executeCount; }
            set { executeCount = value; }
        }

        public virtual void Execute()
        {
            // CoreCanExecute is only asked while executeCount is 0. After the first run, Execute
            // always proceeds.
            if (!CanExecute())
                return;

            try
            {
                // An exception from ExecuteCore is logged, and the command is still marked as
                // executed and counted, so a failed execute can still be undone.
                ExecuteCore();
            }
            catch (Exception e)
            {
                log.Error("Failed to execute " + this + ", reason: ", e);
            }
            AlreadyExecutedOnce = true;
            executeCount++;
        }

        public virtual void UnExecute()
        {
            if (!CanUnExecute())
                return;

            try
            {
                UnExecuteCore();
            }
            catch (Exception e)
            {
                // An undo failure is logged, but the count is still decremented, so the command is
                // treated as undone.
                log4net.LogManager.GetLogger("GUI").Error("Failed to undo " + this + ", reason: ", e);
            }
            executeCount--;
        }

        public bool CanExecute()
        {
            // Once the command has run, CanExecute reports true without asking the subclass again.
            if (executeCount == 0)
                return this.CoreCanExecute();
            else
                return true;
        }

        public bool CanUnExecute()
        {
            // With nothing executed (count 0 or lower), CanUnExecute reports true, so UnExecute
            // may drive the count negative.
            if (executeCount > 0)
                return this.CoreCanUnExecute();
            else
                return true; ;
        }

        protected abstract void ExecuteCore();
        protected abstract void UnExecuteCore();

        public virtual bool TryToMerge(ICommand followingCommand)
        {
            return false;
        }

        public virtual string GetUndoDescription()
        {
            return "Undo " + this.GetType();
        }

        public virtual string GetRedoDescription()
        {
            return "Redo " + this.GetType();
        }

        protected virtual bool CoreCanExecute()
        {
            return true;
        }

        protected virtual bool CoreCanUnExecute()
        {
            return true;
        }
    }


}
