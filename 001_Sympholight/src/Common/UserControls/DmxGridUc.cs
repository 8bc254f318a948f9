/*
 * Renders a list of bytes as a grid of numbered rows, drawing everything directly in OnRender
 * rather than through child elements. UpdateDmxData copies new bytes into DmxCell objects and
 * marks the cells whose value changed. OnRender then lays the cells out in rows of _columnCount
 * values behind an index column, and commits each cell as it draws it, so a highlight lasts until
 * the next render. Both paths take _cellsLock with TryEnter: an update that meets a render in
 * progress is dropped and returns false, and a render that meets an update draws only the base
 * content. MeasureOverride has to run before rendering because it sets the row height and the
 * column widths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Sympholight.Annotations;

namespace Sympholight.Common.UserControls
{
	/// <summary>
	/// Interaction logic for DmxGridUc.xaml
	/// </summary>
	public partial class DmxGridUc : INotifyPropertyChanged
	{
		/// <summary>
		/// Class for whats going to be rendered
		/// </summary>
		internal sealed class DmxCell
		{
			/// <summary>
			/// previousValue holds the value the last render drew and currentValue the latest one
			/// received; the two highlight flags form the same pair.
			/// </summary>
			public byte previousValue;
			public byte currentValue;
			public bool wasHighlighted;
			public bool isHighlighted;

			public DmxCell()
			{
				previousValue = 0;
				currentValue = 0;
				wasHighlighted = false;
				isHighlighted = false;
			}

			/// <summary>
			/// Stores the new value and returns whether it differs from the last committed one. The
			/// highlight is set only when highlighting is on and the value changed. With previous
			/// 10 and new 12 both the flag and the result are true; a second Update with 12 after
			/// Commit gives false for both.
			/// </summary>
			public bool Update(byte value, bool highlightChanges)
			{
				currentValue = value;
				isHighlighted = !highlightChanges ? false : currentValue != previousValue ? true : false;
				return previousValue != currentValue ? true : false;
			}

			/// <summary>
			/// Called by DrawCells once the cell is drawn, so the next Update compares against what
			/// is on screen and can detect a highlight that must be cleared.
			/// </summary>
			public void Commit()
			{
				previousValue = currentValue;
				wasHighlighted = isHighlighted;
			}
		}

		private readonly Typeface _typeface;

		/// <summary>
		/// Set by MeasureOverride from the measured sample text and read by OnRender and DrawCells.
		/// </summary>
		private int _indexColumnWidth;
		private int _valueColumnWidth;

        private readonly List<DmxCell> _cells = new List<DmxCell>();
        private readonly object _cellsLock = new object();

        private int _rowHeight;
        private bool _highlightChanges = true;
		private int _columnCount = 64;

		private readonly double _pixelsPerDip;

		public DmxGridUc()
		{
			InitializeComponent();
			_typeface = new Typeface(FontFamily.Source);
			_pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
		}

		#region DPs

		public static readonly DependencyProperty AlternatingRowBackgroundProperty = DependencyProperty.Register(
			"AlternatingRowBackground", typeof(Brush), typeof(DmxGridUc), new FrameworkPropertyMetadata(Brushes.LightGray));

		public Brush AlternatingRowBackground
		{
			get { return (Brush)GetValue(AlternatingRowBackgroundProperty); }
			set
			{
				SetValue(AlternatingRowBackgroundProperty, value);
				OnPropertyChanged("AlternatingRowBackground");
			}
		}

		public static readonly DependencyProperty DmxColumnCountProperty = DependencyProperty.Register(
			"DmxColumnCount", typeof(int), typeof(DmxGridUc), new FrameworkPropertyMetadata(64,
				(d, e) => { ((DmxGridUc)d)._columnCount = (int)e.NewValue; ((DmxGridUc)d).InvalidateVisual(); }));

		public int DmxColumnCount
		{
			get { return (int)GetValue(DmxColumnCountProperty); }
			set
			{
				SetValue(DmxColumnCountProperty, value);
				// The value is cached in a field because the render and update code read
				// _columnCount rather than the dependency property. A value set through a binding
				// or style is copied into the field by the property-changed callback.
				_columnCount = value;
				OnPropertyChanged("DmxColumnCount");

				InvalidateVisual();
			}
		}

		public static readonly DependencyProperty HighlightDmxChangesProperty = DependencyProperty.Register(
			"HighlightDmxChanges", typeof(bool), typeof(DmxGridUc), new FrameworkPropertyMetadata(true,
				(d, e) => ((DmxGridUc)d)._highlightChanges = (bool)e.NewValue));

		public bool HighlightDmxChanges
		{
			get { return (bool)GetValue(HighlightDmxChangesProperty); }
			set
			{
				SetValue(HighlightDmxChangesProperty, value);
				// Cached for UpdateDmxData. Like the column count, the property-changed callback
				// also keeps it in step with bindings and styles.
				_highlightChanges = value;
				OnPropertyChanged("HighlightDmxChanges");
			}
		}

		public static readonly DependencyProperty HighlightedForegroundProperty = DependencyProperty.Register(
			"HighlightedForeground", typeof(Brush), typeof(DmxGridUc), new FrameworkPropertyMetadata(Brushes.Red));

		public Brush HighlightedForeground
		{
			get { return (Brush)GetValue(HighlightedForegroundProperty); }
			set
			{
				SetValue(HighlightedForegroundProperty, value);
				OnPropertyChanged("HighlightedForeground");
			}
		}

		public static readonly DependencyProperty IndexColumnBackgroundProperty = DependencyProperty.Register(
			"IndexColumnBackground", typeof(Brush), typeof(DmxGridUc), new FrameworkPropertyMetadata(Brushes.Gray));

		public Brush IndexColumnBackground
		{
			get { return (Brush)GetValue(IndexColumnBackgroundProperty); }
			set
			{
				SetValue(IndexColumnBackgroundProperty, value);
				OnPropertyChanged("IndexColumnBackground");
			}
		}

		public static readonly DependencyProperty IndexColumnHighlightedBackgroundProperty = DependencyProperty.Register(
			"IndexColumnHighlightedBackground", typeof(Brush), typeof(DmxGridUc), new FrameworkPropertyMetadata(Brushes.DarkGray));

		public Brush IndexColumnHighlightedBackground
		{
			get { return (Brush)GetValue(IndexColumnHighlightedBackgroundProperty); }
			set
			{
				SetValue(IndexColumnHighlightedBackgroundProperty, value);
				OnPropertyChanged("IndexColumnHighlightedBackground");
			}
		}

		#endregion


		/// <summary>
		/// Returns false without touching any cell when a render holds the lock, so the caller must
		/// resend the data to have it shown. When the byte count differs from the cell count, all
		/// cells are replaced and their previous values reset to 0, so every non-zero byte shows as
		/// highlighted on the next render.
		/// </summary>
		public bool UpdateDmxData(IReadOnlyList<byte> universeBytes)
		{
			if (Monitor.TryEnter(_cellsLock))
			{
				var hasChanged = false;
				if (universeBytes.Count != CellCount())
				{
					ResizeCells(universeBytes.Count);
				}

				for (var i = 0; i < universeBytes.Count; i += 1)
				{
					var p = _cells[i];
					if (p != null)
					{
						// A cell also counts as changed when only its highlight flips, such as a
						// value that was highlighted last render and is now unchanged, so the
						// redraw that removes the highlight is requested.
						if (p.Update(universeBytes[i], _highlightChanges) || p.isHighlighted != p.wasHighlighted)
						{
							hasChanged = true;
						}
					}
				}
				// The lock is released before InvalidateVisual, which only queues a render, so
				// OnRender can take the lock later.
				Monitor.Exit(_cellsLock);

				if(hasChanged)
					InvalidateVisual();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Sizes rows and columns from sample strings in the current font. A row is 1.3 times the
		/// taller text and at least 16; each column is 1.3 times its sample width and at least 6. A
		/// text height of 15 gives a row of 20 (19.5 rounded up).
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			var indexSize = MeasureText("0000");

			var stringSize = MeasureText("0.255");
			_rowHeight = (int)Math.Ceiling(Math.Max(indexSize.Height, stringSize.Height) * 1.3);
			if (_rowHeight < 16) _rowHeight = 16;

			_indexColumnWidth = (int)Math.Ceiling(indexSize.Width * 1.3);
			if (_indexColumnWidth < 6) _indexColumnWidth = 6;

			_valueColumnWidth = (int)Math.Ceiling(stringSize.Width * 1.3);
			if (_valueColumnWidth < 6) _valueColumnWidth = 6;


			return base.MeasureOverride(constraint);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (Monitor.TryEnter(_cellsLock))
			{
				// One row per _columnCount cells by integer division, so 512 cells at 64 columns
				// gives 8 rows; the width adds the index column to the value columns.
				var h = (_columnCount == 0 ? 0 : CellCount() / _columnCount) * _rowHeight;
				var w = _columnCount * _valueColumnWidth + _indexColumnWidth;

				Height = h;
				Width = w;

				drawingContext.DrawRectangle(Brushes.DarkGray, null, new Rect(0, 1, _indexColumnWidth, Height));
				DrawCells(drawingContext);

				Monitor.Exit(_cellsLock);
			}
			else
			{
				base.OnRender(drawingContext);
			}
		}


		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}


		private void ResizeCells(int count)
		{
			_cells.Clear();

			for (var i = 0; i < count; i += 1)
			{
				_cells.Add(new DmxCell());
			}
		}

		/// <summary>
		/// Walks the cells row by row. Column 0 of each row is the index cell: it draws the row
		/// background and the 1-based number of the row's first cell, without consuming a cell.
		/// Columns 1 to _columnCount each draw and commit one cell. With 64 columns, row 0 is
		/// labelled 1. and holds cells 0 to 63, and row 1 is labelled 65.
		/// </summary>
		private void DrawCells(DrawingContext drawingContext)
		{
			int row = 0;
			var col = 0;

			var byteIndex = 0;

			while (byteIndex < _cells.Count)
			{
				// A row has _columnCount + 1 slots because of the index column.
				if (col == _columnCount + 1)
				{
					row += 1;
					col = 0;
				}

				var isLightRow = row % 2 == 0;

				int x = 0;
				var y = row * _rowHeight;
				Brush fg = Foreground;
				int w = _valueColumnWidth;
				string text;

				if (col == 0)
				{
					// Even rows get the alternating background over the full width plus the
					// highlighted index background; odd rows get only the plain index background.
					if (isLightRow)
					{
						drawingContext.DrawRectangle(AlternatingRowBackground, null, new Rect(1, y, ActualWidth, _rowHeight));
						drawingContext.DrawRectangle(IndexColumnHighlightedBackground, null, new Rect(0, y, _indexColumnWidth, _rowHeight));
					}
					else
					{
						drawingContext.DrawRectangle(IndexColumnBackground, null, new Rect(0, y, _indexColumnWidth, _rowHeight));
					}


					w = _indexColumnWidth;
					text = (byteIndex + 1) + ".";
				}
				else
				{
					var cell = _cells[byteIndex];
					x = _indexColumnWidth + _valueColumnWidth * (col - 1);
					text = cell.currentValue + "";

					if (cell.isHighlighted)
					{
						fg = HighlightedForeground;
					}

					// Committing here, after the highlight has been read for the brush, is what
					// ends a highlight at the following render.
					cell.Commit();
				}

				var textSpace = new Rect(x, y, w, _rowHeight);
				// Widens the box by 1 on each side and shrinks it by 2 at the top and bottom.
				textSpace.Inflate(1, -2);

				DrawText(drawingContext, textSpace, text, fg, TextAlignment.Center);

				if (col != 0)
				{
					byteIndex += 1;
				}

				col += 1;
			}
		}

		private void DrawText(DrawingContext drawingContext, Rect area, string text, Brush brush, TextAlignment alignment)
		{
			var ft = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, _typeface, FontSize, brush,
				null, TextFormattingMode.Ideal, _pixelsPerDip)
			{
				TextAlignment = alignment,
				MaxTextWidth = area.Width,
				MaxTextHeight = area.Height,
				Trimming = TextTrimming.CharacterEllipsis
			};

			drawingContext.DrawText(ft, new Point(area.Left, area.Top));
		}

		private int CellCount() => _cells.Count;

		private Size MeasureText(string text)
		{
			var ft = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, _typeface, FontSize,
				Foreground, null, TextFormattingMode.Ideal);

			return new Size(ft.Width, ft.Height);
		}
	}
}
