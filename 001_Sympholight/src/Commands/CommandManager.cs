/*
 * Runs commands through an undo buffer and nests them in transactions. RecordCommand sends a
 * command one of three ways: it runs it directly in immediate mode, adds it to the innermost open
 * transaction (running it at once unless that transaction is delayed), or hands it to
 * ExecuteCommand, which merges it into the undo buffer or executes it. Execution, Undo, Redo and
 * Clear go through the synchronization target. CurrentCommand marks a running command and blocks
 * reentrant execution, undo and redo. Transactions sit on a lock-guarded stack that
 * OpenTransaction pushes and CommitTransaction or RollBackTransaction pops.
 */
using Torverex.Contracts.Internal.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using Torverex.Contracts.Internal;
using Sympholight.Commands.Transaction;

namespace Sympholight.Commands;

public class CommandManager : ICommandManager
{
    public delegate void FocusDelegate();

    private readonly Stack<ITransaction> _recordingTransactions = new Stack<ITransaction>();
    private UndoBufferBase _undoBuffer;
    private ICommand _currentCommand;
    private bool _executeImmediatelyWithoutRecording;
    private readonly ISynchronizationTarget _synchronizationTarget;
    /// <summary>
    /// Fixed folder name under local application data; the constructor and GetCommandCachePath
    /// resolve it with the same arguments, so both give the same path.
    /// </summary>
    private readonly string _commandCacheRelativePath = "1899acad-16a6-4f40-97f4-2ee2841c012a";
    private readonly string _rootPath;
    private readonly IPathHelper _pathHelper;

    public CommandManager(ISynchronizationTarget synchronizationTarget, IPathHelper pathHelper)
    {
        _pathHelper = pathHelper;
        _rootPath = _pathHelper.GetPath(RootPathKind.LocalApplicationData, VersionedPath.Yes, _commandCacheRelativePath);
        // Empties the cache folder left from an earlier run before any command can be recorded,
        // then recreates it.
        ClearCommandCacheDirectory();
        // Assigning through the property subscribes RaiseUndoBufferChanged, so buffer changes
        // reach listeners as CollectionChanged.
        UndoBuffer = new DefaultUndoBuffer();
        _synchronizationTarget = synchronizationTarget;
    }

    public ICommand CurrentCommand
    {
        get => _currentCommand;
        private set => _currentCommand = value;
    }

    public ITransaction RecordingTransaction
    {
        get
        {
            lock (_recordingTransactions)
            {
                // Peek returns the innermost open transaction; with none open, the null result
                // sends RecordCommand to the undo buffer path.
                if (_recordingTransactions.Count > 0)
                    return _recordingTransactions.Peek();
                return null;
            }
        }
    }

    public bool CommandIsExecuting => CurrentCommand != null;

    public bool ExecuteImmediatelyWithoutRecording
    {
        get => _executeImmediatelyWithoutRecording;
        set => _executeImmediatelyWithoutRecording = value;
    }

    /// <summary>
    /// Both are false while a command runs, so UndoCore and RedoCore return early instead of
    /// reentering.
    /// </summary>
    public bool CanUndo => UndoBuffer.CanUndo && CommandIsExecuting == false;

    public bool CanRedo => UndoBuffer.CanRedo && CommandIsExecuting == false;

    internal UndoBufferBase UndoBuffer
    {
        get => _undoBuffer;
        set
        {
            // Take care of the old buffers event registration if there is one
            if (_undoBuffer != null)
            {
                _undoBuffer.BufferChanged -= RaiseUndoBufferChanged;
            }
            _undoBuffer = value;
            // Take care of the new buffers event registration if there is one
            if (_undoBuffer != null)
            {
                _undoBuffer.BufferChanged += RaiseUndoBufferChanged;
            }
        }
    }

    public event EventHandler CollectionChanged;

