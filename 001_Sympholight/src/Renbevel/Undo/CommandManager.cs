/*
 * Routes commands into an undo buffer. Each command is either executed at once or collected into
 * an open transaction, which runs as one MultiCommand when its outermost handle is committed.
 * RecordCommand is the entry point. Nested CreateTransaction calls share one Transaction and push
 * integer handles on a stack, so commits must come in reverse order of creation.
 * RollBackTransaction marks the shared transaction aborted, and the outer commit then discards it.
 * CurrentCommand is set while a command, undo or redo runs, so recording during that time throws;
 * the ThreadSafe variants route calls through the ISynchronizationTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RenbevelCore.AppConfiguration;
using Renbevel.Undo.Transaction;

namespace Renbevel.Undo
{
    /// <summary>
    /// TransactionContext is not Thread-Safe (Shared Data)
    /// </summary>
    public class CommandManager
    {
        /// <summary>
        /// The single open transaction shared by every nested handle; null when no transaction is
        /// open.
        /// </summary>
        private ITransaction transactionContext;
        /// <summary>
        /// Source of handle numbers, only ever incremented, so handles are 0, 1, 2 and so on, and
        /// none is reused within one manager.
        /// </summary>
        private int transactionHandleCount;

        /// <summary>
        /// Open handles in nesting order; only the top one may be committed or rolled back.
        /// </summary>
        private readonly Stack<int> transactionHandleStack = new Stack<int>();
        /// <summary>
        /// Serializes ExecuteNewCommand so two threads cannot execute a command at the same time.
        /// </summary>
        private readonly object globalCommittingLock = new object();
        private readonly ISynchronizationTarget synchronizationTarget;
        private ICommand currentCommand;
        /// <summary>
        /// When true, RecordCommand runs an executable command directly and the buffer never sees
        /// it, even while a transaction is open.
        /// </summary>
        private bool executeImmediatelyWithoutRecording;
        private IUndoBuffer undoBuffer;

        public delegate void InvokeDelegateHandle(int handle);
        public delegate void InvokeDelegateCommand(ICommand existingCommand);
        public delegate void FocusDelegate();

        /// <summary>
        /// Assigning through the Buffer property, rather than the field, hooks the buffer's Changed
        /// event to CollectionChanged.
        /// </summary>
        public CommandManager(ISynchronizationTarget synchronizationTarget)
        {
            this.Buffer = new UndoBuffer();
            this.synchronizationTarget = synchronizationTarget;
        }

        /// <summary>
        ///     Occurs when the collection changes
        /// </summary>
        public event EventHandler CollectionChanged;

        /// <summary>
        /// Re-raises the buffer's event with this manager as sender, so listeners never see the
        /// buffer itself.
        /// </summary>
        protected void RaiseUndoBufferChanged(object sender, EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gets the current command
        /// </summary>
        public ICommand CurrentCommand
        {
            get { return currentCommand; }
            internal set { currentCommand = value; }
        }

        /// <summary>
        /// Gets if a command is currently being executed.
        /// </summary>
        public bool CommandIsExecuting
        {
            get { return (CurrentCommand != null); }
        }

        public bool ExecuteImmediatelyWithoutRecording
        {
            get { return executeImmediatelyWithoutRecording; }
            set { executeImmediatelyWithoutRecording = value; }
        }


        /// <summary>
        /// Post-increment returns the old value, so the first handle is 0 and -1 is never handed
        /// out; GetCurrentTransactionHandle relies on that.
        /// </summary>
        private int NewTransactionHandle()
        {
            return transactionHandleCount++;
        }

        /// <summary>
        /// Records a command that already executed and stores it into the undo/command buffer. This will store all commands, even if already executed.
        /// Note that some commands will merge with previous commands to avoid that a new command is created for each executed action (like moving an object).
        /// 
        /// If inside a transaction, all commands are merged together into one command.
        /// </summary>
        /// <param name="existingCommand">
        ///     The command to record
        /// </param>
        public void RecordCommand(ICommand existingCommand)
        {
            if (existingCommand == null)
                throw new ArgumentNullException("existingCommand", "That's not a command you'veATE!");

            // Rejects recording from inside a running command, undo or redo, because
            // CurrentCommand is still set then.
            CheckCommandIsNotCurrentlyExecuting(existingCommand);

            // If CanExecute returns false, the flag is ignored and the command goes through normal
            // recording below.
            if (ExecuteImmediatelyWithoutRecording && existingCommand.CanExecute())
            {
                existingCommand.Execute();
                return;
            }

            // Without a transaction the command runs now; inside one it is only appended and runs
            // when the outermost handle is committed.
            if (transactionContext == null)
            {
                ExecuteNewCommand(existingCommand);
            }
            else
            {
                transactionContext.AccumulatingCommand.Add(existingCommand);
            }
        }

        public void RecordCommandThreadSafeAsynchronous(ICommand existingCommand)
        {
            // Whether this runs now or later on another thread depends on the synchronization
            // target.
            this.synchronizationTarget.ExecuteSynchronized(() =>
                {
                    this.RecordCommand(existingCommand);
                });
        }

        private void CheckCommandIsNotCurrentlyExecuting(ICommand command)
        {
            // Built only for the exception message; a null command gives an empty string.
            string s = (command != null) ? command.ToString() : "";

            if (CurrentCommand != null)
            {
                throw new InvalidOperationException("Could not execute command: " +
                    string.Format("CurrentlyExecuting = {0}", CurrentCommand) +
                    string.Format("ToBeExecuted = {0}", s) +
                    "You are trying to call CommandManager.ExecuteCommand() while a command is already being executed. " +
                    string.Format("Make sure you do not update the Model in your command's Redo() or Do() methods. (ExecuteCommand calls both methods implicitly). Command = {0}", command?.GetType().Name));
            }
        }

        private void ExecuteNewCommand(ICommand existingCommand)
        {
            // Checked again here because CommitTransaction calls this directly, bypassing
            // RecordCommand.
            CheckCommandIsNotCurrentlyExecuting(existingCommand);

            // we must lock to prevent the command from being executed
            // by two threads simultaniously
            lock (globalCommittingLock)
            {
                // While set, any RecordCommand, Undo or Redo made by the running command throws.
                this.CurrentCommand = existingCommand;

                try
                {
                    if (this.Buffer.TryAddCommand(existingCommand))
                    {
                        // recorded in the undo buffer, so it is executed by redoing it
                        this.Buffer.Redo();
                    }
                    else
                    {
                        // Commands the buffer does not accept are still executed, but a false
                        // CanExecute is an error here rather than a silent skip.
                        if (!this.CurrentCommand.CanExecute())
                            throw new InvalidOperationException("Could not 'Do' command because CanExecute() returned false.");
                        this.CurrentCommand.Execute();
                    }
                }
                finally
                {
                    // Cleared in finally so an exception from the command does not leave the
                    // manager blocked for later calls.
                    this.CurrentCommand = null;
                }
            }
        }

        public int CreateTransaction(string undoDescription, string redoDescription)
        {
            int handle = NewTransactionHandle();

            // Only the outermost call creates a Transaction, so its descriptions apply. For
            // example, Create gives 0 and a new transaction; a nested Create gives 1 on the same
            // transaction, and its descriptions are dropped.
            if (this.transactionContext == null)
            {
                transactionContext = new Transaction.Transaction(undoDescription, redoDescription);
            }
            this.transactionHandleStack.Push(handle);
            return handle;
        }

        public void CommitTransaction(int handle)
        {
            if (transactionHandleStack.Count == 0)
                throw new InvalidOperationException("A CommitTransaction() call must be surrounded by calls to CreateTransaction() and CommitTransaction()");

            var peek = this.transactionHandleStack.Peek();

            // Commits must mirror creation: with handles 0 and 1 open, 1 must be committed before
            // 0.
            if (peek != handle)
            {
                throw new InvalidOperationException(string.Format(
                                                        "CommitTransaction({0}) failed, expecting handle {1} because it's the oldest transaction still housed in the stack.",
                                                        peek, handle));
            }

            this.transactionHandleStack.Pop();

            // Committing an inner handle only pops it; nothing runs until the last handle is
            // popped.
            if (this.transactionHandleStack.Count == 0)
            {
                if (transactionContext != null)
                {
                    // some threads might be blocked inside the GlobalCommittingLock at this point so we are
                    // reevaluating whether we can continue or not
                    if (!this.transactionContext.Aborted && this.transactionContext.AccumulatingCommand.Count > 0)
                    {
                        try
                        {
                            // The MultiCommand runs as one buffer entry, so a single Undo reverts
                            // every command recorded in the transaction.
                            this.ExecuteNewCommand(this.transactionContext.AccumulatingCommand);
                        }
                        finally
                        {
                            // Cleared even if execution throws, so the next CreateTransaction
                            // starts a new transaction.
                            this.transactionContext = null;
                        }
                    }
                    else
                    {
                        if (this.transactionContext.AccumulatingCommand.Count <= 0)
                            this.transactionContext = null;
                        // An aborted or empty transaction is dropped without executing anything.
                        this.transactionContext = null;
                    }
                }
                else
                {
                    // Thrown when the last handle is popped but no transaction exists to run.
                    throw new ArgumentException("handle must have been created with CreateTransaction()");
                }
            }
        }

        public void CommitTransactionThreadSafe(int handle)
        {
            this.synchronizationTarget.ExecuteSynchronized(() =>
                {
                    this.CommitTransaction(handle);
                });
        }

        /// <summary>
        /// Does nothing unless a transaction exists and the handle is on top. For example, Create
        /// 0, Create 1, RollBack 1 marks the transaction aborted, and the later Commit 0 discards
        /// it.
        /// </summary>
        public void RollBackTransaction(int handle)
        {
            if (this.transactionContext != null && this.transactionHandleStack.Peek() == handle)
            {
                this.transactionHandleStack.Pop();

                this.transactionContext.Aborted = true;

                if (this.transactionHandleStack.Count == 0)
                {
                    // Only rolling back the outermost handle removes the transaction; after an
                    // inner rollback, commands keep accumulating into the aborted transaction.
                    this.transactionContext = null;
                }
            }
        }

        public void Undo()
        {
            if (!this.CanUndo)
                return;

            if (CommandIsExecuting)
                throw new InvalidOperationException("Cannot Undo while another command is being executed.");

            // Marks the command being undone as current, so recording from inside its undo throws.
            this.CurrentCommand = this.Buffer.CurrentNode.PreviousCommand;
            try
            {
                this.Buffer.Undo();
            }
            finally
            {
                this.CurrentCommand = null;
            }
        }

        public void Redo()
        {
            if (!this.CanRedo)
                return;

            if (CommandIsExecuting)
                throw new InvalidOperationException("Cannot Redo while another command is being executed: " +
                    string.Format("CurrentlyExecuting = {0}", CurrentCommand));

            // Same guard as Undo, but for the command about to be redone.
            this.CurrentCommand = this.Buffer.CurrentNode.NextCommand;
            try
            {
                this.Buffer.Redo();
            }
            finally
            {
                this.CurrentCommand = null;
            }
        }

        public bool CanUndo
        {
            get
            {
                // False while any command runs, so Undo and Redo return quietly instead of running
                // nested.
                return this.Buffer.CanUndo && (CommandIsExecuting == false);
            }
        }

        public bool CanRedo
        {
            get
            {
                return this.Buffer.CanRedo && (CommandIsExecuting == false);
            }
        }

        public void Clear()
        {
            this.Buffer.Clear();
            // Also resets CurrentCommand, so a later command is not rejected as re-entrant.
            this.CurrentCommand = null;
        }

        public IEnumerable<ICommand> EnumUndoableCommands()
        {
            return this.Buffer.GetUndoStack();
        }

        /// <summary>
        /// The setter moves the Changed subscription from the old buffer to the new one, so events
        /// come only from the current buffer.
        /// </summary>
        internal IUndoBuffer Buffer
        {
            get
            {
                return this.undoBuffer;
            }
            set
            {
                if (this.undoBuffer != null)
                {
                    this.undoBuffer.Changed -= this.RaiseUndoBufferChanged;
                }
                this.undoBuffer = value;
                if (this.undoBuffer != null)
                {
                    this.undoBuffer.Changed += this.RaiseUndoBufferChanged;
                }
            }
        }

        public bool HasRecordingTransaction()
        {
            // True from the outermost CreateTransaction until its commit or outermost rollback.
            return (this.transactionContext != null);
        }

        public int GetCurrentTransactionHandle()
        {
            // Returns the innermost open handle, or -1 when none is open; real handles are never
            // negative.
            if (this.transactionHandleStack.Count > 0) return this.transactionHandleStack.Peek();


            return -1;
        }
    }
}
