/*
 * Base class for undoable commands. Execute and UnExecute wrap the subclass's ExecuteCore and
 * UnExecuteCore, guard them with CanExecute and CanUnExecute, and log any exception instead of
 * rethrowing it. ExecuteCount works as a toggle: a command runs only when the count is 0 and can
 * be undone only when it is above 0, so Execute and UnExecute have to alternate.
 */
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;
using System;
using System.Windows.Input;

namespace Sympholight.Commands;

public abstract class AbstractCommand : ICommand
{
    private readonly ILog _logger;
    private CommandManager.FocusDelegate _focus;

    private bool _allowToMergeWithPrevious;
    private bool _alreadyExecutedOnce;
    private int _executeCount;

    protected AbstractCommand(CommandManager.FocusDelegate focus)
    {
        _logger = LogManager.GetLogger(typeof(AbstractCommand).Assembly, typeof(AbstractCommand).FullName.ToLower());
        _allowToMergeWithPrevious = true;
        SetFocus = focus;
    }

    public CommandManager.FocusDelegate SetFocus
    {
        get => _focus;
        set => _focus = value;
    }

    public bool AllowToMergeWithPrevious
    {
        get => _allowToMergeWithPrevious;
        set => _allowToMergeWithPrevious = value;
    }

    public bool AlreadyExecutedOnce
    {
        get => _alreadyExecutedOnce;
        private set => _alreadyExecutedOnce = value;
    }

    protected int ExecuteCount
    {
        get => _executeCount;
        set => _executeCount = value;
    }

    public virtual void Execute()
    {
        if (!CanExecute()) return;
        try
        {
            ExecuteCore();
        }
        catch (Exception ex)
        {
            _logger.Error("Error while executing Command: " + this, ex);
        }
        // Reached even when ExecuteCore threw, because the exception was logged and swallowed, so
        // a failed run still counts as executed.
        AlreadyExecutedOnce = true;
        ExecuteCount++;
    }

    public virtual void UnExecute()
    {
        if (!CanUnExecute()) return;
        try
        {
            UnExecuteCore();
        }
        catch (Exception ex)
        {
            _logger.Error("Error while executing Command: " + this, ex);
        }
        // Decremented after a failed UnExecuteCore too; for example a count of 1 drops to 0, which
        // allows Execute again.
        ExecuteCount--;
    }

    public bool CanExecute()
    {
        // A second Execute without an UnExecute in between does nothing: with a count of 1 the ==
        // 0 test fails.
        return ExecuteCount == 0 && CoreCanExecute();
    }

    public bool CanUnExecute()
    {
        return ExecuteCount > 0 && CoreCanUnExecute();
    }

    public virtual bool TryToMerge(ICommand followingCommand)
    {
        // Returning false means a following command is never folded into this one unless a
        // subclass overrides this.
        return false;
    }

    public virtual string GetUndoDescription()
    {
        return "Undo " + GetType()?.ToString();
    }

    public virtual string GetRedoDescription()
    {
        return "Redo " + GetType()?.ToString();
    }

    protected virtual bool CoreCanExecute()
    {
        return true;
    }

    protected virtual bool CoreCanUnExecute()
    {
        return true;
    }

    protected abstract void ExecuteCore();

    protected abstract void UnExecuteCore();
}
