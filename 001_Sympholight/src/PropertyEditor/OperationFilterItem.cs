using System.Collections.Generic;

namespace Sympholight.PropertyEditor
{
    /// <summary> The operation filter item. </summary>
    public class OperationFilterItem : GenericPropertyFilterItem
    {
        /// <summary> Specifies the valid filter operators. </summary>
        public enum FilterOperator
        {
            /// <summary> The and. </summary>
            And,

            /// <summary> The or. </summary>
            Or,
        }

        /// <summary> The _filter operator. </summary>
        private readonly OperationFilterItem.FilterOperator _filterOperator;

        /// <summary> The filter items. </summary>
        public readonly List<GenericPropertyFilterItem> FilterItems;

        /// <summary> Initializes a new instance of the <see cref="OperationFilterItem"/> class. </summary>
        /// <param name="operator"> The operator. </param>
        /// <param name="invertOperationResult"> The invert operation result. </param>
        public OperationFilterItem(FilterOperator @operator, bool invertOperationResult)
            : base(invertOperationResult)
        {
            this.FilterItems = new List<GenericPropertyFilterItem>();
            this._filterOperator = @operator;
        }

        /// <summary>
        /// The execute filter.
        /// </summary>
        /// <param name="text"> The text. </param>
        /// <returns> The <see cref="bool"/>. </returns>
        public override bool ExecuteFilter(ref string text)
        {
            bool returnResult = false;

            // An operator outside And and Or leaves the result false before any inversion.
            switch (this._filterOperator)
            {
                case FilterOperator.And:
                    returnResult = this.ExecuteAndOperation(ref text);
                    break;

                case FilterOperator.Or:
                    returnResult = this.ExecuteOrOperation(ref text);
                    break;
            }

            // ReSharper disable once InvertIf
            if (this._invertOperationResult)
            {
                // Inversion applies after the combined result, so an inverted And passes when at
                // least one item fails.
                return returnResult == false;
            }

            return returnResult;
        }

        /// <summary> The execute and operation. </summary>
        /// <param name="text"> The text. </param>
        /// <returns> The <see cref="bool"/> . </returns>
        private bool ExecuteAndOperation(ref string text)
        {
            // An empty item list yields true for And, while Or below yields false.
            bool returnResult = true;

            foreach (var filterItem in this.FilterItems)
            {
                // Short-circuits on the first false, so later items are not evaluated.
                returnResult = filterItem.ExecuteFilter(ref text);

                if (returnResult == false)
                {
                    break;
                }
            }

            return returnResult;
        }

        /// <summary> The execute or operation. </summary>
        /// <param name="text"> The text. </param>
        /// <returns> The <see cref="bool"/> . </returns>
        private bool ExecuteOrOperation(ref string text)
        {
            bool returnResult = false;
            foreach (var filterItem in this.FilterItems)
            {
                // Short-circuits on the first true; the result is the last item's result.
                returnResult = filterItem.ExecuteFilter(ref text);

                // ReSharper disable once InvertIf
                if (returnResult)
                {
                    break;
                }
            }

            return returnResult;
        }
    }
}
