/*
 * Tree node for the device view that passes the undo/redo manager down the tree and builds a sort
 * key from its display name. Child nodes take the manager from their parent, while a root receives
 * it through the second constructor. UpdateSortValue zero-pads a trailing number so that keys
 * compare in numeric order.
 */
using System;
using System.Windows;
using Sympholight.Commands;
using System.Globalization;
using Sympholight.Common.MultiSelectTreeView;

namespace Sympholight.Workflow.ViewModel
{
    public class DeviceElement : MultiSelectTreeViewModel
    {
        private readonly CommandManager _undoRedoManager;

        public DeviceElement(DeviceElement parent, bool lazyLoading = false)
            : base(parent, lazyLoading)
        {
            FontWeight = FontWeights.Normal;
            CanDrag = true;
            if (parent != null)
            {
                // A node created without a parent has no manager and keeps none.
                _undoRedoManager = parent.UndoRedoManager;
            }
        }

        /// <summary>
        /// Root constructor: CanDrag keeps its default value of false here.
        /// </summary>
        public DeviceElement(CommandManager undoRedoManager)
            : base(null, false)
        {
            FontWeight = FontWeights.Normal;
            _undoRedoManager = undoRedoManager;
        }

        public string SortName { get; private set; }

        public FontWeight FontWeight { get; set; }

        public bool ShowChildrenCount { get; set; }

        public CommandManager UndoRedoManager
        {
            get { return _undoRedoManager; }
        }

        /// <summary>
        /// This is 0 for every element, whatever its depth in the tree.
        /// </summary>
        public int Level
        {
            get { return 0; }
        }

        public bool CanDrag { get; protected set; }

        public void UpdateSortValue()
        {
            // Trailing spaces are removed so that a number followed by blanks is still found.
            string tmp = DisplayName.TrimEnd();
            string num = "";
            int startOfNumber = 0;
            // Scans backwards and prepends each digit; startOfNumber ends at the first non-digit
            // met, or stays 0 when every character is a digit.
            for (int idx = tmp.Length - 1; idx >= 0; idx--)
            {
                char c = tmp[idx];
                if (c >= '0' && c <= '9')
                {
                    num = num.Insert(0, c.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    startOfNumber = idx;
                    break;
                }
            }

            if (num.Length == 0)
            {
                // Without a trailing number, the untrimmed display name is used unchanged.
                SortName = DisplayName;
            }
            else
            {
                if (startOfNumber < 0)
                {
                    startOfNumber = 0;
                }
                // Pads the number to 11 digits: "Lamp 12" gives "Lamp00000000012" and "123" gives
                // "00000000123". A number beyond the Int32 range makes Convert.ToInt32 throw
                // OverflowException.
                SortName = tmp.Substring(0, startOfNumber) + string.Format("{0:00000000000}", Convert.ToInt32(num));

            }
        }

        /// <summary>
        /// Empty hook that derived elements can override.
        /// </summary>
        internal virtual void HandleObjectCreated(Guid generatedId)
        {
        }
    }
}
