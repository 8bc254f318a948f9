namespace Sympholight.Commands
{
    /// <summary>
    /// Command interface
    /// </summary>
    public interface ICommand
    {
        #region Public methods and properties

        /// <summary>
        /// When true, the manager may merge this command into the one before it through TryToMerge.
        /// </summary>
        bool AllowToMergeWithPrevious { get; set; }
        
        /// <summary>
        /// Focus callback that is applied when the command runs. It may be null.
        /// </summary>
        CommandManager.FocusDelegate SetFocus { get; set; }

        /// <summary>
        /// Whether the command has at least been executed once
        /// </summary>
        bool AlreadyExecutedOnce { get; }

        /// <summary>
        /// Execute the command
        /// </summary>
        void Execute();

        /// <summary>
        /// Unexecute the command
        /// </summary>
        void UnExecute();

        /// <summary>
        /// Whether the command can be executed
        /// </summary>
        /// <returns>true if the command can be executed, else false</returns>
        bool CanExecute();

        /// <summary>
        /// Whether the command can be unexecuted
        /// </summary>
        /// <returns>true if the command can be unexecuted, else false</returns>
        bool CanUnExecute();

        /// <summary>
        /// Tries to merge the following command into this command and returns whether merging was successful
        /// </summary>
        /// <param name="followingCommand">The following command to merge into this command</param>
        /// <returns>true if merging was successful, else false</returns>
        bool TryToMerge(ICommand followingCommand);

        #region Automatic undo display information

        /// <summary>
        /// Get a description that can be used for possible undo
        /// </summary>
        /// <returns>A description that can be used for possible undo</returns>
        string GetUndoDescription();

        /// <summary>
        /// Get a description that can be used for possible redo
        /// </summary>
        /// <returns>A description that can be used for possible redo</returns>
        string GetRedoDescription();

        #endregion
        #endregion
    }
}
