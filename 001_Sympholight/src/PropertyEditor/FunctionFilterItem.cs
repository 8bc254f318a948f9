using System;

namespace Sympholight.PropertyEditor
{
    /// <summary> The function filter item. </summary>
    public class FunctionFilterItem : GenericPropertyFilterItem
    {
        /// <summary> The filter function. </summary>
        public enum FilterFunction
        {
            /// <summary> The is equal. </summary>
            IsEqual,

            /// <summary> The starts with. </summary>
            StartsWith,

            /// <summary> The ends with. </summary>
            EndsWith,

            /// <summary> The contains. </summary>
            Contains,
        }

        /// <summary> The _function. </summary>
        private readonly FunctionFilterItem.FilterFunction _function;

        /// <summary> The _function param. </summary>
        private readonly string _functionParam;

        /// <summary> Initializes a new instance of the <see cref="FunctionFilterItem"/> class. </summary>
        /// <param name="function"> The function. </param>
        /// <param name="functionParam"> The function param. </param>
        /// <param name="invertOperationResult"> The invert operation result. </param>
        public FunctionFilterItem(
            FunctionFilterItem.FilterFunction function,
            string functionParam,
            bool invertOperationResult)
            : base(invertOperationResult)
        {
            this._function = function;
            this._functionParam = functionParam;
        }

        /// <summary>
        /// The execute filter.
        /// </summary>
        /// <param name="text"> The text. </param>
        /// <returns> The <see cref="bool"/>. </returns>
        public override bool ExecuteFilter(ref string text)
        {
            bool returnResult = false;

            // An unknown function leaves the result false before any inversion.
            switch (this._function)
            {
                case FilterFunction.IsEqual:
                    // Every comparison except Contains ignores case using ordinal rules.
                    returnResult = string.Compare(
                            text,
                            this._functionParam,
                            StringComparison.OrdinalIgnoreCase)
                        == 0;
                    break;

                case FilterFunction.StartsWith:
                    returnResult = text.StartsWith(this._functionParam, StringComparison.OrdinalIgnoreCase);
                    break;

                case FilterFunction.EndsWith:
                    returnResult = text.EndsWith(this._functionParam, StringComparison.OrdinalIgnoreCase);
                    break;

                case FilterFunction.Contains:
                    // Contains uses the default case-sensitive ordinal match, unlike the other
                    // functions.
                    returnResult = text.Contains(this._functionParam);
                    break;
            }

            // ReSharper disable once InvertIf
            if (this._invertOperationResult)
            {
                return returnResult == false;
            }

            return returnResult;
        }
    }
}
