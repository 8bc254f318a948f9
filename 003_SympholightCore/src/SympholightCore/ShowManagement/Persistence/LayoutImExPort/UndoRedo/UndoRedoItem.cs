namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    /// <summary>
    /// Base class of all undo/redo items.
    /// </summary>
    public abstract class UndoRedoItem
    {
        /// <summary>
        /// Subclasses need a public parameterless constructor as well, so XmlSerializer can create
        /// them when a history file is read back.
        /// </summary>
        protected UndoRedoItem()
        {
        }

        /// <summary>
        /// True when the item holds nothing to replay; UndoRedoItems.Add drops such items so they
        /// never reach the list or the file.
        /// </summary>
        public abstract bool IsEmpty();
    }
}
