using System;
using System.Collections.Generic;
using Sympholight.Commands.Transaction;

namespace Sympholight.Commands;

/// <summary>
/// Records commands into the undo buffer, groups them in transactions and undoes and redoes them.
/// </summary>
public interface ICommandManager
{
    ICommand CurrentCommand { get; }

    ITransaction RecordingTransaction { get; }

    bool CommandIsExecuting { get; }

    bool ExecuteImmediatelyWithoutRecording { get; set; }

    bool CanUndo { get; }

    bool CanRedo { get; }

    event EventHandler CollectionChanged;

    void RecordCommand(ICommand command);

    ITransaction CreateTransaction(string undoDescription, string redoDescription);

    void CommitTransaction();

    void OpenTransaction(ITransaction transaction);

    void RollBackTransaction();

    void Undo();

    void Redo();

    void Clear();

    IEnumerable<ICommand> EnumUndoableCommands();

    string GetCommandCachePath();
}
