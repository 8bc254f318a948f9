/*
 * Shows one row of 32 consecutive bytes from a byte list as WPF dependency properties, labelled
 * with a one-based start number. The constructor records the row's first index and the list's last
 * valid index, decides once whether all 32 reads are in range, and then calls Update to fill the
 * cells. Update can be called again with a fresh list to refresh the same window of indices.
 * GetStart reports which index the row begins at.
 */
using System.Collections.Generic;
using System.Windows;
using Torverex.Devices;

namespace Sympholight
{
    /// <summary>
    /// Overrides Update and GetStart from GridRowView for rows that hold 32 cells each.
    /// </summary>
    public class GridRowView32 : GridRowView
    {
        /// <summary>
        /// Holds the row label as text. No metadata is given, so it is null until the constructor
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty StartAddressProperty =
            DependencyProperty.Register("StartAddress", typeof(string), typeof(GridRowView32));

        /// <summary>
        /// Value1 through Value32 are byte cells for list indices Start through Start + 31.
        /// Registration order does not matter. No metadata is given, so each cell defaults to 0,
        /// and an out-of-range cell on a new row keeps showing 0.
        /// </summary>
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register("Value1", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value10Property =
            DependencyProperty.Register("Value10", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value11Property =
            DependencyProperty.Register("Value11", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value12Property =
            DependencyProperty.Register("Value12", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value13Property =
            DependencyProperty.Register("Value13", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value14Property =
            DependencyProperty.Register("Value14", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value15Property =
            DependencyProperty.Register("Value15", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value16Property =
            DependencyProperty.Register("Value16", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value17Property =
            DependencyProperty.Register("Value17", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value18Property =
            DependencyProperty.Register("Value18", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value19Property =
            DependencyProperty.Register("Value19", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register("Value2", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value20Property =
            DependencyProperty.Register("Value20", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value21Property =
            DependencyProperty.Register("Value21", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value22Property =
            DependencyProperty.Register("Value22", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value23Property =
            DependencyProperty.Register("Value23", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value24Property =
            DependencyProperty.Register("Value24", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value25Property =
            DependencyProperty.Register("Value25", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value26Property =
            DependencyProperty.Register("Value26", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value27Property =
            DependencyProperty.Register("Value27", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value28Property =
            DependencyProperty.Register("Value28", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value29Property =
            DependencyProperty.Register("Value29", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value3Property =
            DependencyProperty.Register("Value3", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value30Property =
            DependencyProperty.Register("Value30", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value31Property =
            DependencyProperty.Register("Value31", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value32Property =
            DependencyProperty.Register("Value32", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value4Property =
            DependencyProperty.Register("Value4", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value5Property =
            DependencyProperty.Register("Value5", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value6Property =
            DependencyProperty.Register("Value6", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value7Property =
            DependencyProperty.Register("Value7", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value8Property =
            DependencyProperty.Register("Value8", typeof(byte), typeof(GridRowView32));

        public static readonly DependencyProperty Value9Property =
            DependencyProperty.Register("Value9", typeof(byte), typeof(GridRowView32));

        /// <summary>
        /// Set once in the constructor. When true, Update reads all 32 indices with no per-cell
        /// bounds check.
        /// </summary>
        private readonly bool shortcutAccess;
        /// <summary>
        /// Last valid index of the constructor's list, not its size. An empty list gives -1, so
        /// with a non-negative start every checked read is skipped.
        /// </summary>
        private readonly int valuesCount;
        /// <summary>
        /// Zero-based index in the list of the byte shown in Value1.
        /// </summary>
        private readonly int Start;

        public GridRowView32(int start, List<byte> values)
        {
            Start = start;
            // The label is one-based, so start 0 shows "1." and start 32 shows "33.".
            SetValue(StartAddressProperty, $"{start + 1}.");
            valuesCount = values.Count - 1;

            // Short path if access to each of the next 31 values is guaranteed.
            shortcutAccess = start + 32 <= valuesCount;
            // Fills the cells at once from the same list whose bounds were just measured.
            Update(values);
        }

        #region Functions

        /// <summary>
        /// Keeps the bounds and shortcut decision made in the constructor, so each later list is
        /// expected to have at least as many items as the first one. Index Start + k feeds Value(k
        /// + 1).
        /// </summary>
        public override void Update(List<byte> values)
        {
            // The test start + 32 <= valuesCount asks for one index beyond the row's last read
            // (Start + 31). A row ending exactly at the list's end therefore takes the checked
            // path. With 64 items, valuesCount is 63: the row at 0 passes (32 <= 63) and the row
            // at 32 does not (64 <= 63).
            if (shortcutAccess)
            {
                SetValue(Value1Property, values[Start]);
                SetValue(Value2Property, values[Start + 1]);
                SetValue(Value3Property, values[Start + 2]);
                SetValue(Value4Property, values[Start + 3]);
                SetValue(Value5Property, values[Start + 4]);
                SetValue(Value6Property, values[Start + 5]);
                SetValue(Value7Property, values[Start + 6]);
                SetValue(Value8Property, values[Start + 7]);
                SetValue(Value9Property, values[Start + 8]);
                SetValue(Value10Property, values[Start + 9]);
                SetValue(Value11Property, values[Start + 10]);
                SetValue(Value12Property, values[Start + 11]);
                SetValue(Value13Property, values[Start + 12]);
                SetValue(Value14Property, values[Start + 13]);
                SetValue(Value15Property, values[Start + 14]);
                SetValue(Value16Property, values[Start + 15]);
                SetValue(Value17Property, values[Start + 16]);
                SetValue(Value18Property, values[Start + 17]);
                SetValue(Value19Property, values[Start + 18]);
                SetValue(Value20Property, values[Start + 19]);
                SetValue(Value21Property, values[Start + 20]);
                SetValue(Value22Property, values[Start + 21]);
                SetValue(Value23Property, values[Start + 22]);
                SetValue(Value24Property, values[Start + 23]);
                SetValue(Value25Property, values[Start + 24]);
                SetValue(Value26Property, values[Start + 25]);
                SetValue(Value27Property, values[Start + 26]);
                SetValue(Value28Property, values[Start + 27]);
                SetValue(Value29Property, values[Start + 28]);
                SetValue(Value30Property, values[Start + 29]);
                SetValue(Value31Property, values[Start + 30]);
                SetValue(Value32Property, values[Start + 31]);
                // Returns so that the checked path below does not write the same cells a second
                // time.
                return;
            }

            // val walks from Start one index per cell. Once it passes valuesCount every later test
            // fails too, so cells past the list's end are left unchanged rather than cleared.
            // Example: with 40 items (valuesCount 39) and Start 32, Value1 to Value8 take indices
            // 32 to 39, and Value9 to Value32 keep their old values (0 for a new row).
            var val = Start;
            if (val <= valuesCount) SetValue(Value1Property, values[val]);
            // The pre-increment moves val to the next index before the test, so Value2 reads Start
            // + 1 and Value32 reads Start + 31, matching the unchecked path.
            if (++val <= valuesCount) SetValue(Value2Property, values[val]);
            if (++val <= valuesCount) SetValue(Value3Property, values[val]);
            if (++val <= valuesCount) SetValue(Value4Property, values[val]);
            if (++val <= valuesCount) SetValue(Value5Property, values[val]);
            if (++val <= valuesCount) SetValue(Value6Property, values[val]);
            if (++val <= valuesCount) SetValue(Value7Property, values[val]);
            if (++val <= valuesCount) SetValue(Value8Property, values[val]);
            if (++val <= valuesCount) SetValue(Value9Property, values[val]);
            if (++val <= valuesCount) SetValue(Value10Property, values[val]);
            if (++val <= valuesCount) SetValue(Value11Property, values[val]);
            if (++val <= valuesCount) SetValue(Value12Property, values[val]);
            if (++val <= valuesCount) SetValue(Value13Property, values[val]);
            if (++val <= valuesCount) SetValue(Value14Property, values[val]);
            if (++val <= valuesCount) SetValue(Value15Property, values[val]);
            if (++val <= valuesCount) SetValue(Value16Property, values[val]);
            if (++val <= valuesCount) SetValue(Value17Property, values[val]);
            if (++val <= valuesCount) SetValue(Value18Property, values[val]);
            if (++val <= valuesCount) SetValue(Value19Property, values[val]);
            if (++val <= valuesCount) SetValue(Value20Property, values[val]);
            if (++val <= valuesCount) SetValue(Value21Property, values[val]);
            if (++val <= valuesCount) SetValue(Value22Property, values[val]);
            if (++val <= valuesCount) SetValue(Value23Property, values[val]);
            if (++val <= valuesCount) SetValue(Value24Property, values[val]);
            if (++val <= valuesCount) SetValue(Value25Property, values[val]);
            if (++val <= valuesCount) SetValue(Value26Property, values[val]);
            if (++val <= valuesCount) SetValue(Value27Property, values[val]);
            if (++val <= valuesCount) SetValue(Value28Property, values[val]);
            if (++val <= valuesCount) SetValue(Value29Property, values[val]);
            if (++val <= valuesCount) SetValue(Value30Property, values[val]);
            if (++val <= valuesCount) SetValue(Value31Property, values[val]);
            if (++val <= valuesCount) SetValue(Value32Property, values[val]);
        }

        /// <summary>
        /// Returns the zero-based Start, not the one-based number shown in the label.
        /// </summary>
        public override int GetStart()
        {
            return Start;
        }

        #endregion
    }
}
