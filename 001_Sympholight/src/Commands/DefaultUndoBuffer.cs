using System.Collections.Generic;

namespace Sympholight.Commands;

/// <summary>
/// An undo history kept as a doubly linked list of nodes between commands.
/// </summary>
internal sealed class DefaultUndoBuffer : UndoBufferBase
{
    private DoubleLinkedListNode _head = new DoubleLinkedListNode();
    private DoubleLinkedListNode _current;

    public DefaultUndoBuffer()
    {
        _current = _head;
    }

    public override DoubleLinkedListNode CurrentEntry => _current;

    public override bool CanUndo => _current.PreviousCommand != null && _current.PreviousCommand.CanUnExecute();

    public override bool CanRedo => _current.NextCommand != null && _current.NextCommand.CanExecute();

    public override bool MergeCommand(ICommand command)
    {
        var previous = _current.PreviousCommand;
        if (previous != null && command.AllowToMergeWithPrevious && previous.TryToMerge(command))
        {
            // The merged entry is undone here and run again by the following Redo.
            previous.UnExecute();
            _current = _current.PreviousNode;
            return true;
        }
        _current.NextCommand = command;
        _current.NextNode = new DoubleLinkedListNode(command, _current);
        OnBufferChanged();
        return true;
    }

    public override void Undo()
    {
        if (!CanUndo) return;
        _current.PreviousCommand.SetFocus?.Invoke();
        _current.PreviousCommand.UnExecute();
        _current = _current.PreviousNode;
        OnBufferChanged();
    }

    /// <summary>
    /// Runs the next command and moves the cursor past it. A command that already ran once gets
    /// its focus back first.
    /// </summary>
    public override void Redo()
    {
        var next = _current.NextCommand;
        if (next == null) return;
        if (next.AlreadyExecutedOnce)
        {
            next.SetFocus?.Invoke();
        }
        next.Execute();
        _current = _current.NextNode;
        OnBufferChanged();
    }

    public override void Clear()
    {
        _head = new DoubleLinkedListNode();
        _current = _head;
        OnBufferChanged();
    }

    /// <summary>
    /// The commands before the cursor, oldest first.
    /// </summary>
    public override IEnumerable<ICommand> EnumUndoableCommands()
    {
        for (var node = _head; node != _current && node.NextCommand != null; node = node.NextNode)
        {
            yield return node.NextCommand;
        }
    }
}
