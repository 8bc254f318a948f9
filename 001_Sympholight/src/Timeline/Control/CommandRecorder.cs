/*
 * Groups timeline commands into one undoable transaction on an ICommandManager and merges commands
 * that can be combined. Callers pair StartTransaction with CommitTransaction or CancelTransaction
 * and pass back the transaction they received. Only the caller that opened the transaction gets a
 * non-null value, so a nested start is ignored. While a transaction is open, RecordCommand
 * forwards each command to the manager unless an earlier command of the same transaction absorbs
 * it. commandCount tracks how many commands were actually recorded, so an empty transaction is
 * rolled back instead of committed.
 */
using System;
using System.Collections.Generic;
using Sympholight.Commands;
using Sympholight.Commands.Transaction;
using log4net;

namespace Sympholight.Timeline.Control
{
    #region CommandRecorder Class

    public class CommandRecorder
    {
        private readonly ILog _logger =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ICommandManager _commandManager;
        /// <summary>
        /// Commands recorded since the transaction started; these are the merge candidates for the
        /// next command.
        /// </summary>
        private readonly List<ICommand> recentCommands = new List<ICommand>();
        private ITransaction _currentTransaction;
        private int commandCount;

        #region CommandRecorder ( ICommandManager manager )

        /// <summary>
        /// Constructs a new instance of the <see cref="CommandRecorder"/> class.
        /// </summary>
        internal CommandRecorder(ICommandManager manager)
        {
            _commandManager = manager;
        }

        #endregion

        #region CommandIsExecuting property

        public bool CommandIsExecuting
        {
            get { return _commandManager.CommandIsExecuting; }
        }

        #endregion

        #region CommitTransaction ()

        /// <summary>
        /// Drops the transaction reference and resets the counters without calling Commit or
        /// Rollback on the transaction.
        /// </summary>
        internal void CommitTransaction()
        {
            recentCommands.Clear();
            commandCount = 0;
            _currentTransaction = null;
        }

        #endregion

        #region RecordCommand (...) Method

        internal void RecordCommand(ICommand command)
        {
            if (_currentTransaction == null)
            {
                _commandManager.RecordCommand(command);
                commandCount += 1;
            }
            else
            {
                foreach (var recentCommand in recentCommands)
                {
                    // The first earlier command whose TryToMerge accepts the new command absorbs
                    // it, and the new command is then neither recorded nor counted. Example: A is
                    // recorded and B merges into A, so commandCount is 1 and the commit goes
                    // ahead.
                    if (command.AllowToMergeWithPrevious && recentCommand.TryToMerge(command))
                    {
                        // merged, so don't record the command:
                        return;
                    }
                }

                _commandManager.RecordCommand(command);
                commandCount += 1;
                recentCommands.Add(command);
            }
        }

        #endregion

        #region StartTransaction (...) Method

        internal ITransaction StartTransaction()
        {
            if (_currentTransaction == null)
            {
                recentCommands.Clear();
                commandCount = 0;
                _currentTransaction = _commandManager
                    .CreateTransaction("Change timeline", "Change timeline");

                return _currentTransaction;
            }
            // Null tells a nested caller that an outer transaction is already open; that caller's
            // later commit or cancel with null does nothing.
            return null;
        }

        #endregion

        #region CommitTransaction (...) Method

        internal void CommitTransaction(ITransaction transaction)
        {
            if (transaction == null || transaction != _currentTransaction)
            {
                return;
            }

            try
            {
                // Example: a transaction that recorded nothing leaves commandCount at 0, so it is
                // rolled back rather than committed empty.
                if (commandCount > 0)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.Rollback();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Could not commit transaction: ", ex);
            }

            // Cleared even when Commit or Rollback threw, so a failed transaction does not block
            // the next StartTransaction.
            _currentTransaction = null;
        }

        #endregion

        #region CancelTransaction (...) Method

        internal void CancelTransaction(ITransaction transaction)
        {
            if (transaction == null || transaction != _currentTransaction)
            {
                return;
            }

            try
            {
                transaction.Rollback();
            }
            catch (Exception ex)
            {
                _logger.Error("Could not cancel transaction: ", ex);
            }

            _currentTransaction = null;
        }

        #endregion
    }

    #endregion // CommandRecorder Class
}
