/*
 * A drag-capable tree view node for the device tree. It shares one undo/redo command manager down
 * the tree and computes a sort key that orders names by their trailing number. Child nodes copy
 * the manager from their parent when they are built, and only a root built with the manager
 * constructor holds one directly. After DisplayName changes, UpdateSortValue must be called to
 * refresh SortName.
 */
using System;
using System.Globalization;
using System.Windows;
using Sympholight.Common.MultiSelectTreeView;
using Sympholight.Commands;

namespace Sympholight.DeviceTree
{
    public class DeviceElement : MultiSelectTreeViewModel
    {
        string _sortName;

        public string SortName
        {
            get { return _sortName; }
            private set { _sortName = value; }
        }

        private FontWeight _fontWeight;
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set { _fontWeight = value; }
        }

        private bool _showChildrenCount;
        public bool ShowChildrenCount
        {
            get { return _showChildrenCount; }
            set { _showChildrenCount = value; }
        }

        private readonly CommandManager _undoRedoManager;
        public CommandManager UndoRedoManager
        {
            get { return _undoRedoManager; }
        }

        /// <summary>
        /// Every node reports level 0; this class never takes depth from its parent.
        /// </summary>
        public int Level
        {
            get { return 0; }
        }

        /// <summary>
        /// Child constructor: with a null parent, UndoRedoManager stays null; otherwise it inherits
        /// the parent's manager.
        /// </summary>
        public DeviceElement(DeviceElement parent, bool lazyLoading = false) : base(parent, lazyLoading)
        {
            FontWeight = FontWeights.Normal;
            CanDrag = true;
            if (parent == null) return;
            _undoRedoManager = parent.UndoRedoManager;
        }
        /// <summary>
        /// Root constructor: CanDrag is not set here, so root nodes stay non-draggable.
        /// </summary>
        public DeviceElement(CommandManager undoRedoManager) : base(null, false)
        {
            this.FontWeight = FontWeights.Normal;
            _undoRedoManager = undoRedoManager;
        }

        private bool _canDrag;
        public bool CanDrag
        {
            get { return _canDrag; }
            protected set { _canDrag = value; }
        }

        /// <summary>
        /// Zero-pads the trailing digit run to ten places, so "Lamp 7" sorts before "Lamp 10".
        /// </summary>
        public void UpdateSortValue()
        {
            var displayName = base.DisplayName.TrimEnd();

            var number = "";
            var numberStartIndex = -1;
            // Scans from the end, collecting digits until the first non-digit, whose index is kept
            // in numberStartIndex.
            for (int index = displayName.Length - 1; index >= 0; index--)
            {
                char c = displayName[index];
                if (c >= '0' && c <= '9')
                {
                    number = number.Insert(0, c.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    numberStartIndex = index;
                    break;
                }
            }
            // Names without trailing digits sort by the untrimmed DisplayName.
            if (number.Length == 0)
            {
                SortName = base.DisplayName;
                return;
            }
            // A name made only of digits never hits a non-digit, so the prefix is empty.
            if (numberStartIndex < 0)
            {
                numberStartIndex = 0;
            }
            // Substring stops before the last non-digit, so "Lamp 7" (index 4) gives
            // "Lamp0000000007". Digit runs beyond the Int32 range make Convert.ToInt32 throw an
            // OverflowException.
            SortName = displayName.Substring(0, numberStartIndex) + string.Format("{0:D10}", Convert.ToInt32(number));
        }

        internal virtual void Refresh(Guid id)
        {
        }
    }
}
