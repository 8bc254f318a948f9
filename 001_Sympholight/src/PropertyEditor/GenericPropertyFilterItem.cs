namespace Sympholight.PropertyEditor
{
    /// <summary>
    /// The generic property filter item.
    /// </summary>
    public abstract class GenericPropertyFilterItem
    {
        /// <summary> The _invert operation result. </summary>
        protected readonly bool _invertOperationResult;

        /// <summary>
        /// Derived filters negate their own result when this flag is set.
        /// </summary>
        protected GenericPropertyFilterItem(bool invertOperationResult)
        {
            this._invertOperationResult = invertOperationResult;
        }

        /// <summary> The execute filter. </summary>
        /// <param name="text"> . </param>
        /// <returns> The <see cref="bool"/> . </returns>
        public abstract bool ExecuteFilter(ref string text);
    }
}
