namespace Sympholight.Common.UserControls;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

/// <inheritdoc cref="VirtualizingPanel" />
/// <summary>
/// A type of <see cref="VirtualizingPanel"/> that virtualizes and wraps around content.
/// </summary>
public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
{
    /// <summary>
    /// The panel scrolls by moving this transform rather than by offsetting each child in arrange,
    /// so both offset setters must keep it in step with _scrollOffset.
    /// </summary>
    private readonly TranslateTransform _translateTransform = new TranslateTransform();
    private double _itemHeight;
    /// <summary>
    /// Size.Empty marks "item size unknown". MeasureOverride re-measures children while it holds
    /// this value, and the line-scroll methods fall back to a 10-unit step.
    /// </summary>
    private Size _itemSize = Size.Empty;
    private bool _scrollableHeight;
    private bool _scrollableWidth;
    private Size _scrollExtent = new Size(width: 0, height: 0);
    private Point _scrollOffset = new Point(x: 0, y: 0);
    private Size _scrollViewport = new Size(width: 0, height: 0);
    private int _totalRows;

    /// <inheritdoc />
    /// <summary>
    /// Constructs a VirtualizingWrapPanel.
    /// </summary>
    public VirtualizingWrapPanel() => RenderTransform = _translateTransform;

    /// <summary>
    /// Identifies the <see cref="ItemsPerColumnProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ItemsPerColumnProperty = DependencyProperty.Register(name: "ItemsPerColumn", propertyType: typeof(int), ownerType: typeof(VirtualizingWrapPanel), typeMetadata: new PropertyMetadata(defaultValue: 1));

    /// <summary>
    /// Identifies the <see cref="ItemsPerRowProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ItemsPerRowProperty = DependencyProperty.Register(name: "ItemsPerRow", propertyType: typeof(int), ownerType: typeof(VirtualizingWrapPanel), typeMetadata: new PropertyMetadata(defaultValue: 1));

    /// <summary>
    /// Controls the number of row when the scroll direction is vertical, if equal to 0, then is calculated based on the control's available size.
    /// </summary>
    public int ItemsPerColumn
    {
        get => (int)GetValue(dp: ItemsPerColumnProperty);
        set => SetValue(dp: ItemsPerColumnProperty, value: value);
    }

    /// <summary>
    /// Controls the number of column when the scroll direction is vertical, if equal to 0, then is calculated based on the control's available size.
    /// </summary>
    public int ItemsPerRow
    {
        get => (int)GetValue(dp: ItemsPerRowProperty);
        set => SetValue(dp: ItemsPerRowProperty, value: value);
    }

    /// <summary>
    /// Gets or sets a value that determines whether a <see cref="T:System.Windows.Controls.ScrollViewer" /> can scroll vertically.
    /// </summary>
    public bool CanVerticallyScroll
    {
        get => _scrollableHeight;
        set => _scrollableHeight = value;
    }

    /// <summary>
    /// Gets or sets a value that determines whether a <see cref="T:System.Windows.Controls.ScrollViewer" /> can scroll horizontally.
    /// </summary>
    public bool CanHorizontallyScroll
    {
        get => _scrollableWidth;
        set => _scrollableWidth = value;
    }

    /// <summary>
    /// Gets the size of the extent.
    /// </summary>
    public double ExtentWidth => _scrollExtent.Width;

    /// <summary>
    /// Gets the height of the extent.
    /// </summary>
    public double ExtentHeight => _scrollExtent.Height;

    /// <summary>
    /// Gets the size of the viewport for this content.
    /// </summary>
    public double ViewportWidth => _scrollViewport.Width;

    /// <summary>
    /// Gets the height of the viewport for this content.
    /// </summary>
    public double ViewportHeight => _scrollViewport.Height;

    /// <summary>
    /// Gets the scroll offset of this content.
    /// </summary>
    public double HorizontalOffset => _scrollOffset.X;

    /// <summary>
    /// Gets the scroll offset of this content.
    /// </summary>
    public double VerticalOffset => _scrollOffset.Y;

    /// <summary>
    /// Gets or sets a <see cref="T:System.Windows.Controls.ScrollViewer" /> element that controls scrolling behavior.
    /// </summary>
    public ScrollViewer ScrollOwner { get; set; }

    /// <summary>
    /// Scrolls up within content by one logical unit.
    /// </summary>
    public void LineUp()
    {
        if (_itemSize == Size.Empty)
        {
            // While no item size is known, a line step is a fixed 10 units instead of one item
            // height.
            SetVerticalOffset(offset: VerticalOffset - 10);
        }
        else
        {
            SetVerticalOffset(offset: VerticalOffset - _itemSize.Height);
        }
    }

    /// <summary>
    /// Scrolls down within content by one logical unit.
    /// </summary>
    public void LineDown()
    {
        if (_itemSize == Size.Empty)
        {
            SetVerticalOffset(offset: VerticalOffset + 10);
        }
        else
        {
            SetVerticalOffset(offset: VerticalOffset + _itemSize.Height);
        }
    }

    /// <summary>
    /// Scrolls left within content by one logical unit.
    /// </summary>
    public void LineLeft()
    {
        if (_itemSize == Size.Empty)
        {
            SetHorizontalOffset(offset: HorizontalOffset - 10);
        }
        else
        {
            SetHorizontalOffset(offset: HorizontalOffset - _itemSize.Width);
        }
    }

    /// <summary>
    /// Scrolls right within content by one logical unit.
    /// </summary>
    public void LineRight()
    {
        if (_itemSize == Size.Empty)
        {
            SetHorizontalOffset(offset: HorizontalOffset + 10);
        }
        else
        {
            SetHorizontalOffset(offset: HorizontalOffset + _itemSize.Width);
        }
    }

    /// <summary>
    /// Scrolls up within content by one page.
    /// </summary>
    public void PageUp() => SetVerticalOffset(offset: _scrollOffset.Y - _scrollViewport.Height);

    /// <summary>
    /// Scrolls down within content by one page.
    /// </summary>
    public void PageDown() => SetVerticalOffset(offset: _scrollOffset.Y + _scrollViewport.Height);

    /// <summary>
    /// Scrolls left within content by one page.
    /// </summary>
    public void PageLeft() => SetHorizontalOffset(offset: HorizontalOffset - _scrollViewport.Width);

    /// <summary>
    /// Scrolls right within content by one page.
    /// </summary>
    public void PageRight() => SetHorizontalOffset(offset: HorizontalOffset + _scrollViewport.Width);

    /// <summary>
    /// Scrolls up within content.
    /// </summary>
    public void MouseWheelUp()
    {
        SetVerticalOffset(offset: VerticalOffset - 10);
    }

    /// <summary>
    /// Scrolls down within content.
    /// </summary>
    public void MouseWheelDown()
    {
        SetVerticalOffset(offset: VerticalOffset + 10);
    }

    /// <summary>
    /// Scrolls left within content.
    /// </summary>
    public void MouseWheelLeft()
    {
        SetHorizontalOffset(offset: HorizontalOffset - 10);
    }

    /// <summary>
    /// Scrolls right within content.
    /// </summary>
    public void MouseWheelRight()
    {
        SetHorizontalOffset(offset: HorizontalOffset + 10);
    }

    /// <summary>
    /// Set the <see cref="P:Sympholight.Common.UserControls.VirtualizingWrapPanel.HorizontalOffset" /> to the passed value.
    /// </summary>
    /// <param name="offset"/>
    public void SetHorizontalOffset(double offset)
    {
        // Offsets are clamped to the range 0 to extent minus viewport. NaN, negatives, or content
        // that fits entirely in the viewport all reset to 0. For example, an extent of 500 and a
        // viewport of 200 cap the offset at 300.
        if (double.IsNaN(d: offset) || offset < 0 || _scrollViewport.Width >= _scrollExtent.Width)
        {
            offset = 0;
        }
        else if (offset + _scrollViewport.Width >= _scrollExtent.Width)
        {
            offset = _scrollExtent.Width - _scrollViewport.Width;
        }

        _scrollOffset.X = offset;

        ScrollOwner?.InvalidateScrollInfo();

        // The transform is negated, so a positive offset moves the content left.
        _translateTransform.X = -offset;

        // Force us to realize items from the new offset
        InvalidateMeasure();
    }

    /// <summary>
    /// Set the <see cref="P:Sympholight.Common.UserControls.VirtualizingWrapPanel.VerticalOffset" /> to the passed value.
    /// </summary>
    /// <param name="offset"/>
    public void SetVerticalOffset(double offset)
    {
        // The clamping here uses the same rule as SetHorizontalOffset, applied to heights.
        if (double.IsNaN(d: offset) || offset < 0 || _scrollViewport.Height >= _scrollExtent.Height)
        {
            offset = 0;
        }
        else if (offset + _scrollViewport.Height >= _scrollExtent.Height)
        {
            offset = _scrollExtent.Height - _scrollViewport.Height;
        }

        _scrollOffset.Y = offset;

        ScrollOwner?.InvalidateScrollInfo();

        _translateTransform.Y = -offset;

        // Force us to realize items from the new offset
        InvalidateMeasure();
    }

    /// <summary>
    /// Forces content to scroll until the coordinate space of a <see cref="T:System.Windows.Media.Visual" /> object is visible.
    /// </summary>
    /// <returns>
    /// A System.Windows.Rect that is visible.
    /// </returns>
    /// <param name="visual">A System.Windows.Media.Visual that becomes visible.</param><param name="rectangle">A bounding rectangle that identifies the coordinate space to make visible.</param>
    public Rect MakeVisible(Visual visual, Rect rectangle)
    {
        if (visual is ListBoxItem item)
        {
            var itemsOwner = ItemsControl.GetItemsOwner(element: this);
            // This is null when the panel has no items owner. The cast below is reached only when
            // itemsOwner is non-null, which makes the index a value.
            var itemIndex = itemsOwner?.Items.IndexOf(item: item.Content);

            if (itemsOwner != null && item != null)
            {
                return MakeRectangleVisible(rectangle: rectangle, index: (int)itemIndex);
            }
        }

        return new Rect();
    }

    /// <summary>
    /// Forces content to scroll until the coordinate space of the item at index is visible.
    /// </summary>
    /// <returns>
    /// A System.Windows.Rect that is visible.
    /// </returns>
    /// <param name="index">The index of the item to target.</param><param name="rectangle">A bounding rectangle that identifies the coordinate space to make visible.</param>
    public Rect MakeVisible(int index, Rect rectangle)
    {
        var itemsOwner = ItemsControl.GetItemsOwner(element: this);

        if (itemsOwner != null && index >= 0 && index < itemsOwner.Items.Count)
        {
            return MakeRectangleVisible(rectangle: rectangle, index: index);
        }

        return new Rect();
    }

    /// <summary>
    /// Makes the rectangle visible at the index.
    /// </summary>
    /// <param name="rectangle">The rectangle.</param>
    /// <param name="index">The index.</param>
    /// <returns></returns>
    private Rect MakeRectangleVisible(Rect rectangle, int index)
    {
        var firstVisibleRow = FirstVisibleRow();
        // This divides by the item height. While _itemSize is Size.Empty its height is negative
        // infinity, so the quotient collapses and lastVisibleRow equals firstVisibleRow.
        var lastVisibleRow = firstVisibleRow + (int)Math.Floor(d: _scrollViewport.Height / _itemSize.Height);

        // Items are laid out column-major, ItemsPerColumn per column. For example, with
        // ItemsPerColumn = 4, index 9 falls in row 1.
        var rowOfItem = index % ItemsPerColumn;

        if (rowOfItem < firstVisibleRow)
        {
            SetVerticalOffset(offset: rowOfItem * _itemSize.Height);

            return rectangle;
        }
        else if (rowOfItem > lastVisibleRow)
        {
            var rows = rowOfItem - lastVisibleRow + 1;

            SetVerticalOffset(offset: _scrollOffset.Y + rows * _itemSize.Height);

            return rectangle;
        }

        // An empty Rect is returned when the row is already in view and no scroll happened.
        return new Rect();
    }

    /// <inheritdoc />
    /// <summary>
    /// Measure the children.
    /// </summary>
    /// <param name="availableSize">Size that has been available.</param>
    /// <returns>
    /// Desired size.
    /// </returns>
    protected override Size MeasureOverride(Size availableSize)
    {
        if (ItemsControl.GetItemsOwner(element: this) == null || ItemsControl.GetItemsOwner(element: this).Items.Count == 0)
        {
            // With no owner or no items, nothing is generated and the last viewport is reported
            // back unchanged.
            return _scrollViewport;
        }

        // A wait cursor is shown for the length of the measure pass and cleared at the end. An
        // exception thrown before the end would leave it set.
        Mouse.OverrideCursor = Cursors.Wait;

        var itemCount = ItemsControl.GetItemsOwner(element: this).Items.Count;

        _totalRows = 0;

        var shouldRecalculateItemSize = _itemSize == Size.Empty;

        var internalChildren = InternalChildren;
        var itemContainerGenerator = ItemContainerGenerator;
        var rowNumber = 0;

        var firstVisibleRow = GetFirstVisibleRow();

        // Generation starts one row above the first visible one, so a partly scrolled-in row is
        // realized as well.
        if (firstVisibleRow > 1)
        {
            firstVisibleRow -= 1;
        }

        var columnNumber = 0;
        // This is the number of items to realize per column before jumping to the next column.
        // Until an item height is known the division by zero gives infinity, and the cast turns
        // that into an undefined integer. The value is reset below once a child is measured.
        var currentRow = (int)(_scrollViewport.Height / _itemHeight);
        var firstRow = FirstVisibleRow();

        do
        {
            var generatorPosition = itemContainerGenerator.GeneratorPositionFromIndex(itemIndex: firstRow);

            // When the position lies between realized items (Offset != 0), the insertion index is
            // one past the Index.
            firstRow = generatorPosition.Offset == 0 ? generatorPosition.Index : generatorPosition.Index + 1;

            using (itemContainerGenerator.StartAt(position: generatorPosition, direction: GeneratorDirection.Forward, allowStartAtRealizedItem: true))
            {
                while (itemContainerGenerator.GenerateNext(isNewlyRealized: out var newlyRealized) is UIElement child)
                {
                    if (newlyRealized)
                    {
                        // Newly realized containers must be inserted at the matching child index
                        // so that Children order follows item order, which ArrangeOverride relies
                        // on.
                        if (firstRow >= internalChildren.Count)
                        {
                            AddInternalChild(child: child);
                        }
                        else
                        {
                            InsertInternalChild(index: firstRow, child: child);
                        }

                        ItemContainerGenerator.PrepareItemContainer(container: child);
                    }

                    if (shouldRecalculateItemSize)
                    {
                        try
                        {
                            // Measuring with infinite size gives the item's natural size. The
                            // largest width and height seen become the uniform cell size.
                            child.Measure(availableSize: new Size(width: double.PositiveInfinity, height: double.PositiveInfinity));
                        }
                        catch (Exception)
                        {
                            // A child that fails to measure is skipped and does not affect the
                            // cell size.
                            continue;
                        }

                        if (_itemSize != child.DesiredSize)
                        {
                            var maxItemWidth = Math.Max(val1: _itemSize.Width, val2: child.DesiredSize.Width);
                            var maxItemHeight = Math.Max(val1: _itemSize.Height, val2: child.DesiredSize.Height);

                            _itemSize = new Size(width: maxItemWidth, height: maxItemHeight);

                            _itemHeight = maxItemHeight;

                            // This is the number of columns that fit the available width, never
                            // less than 1. For example, a width of 350 with 100-wide cells gives
                            // 3.
                            ItemsPerRow = (int)Math.Floor(d: availableSize.Width / _itemSize.Width);

                            if (ItemsPerRow <= 0)
                            {
                                ItemsPerRow = 1;
                            }

                            // This is the number of rows needed for all items. For example, 10
                            // items across 3 columns gives 4.
                            ItemsPerColumn = (int)Math.Ceiling(itemCount / (double)ItemsPerRow);

                            // A full viewport's height of rows is realized per column in each
                            // pass.
                            currentRow = (int)Math.Ceiling(availableSize.Height / maxItemHeight);
                        }
                        else
                        {
                            child.Measure(availableSize: _itemSize);
                        }
                    }

                    if (rowNumber >= currentRow)
                    {
                        columnNumber++;
                        rowNumber = 0;
                        // Generation skips to the start of the next column, offset by the first
                        // visible row.
                        firstRow = ItemsPerColumn * columnNumber + firstVisibleRow;

                        break;
                    }
                    else
                    {
                        firstRow += 1;
                        rowNumber += 1;
                    }
                }
            }
        }
        while (columnNumber < ItemsPerRow && firstRow < itemCount);

        if (ItemsPerRow > 1)
        {
            // The total row count drives ExtentHeight in UpdateScrollInfo.
            _totalRows = (int)Math.Ceiling(itemCount / (double)ItemsPerRow);
        }
        else
        {
            _totalRows = itemCount;
        }

        UpdateScrollInfo(availableSize: availableSize);

        Mouse.OverrideCursor = null;

        return _scrollViewport;
    }

    /// <inheritdoc />
    /// <summary>
    /// Arrange the children.
    /// </summary>
    /// <param name="finalSize">Size that has been available.</param>
    /// <returns>
    /// Desired size.
    /// </returns>
    protected override Size ArrangeOverride(Size finalSize)
    {
        var generator = ItemContainerGenerator;

        lock (Children.SyncRoot)
        {
            for (var counterRow = 0; counterRow < Children.Count; counterRow += 1)
            {
                var child = Children[index: counterRow];

                var firstRow = generator.IndexFromGeneratorPosition(new GeneratorPosition(index: counterRow, offset: 0));
                // This is the row within the column-major layout, despite its name. Column = index
                // / ItemsPerColumn, row = index % ItemsPerColumn.
                var remainingColumns = firstRow % ItemsPerColumn;
                var columnNumber = Math.Floor(d: firstRow / (double)ItemsPerColumn);

                child.Arrange(new Rect(x: columnNumber * _itemSize.Width, y: remainingColumns * _itemSize.Height, width: _itemSize.Width, height: _itemSize.Height));
            }
        }

        return finalSize;
    }

    /// <inheritdoc />
    /// <summary>
    /// Bring the given item into view.
    /// </summary>
    /// <param name="index">Index of the item to be showed.</param>
    protected override void BringIndexIntoView(int index) => UpdateScrollOffsetToBringItemIntoView(index);

    /// <inheritdoc />
    /// <summary>
    /// Items changed.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="args">Event arguments.</param>
    protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
    {
        // Any change in the collection forces the item size and the layout to be measured again.
        _itemSize = Size.Empty;

        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                // Containers for the removed or moved items are dropped from the children so
                // indices stay aligned with the generator.
                RemoveInternalChildRange(index: args.Action == NotifyCollectionChangedAction.Move ? args.OldPosition.Index : args.Position.Index, range: args.ItemUICount);
                SetVerticalOffset(offset: 0);
                return;
            case NotifyCollectionChangedAction.Reset:
                break;
            default:
                return;
        }

        // A reset sets the offset to 1, not 0. It is then clamped as usual.
        SetVerticalOffset(offset: 1);
    }

    /// <summary>
    /// On initialized.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnInitialized(EventArgs e)
    {
        SizeChanged += OnSizeChanged;

        base.OnInitialized(e: e);
    }

    /// <summary>
    /// Gets the first visible row.
    /// </summary>
    private int FirstVisibleRow() => GetFirstVisibleRow();

    /// <summary>
    /// Gets the first visible row.
    /// </summary>
    private int GetFirstVisibleRow()
    {
        if (_itemHeight <= 0)
        {
            return 0;
        }

        // Rounding up means a row that is only partly scrolled past is not counted as visible.
        // MeasureOverride compensates by stepping back one row.
        return (int)Math.Ceiling(a: _scrollOffset.Y / _itemHeight);
    }

    /// <summary>
    /// Updates the scroll info.
    /// </summary>
    /// <param name="availableSize">Size of the available.</param>
    private void UpdateScrollInfo(Size availableSize)
    {
        if (_scrollViewport != availableSize)
        {
            _scrollViewport = availableSize;

            ScrollOwner?.InvalidateScrollInfo();
        }

        // See how many rows we can have

        var extentHeight = _totalRows * _itemHeight;

        // The 0.1 tolerance avoids invalidating the ScrollOwner over floating-point noise.
        if (Math.Abs(value: extentHeight - _scrollExtent.Height) > .1)
        {
            _scrollExtent.Height = extentHeight;

            // The viewport keeps the available height on this axis.
            _scrollViewport.Height = availableSize.Height;

            ScrollOwner?.InvalidateScrollInfo();
        }

        // The horizontal extent is a single item width, not ItemsPerRow widths.
        var extentWidth = _itemSize.Width;

        if (Math.Abs(value: extentWidth - _scrollExtent.Width) > .1)
        {
            _scrollExtent.Width = extentWidth;

            _scrollViewport.Width = extentWidth;

            ScrollOwner?.InvalidateScrollInfo();
        }
    }

    /// <summary>
    /// Updates the scroll offset to bring the selected item into view.
    /// </summary>
    /// <param name="index">The index.</param>
    private void UpdateScrollOffsetToBringItemIntoView(int index)
    {
        var row = 0;

        if (ItemsPerColumn > 1)
        {
            row = index % ItemsPerColumn;
        }

        // The item's column and row are converted to offsets in units of the item size.
        SetHorizontalOffset(offset: Math.Floor(d: index / (double)ItemsPerColumn) * _itemSize.Width);

        SetVerticalOffset(offset: row * _itemSize.Height);
    }

    /// <summary>
    /// Called when [size changed].
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event arguments.</param>
    private void OnSizeChanged(object sender, EventArgs e)
    {
        // If the width has changed, we need to remeasure the itens, so let's do some reset
        // to enforce this
        if (Math.Abs(value: _scrollViewport.Width) > 0.1)
        {
            // The cached layout is cleared and a synchronous re-measure is run at the panel's
            // new size. Setting ItemsPerRow to 0 also ends the generation loop in
            // MeasureOverride after its first pass.
            _itemSize = Size.Empty;
            ItemsPerRow = 0;
            ItemsPerColumn = 0;

            MeasureOverride(availableSize: RenderSize);
            BringIndexIntoView(index: 0);
        }
    }
}
