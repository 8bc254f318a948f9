using System;
using System.Collections.Generic;

namespace Sympholight.Commands;

/// <summary>
/// The undo history of the <see cref="CommandManager"/>: CurrentEntry is the cursor, its
/// PreviousCommand is undone next and its NextCommand redone next.
/// </summary>
internal abstract class UndoBufferBase
{
    public event EventHandler BufferChanged;

    public abstract DoubleLinkedListNode CurrentEntry { get; }

    public abstract bool CanUndo { get; }

    public abstract bool CanRedo { get; }

    /// <summary>
    /// Takes the command in at the cursor: either merged into the previous entry, which is then
    /// undone so that the next Redo runs it again, or as the next entry in place of whatever
    /// could be redone. Returns whether the next Redo runs the command.
    /// </summary>
    public abstract bool MergeCommand(ICommand command);

    public abstract void Undo();

    public abstract void Redo();

    public abstract void Clear();

    public abstract IEnumerable<ICommand> EnumUndoableCommands();

    protected void OnBufferChanged()
    {
        BufferChanged?.Invoke(this, EventArgs.Empty);
    }
}
