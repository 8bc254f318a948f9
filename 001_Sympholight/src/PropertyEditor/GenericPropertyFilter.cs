namespace Sympholight.PropertyEditor
{
    /// <summary> The generic property filter. </summary>
    public class GenericPropertyFilter
    {
        /// <summary> The filter item. </summary>
        public GenericPropertyFilterItem? FilterItem;

        /// <summary> Initializes a new instance of the <see cref="GenericPropertyFilter"/> class. </summary>
        public GenericPropertyFilter()
        {
        }

        /// <summary>
        /// The execute filter.
        /// </summary>
        /// <param name="text"> The text. </param>
        /// <returns> The <see cref="bool"/>. </returns>
        public bool ExecuteFilter(string text)
        {
            // With no filter set, every text passes.
            if (this.FilterItem == null)
            {
                return true;
            }

            // The text is passed by reference down the whole filter tree.
            return this.FilterItem.ExecuteFilter(ref text);
        }
    }
}
