/*
 * Displays 16 consecutive bytes of a shared byte list as one grid row. Each row is fixed to a
 * start index when it is built. Its cells are the dependency properties Value1 to Value16 plus a
 * StartAddress label, so bindings see changes without PropertyChanged. Update can be called again
 * with a newer list to refresh the same 16 positions.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sympholight
{
    public class GridRowView16 : GridRowView
    {
        /// <summary>
        /// Row label text, not a byte; it holds the 1-based position of the row's first byte
        /// followed by a dot.
        /// </summary>
        public static readonly DependencyProperty StartAddressProperty =
            DependencyProperty.Register("StartAddress", typeof(string), typeof(GridRowView16));

        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register("Value1", typeof(byte), typeof(GridRowView16));

        /// <summary>
        /// Registration order in the source does not matter, because each property is registered
        /// under its own name. Value10 to Value16 are declared here before Value2.
        /// </summary>
        public static readonly DependencyProperty Value10Property =
            DependencyProperty.Register("Value10", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value11Property =
            DependencyProperty.Register("Value11", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value12Property =
            DependencyProperty.Register("Value12", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value13Property =
            DependencyProperty.Register("Value13", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value14Property =
            DependencyProperty.Register("Value14", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value15Property =
            DependencyProperty.Register("Value15", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value16Property =
            DependencyProperty.Register("Value16", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value2Property =
           DependencyProperty.Register("Value2", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value3Property =
            DependencyProperty.Register("Value3", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value4Property =
            DependencyProperty.Register("Value4", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value5Property =
            DependencyProperty.Register("Value5", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value6Property =
            DependencyProperty.Register("Value6", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value7Property =
            DependencyProperty.Register("Value7", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value8Property =
            DependencyProperty.Register("Value8", typeof(byte), typeof(GridRowView16));

        public static readonly DependencyProperty Value9Property =
            DependencyProperty.Register("Value9", typeof(byte), typeof(GridRowView16));

        /// <summary>
        /// Zero-based index of the row's first byte. It is readonly, so Update refreshes values but
        /// never moves the row.
        /// </summary>
        private readonly int internStart;

        private int Start
        {
            get { return internStart; }
        }

        public GridRowView16(int start, List<byte> values)
        {
            internStart = start;
            // The label is 1-based: a row built with start 32 shows "33.".
            SetValue(StartAddressProperty, (start+1).ToString() + ".");
            this.Update(values);
        }

        /// <summary>
        /// Value n is read from index Start + n - 1. A row with start 16 reads indices 16 to 31.
        /// The list needs at least Start + 16 entries, or the List indexer throws after the earlier
        /// cells have already been set. No PropertyChanged is raised here, because dependency
        /// property changes already notify bindings.
        /// </summary>
        public override void Update(List<byte> values)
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
        }

        public override int GetStart()
        {
            return Start;
        }

    }
}
