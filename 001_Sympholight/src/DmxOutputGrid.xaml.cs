/*
 * Shows one page of DMX patch bytes in a grid, with a page control for choosing the page. The
 * public Update receives the page count and one byte array per page. It keeps the current page at
 * 1 or above and marks a re-layout when the page's length changes. It then hands that page to the
 * private Update, which either resets the column count or pushes the data. The orientation
 * handlers set _wide and request a refresh, which is applied on the next Update call that has
 * data.
 */
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Sympholight
{
	public partial class DmxOutputGrid : UserControl
	{
		#region Fields

		/// <summary>
		/// Byte length of the page last shown; a different length forces a column re-layout.
		/// </summary>
		private int _lastLength;
		/// <summary>
		/// Set by a length change or an orientation switch, and cleared at the end of the next
		/// Update.
		/// </summary>
		private bool _refresh;
		/// <summary>
		/// Only the call that raises this from 0 to 1 renders; overlapping calls skip rendering
		/// until it is reset to 0.
		/// </summary>
		private int _taskCount;
		private bool _wide;

		#endregion Fields

		#region Constructors

		public DmxOutputGrid()
		{
			_wide = false;

			InitializeComponent();
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Pages are 1-based, so page p reads patchBytes[p - 1].
		/// </summary>
		internal void Update(int count, ref byte[][] patchBytes)
		{
			if (count > 0)
			{
				var p = this.pcPage.CurrentPage;
				if (p < 1)
				{
					p = 1;
					this.pcPage.CurrentPage = 1;
				}

				this.pcPage.PageCount = count;
				var l = patchBytes[p - 1].Length;
				if (_lastLength != l)
				{
					_lastLength = l;
					_refresh = true;
				}

				if (Interlocked.Increment(ref _taskCount) == 1)
				{
					var bytes = patchBytes[p - 1].ToList();
					Update(bytes, _refresh);
					Interlocked.Exchange(ref _taskCount, 0);
				}

				_refresh = false;
			}
			else
			{
				this.pcPage.PageCount = 1;
				_refresh = false;
			}
		}

		private void OnDmxOutpuMatrixOrientationWide(object sender, RoutedEventArgs e)
		{
			_wide = false;
			_refresh = true;
		}

		private void OnDmxOutpuMatrixOrientationNarrow(object sender, RoutedEventArgs e)
		{
			_wide = true;
			_refresh = true;
		}

		private void HighlightChangesButtonClick(object sender, RoutedEventArgs e)
		{
			this.dmxGridUc.HighlightDmxChanges = this.tbHighlightChanges.IsChecked == true;
		}

		private void Update(IReadOnlyList<byte> bytes, bool refresh)
		{
			if (refresh)
			{
				// A refresh only sets the column count (16 when _wide, else 32); the bytes are
				// pushed on a later call without refresh.
				this.dmxGridUc.DmxColumnCount = _wide ? 16 : 32;
			}
			else
			{
				this.dmxGridUc.UpdateDmxData(bytes);
			}
		}

		#endregion Methods
	}
}
