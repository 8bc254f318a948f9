/*
 * Keeps one Bgra32 WriteableBitmap that every ThumbnailImage in the collection draws into, and
 * shows that bitmap in the image element. Items added to the collection get the current bitmap as
 * their target. A resize builds a new bitmap and hands it to every item. UpdateThumbnail re-wraps
 * the bitmap on the dispatcher thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Sympholight.Timeline.View
{
    public partial class ThumbnailPresenterGui
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption),
            typeof(string),
            typeof(ThumbnailPresenterGui),
            new FrameworkPropertyMetadata(""));

        readonly ObservableCollection<ThumbnailImage> thumbStackItems;

        WriteableBitmap bitmap;

        public ThumbnailPresenterGui()
        {
            var width = 213;
            var height = 120;
            thumbStackItems = new ObservableCollection<ThumbnailImage>();
            // Subscribed before any item can be added, so each added item gets the bitmap.
            ThumbStackItems.CollectionChanged += ThumbStackItemsOnCollectionChanged;
            InitializeComponent();
            // Placeholder surface at 96 dpi, replaced on resize; image exists only after
            // InitializeComponent.
            bitmap = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
            image.Source = bitmap;
        }

        public string Caption
        {
            set => SetValue(CaptionProperty, value);
        }

        public ObservableCollection<ThumbnailImage> ThumbStackItems => thumbStackItems;

        public void RemoveItems(int neededImages, int diff)
        {
            for (int i = 0; i < diff; i += 1)
            {
                // Each removal shifts later items down, so neededImages 3 and diff 2 removes the
                // items first at indexes 3 and 4; throws if too few remain.
                ThumbStackItems.RemoveAt(neededImages);
            }
        }

        public void UpdateThumbnail()
        {
            // Image.Source may only be set on the dispatcher thread; Invoke blocks the caller
            // until it is done.
            if (Application.Current.Dispatcher.Thread == Thread.CurrentThread)
            {
                image.Source = new FormatConvertedBitmap(bitmap, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => { image.Source = new FormatConvertedBitmap(bitmap, System.Windows.Media.PixelFormats.Bgra32, null, 0); });
            }
        }

        private void ThumbStackItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add is handled; items arriving through Replace keep their old target.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ThumbnailImage newStack in e.NewItems)
                {
                    newStack.TargetBitmap = bitmap;
                }
            }
        }

        /// <summary>
        /// scales the Thumbnails when the container is resized since they are rendered in a single image stack 
        /// </summary>
        private void ThumbnailPresenterGuiOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var height = (int)Math.Ceiling(e.NewSize.Height);
            var width = Math.Min(1570, Math.Ceiling(e.NewSize.Width));

            // Heights of 100 or less keep the previous bitmap.
            if (height > 100 && width > 0)
            {
                // Height multiple with two spare slots: width 700 and height 120 give 5, then 7,
                // then 840 pixels.
                var newWidth = (((int)(width / height)) + 2) * height;
                bitmap = new WriteableBitmap(newWidth, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
                foreach (var item in ThumbStackItems)
                {
                    item.TargetBitmap = bitmap;
                }
                image.Source = new FormatConvertedBitmap(bitmap, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            }
        }
    }
}