    public void RecordCommand(ICommand command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command), "The command was null.");
        }
        // First check if a command is executing right now.
        EnsureNoCommandIsExecuting(command);

        // Immediate mode bypasses both transactions and the undo buffer. A command whose
        // CanExecute is false falls through to the recording path instead.
        if (ExecuteImmediatelyWithoutRecording && command.CanExecute())
        {
            _synchronizationTarget.ExecuteSynchronized(command.Execute);
        }
        else
        {
            var transaction = RecordingTransaction;
            if (transaction != null)
            {
                // With a delayed transaction the command is only stored here and is not executed.
                transaction.Add(command);
                // If the transaction is not delayed, commit each change immediately.
                if (!transaction.IsDelayed)
                {
                    _synchronizationTarget.ExecuteSynchronized(command.Execute);
                }
            }
            else
            {
                _synchronizationTarget.ExecuteSynchronized(() => ExecuteCommand(command));
            }
        }
    }

    public ITransaction CreateTransaction(string undoDescription, string redoDescription)
    {
        return Transaction.Transaction.Create(this, undoDescription, redoDescription);
    }

    public void CommitTransaction()
    {
        ITransaction transaction;
        lock (_recordingTransactions)
        {
            if (_recordingTransactions.Count == 0)
            {
                throw new InvalidOperationException("There is no transaction to commit.");
            }
            transaction = _recordingTransactions.Pop();
        }
        // An empty or aborted transaction is dropped. Otherwise it is recorded like any command,
        // so it ends up in the next outer transaction if one is still open.
        if (transaction.HasCommands && !transaction.Aborted)
        {
            RecordCommand(transaction);
        }
    }

    public void OpenTransaction(ITransaction transaction)
    {
        lock (_recordingTransactions)
        {
            _recordingTransactions.Push(transaction);
        }
    }

    public void RollBackTransaction()
    {
        ITransaction transactionToAbort = null;
        lock (_recordingTransactions)
        {
            if (_recordingTransactions.Count > 0)
            {
                transactionToAbort = _recordingTransactions.Pop();
            }
        }
        if (transactionToAbort != null)
        {
            // Marked aborted before it is undone. Popping an empty stack is silently ignored here,
            // while CommitTransaction throws in that case.
            transactionToAbort.Aborted = true;
            _synchronizationTarget.ExecuteSynchronized(transactionToAbort.UnExecute);
        }
    }

    public void Undo()
    {
        _synchronizationTarget.ExecuteSynchronized(UndoCore);
    }

    public void Redo()
    {
        _synchronizationTarget.ExecuteSynchronized(RedoCore);
    }

    public void Clear()
    {
        _synchronizationTarget.ExecuteSynchronized(ClearCore);
    }

    public IEnumerable<ICommand> EnumUndoableCommands()
    {
        return UndoBuffer.EnumUndoableCommands();
    }

    public string GetCommandCachePath()
    {
        // Resolves the same path as _rootPath and recreates the folder if it was deleted in the
        // meantime.
        var retVal = _pathHelper.GetPath(RootPathKind.LocalApplicationData, VersionedPath.Yes, _commandCacheRelativePath);
        if (!Directory.Exists(retVal)) Directory.CreateDirectory(retVal);
        return retVal;
    }

    protected void RaiseUndoBufferChanged(object sender, EventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
    }

    private void UndoCore()
    {
        if (!CanUndo) return;
        if (CommandIsExecuting)
        {
            throw new InvalidOperationException("Undo called while and command other command is executing.");
        }
        // Setting CurrentCommand to the command being undone makes any RecordCommand call made
        // during the undo throw; the finally block clears it even when Undo throws.
        CurrentCommand = UndoBuffer.CurrentEntry.PreviousCommand;
        try
        {
            UndoBuffer.Undo();
        }
        finally
        {
            CurrentCommand = null;
        }
    }

    private void RedoCore()
    {
        if (!CanRedo) return;
        if (CommandIsExecuting)
        {
            throw new InvalidOperationException("Redo called while and command other command is executing " +
                                                $"(Current command: {CurrentCommand})");
        }
        // Same guard as in UndoCore, using the command that Redo will reapply.
        CurrentCommand = UndoBuffer.CurrentEntry.NextCommand;
        try
        {
            UndoBuffer.Redo();
        }
        finally
        {
            CurrentCommand = null;
        }
    }

    private void EnsureNoCommandIsExecuting(ICommand command)
    {
        var commandDescription = command != null ? command.ToString() : "";
        if (CurrentCommand != null)
        {
            throw new InvalidOperationException("You can not execute a command if another one is already exeuting." +
                                                $"{Environment.NewLine}Tried to execute: {commandDescription}, but " +
                                                $"{CurrentCommand} is alredy executing.{Environment.NewLine}Commandtype: " +
                                                command?.GetType().Name + "");
        }
    }

    private void ExecuteCommand(ICommand command)
    {
        EnsureNoCommandIsExecuting(command);
        CurrentCommand = command;
        try
        {
            // If the buffer merges the command, Redo applies the merged entry; otherwise the
            // command runs directly when it can. CurrentCommand is cleared in finally either way.
            if (UndoBuffer.MergeCommand(command))
            {
                UndoBuffer.Redo();
            }
            else
            {
                if (command.CanExecute())
                {
                    command.Execute();
                }
            }
        }
        finally
        {
            CurrentCommand = null;
        }
    }

    private void CreateCommandCacheDirectory()
    {
        if (!Directory.Exists(_rootPath))
        {
            Directory.CreateDirectory(_rootPath);
        }
    }

    private void ClearCommandCacheDirectory()
    {
        // Clears the folder's contents, then creates the folder in case it did not exist.
        _pathHelper.ClearFolder(_rootPath);

        CreateCommandCacheDirectory();
    }

    private void ClearCore()
    {
        // The buffer is cleared first, then the cache folder. Open transactions are then discarded
        // without being rolled back.
        UndoBuffer.Clear();
        CurrentCommand = null;
        
        ClearCommandCacheDirectory();

        lock (_recordingTransactions)
        {
            _recordingTransactions.Clear();
        }
    }
}
