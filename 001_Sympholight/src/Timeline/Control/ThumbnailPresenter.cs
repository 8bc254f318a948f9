/*
 * Shows rendered thumbnail strips inside timeline clips. ThumbnailClipper keeps one ThumbnailList
 * per clip view model, listens for timeline scrolling and hands the shared renderer to
 * ThumbnailImageItem. Initialize must run first, because it sets both the timeline and that static
 * renderer. Each ThumbnailList lays out square tiles along its clip and asks each invalid tile for
 * an image. A tile starts an asynchronous render whose callback converts the result to a
 * BitmapSource, moving to the UI dispatcher when it completes on another thread. A background task
 * waits on all pending renders and then tells the clip's GUI to refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.Effects;
using Sympholight.ContentTab.Thumbnails;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Torverex.Scripting.Compatibility;
using System.Threading.Tasks;
using Renbevel.Timeline.Control;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// One tile of a clip's thumbnail strip, placed at a time position relative to the clip.
    /// IsValid is set to true as soon as a render starts, so repeated requests do not start
    /// duplicate renders. The failure paths clear it again through Invalidate, so a later pass
    /// retries.
    /// </summary>
    internal sealed class ThumbnailImageItem
    {
        /// <summary>
        /// Shared by all items and loaded once, by whichever constructor runs first; that item's
        /// size becomes the decode size that every later live-video tile reuses.
        /// </summary>
        private static BitmapImage liveVideoImage;
        private readonly ChannelBitmapConverter bitmapConv;
        /// <summary>
        /// Guards IsValid, renderCalled and the image source, which are touched both by callers and
        /// by render completion callbacks.
        /// </summary>
        private readonly object mutex = new object();
        /// <summary>
        /// True while an asynchronous render started by BeginUpdate is outstanding; Update does
        /// nothing while it is set.
        /// </summary>
        private bool renderCalled = false;
        /// <summary>
        /// Static, so every item of every clip uses the same renderer; ThumbnailClipper.Initialize
        /// sets it, and it must be set before BeginUpdate, Update or RenderComplete run.
        /// </summary>
        private static RenderManager thumbnailRenderer;
        private readonly ThumbnailImage imageItem;
        /// <summary>
        /// Time of the tile relative to the clip start, in the same time units the timeline uses;
        /// divided by units-per-pixel it gives the pixel Left of the tile.
        /// </summary>
        private long position;
        /// <summary>
        /// Added to Position only when the frame time is requested, so it shifts which content
        /// frame is shown without moving the tile.
        /// </summary>
        private long offset;
        private Size2D thumbSize;
        private bool valid;
        /// <summary>
        /// Cached delegates handed to Dispatcher.BeginInvoke, so the callback does not allocate a
        /// new delegate for each completion.
        /// </summary>
        private readonly static Action<ThumbnailImageItem, ChannelBitmap> endAddThumbnailItems = AddThumbnailItems;
        private readonly static Action<ThumbnailImageItem> removeThumbItemMethod = RemoveThumbnailItems;
        public static RenderManager ThumbnailRenderer { get { return thumbnailRenderer; } private set { thumbnailRenderer = value; } }
        public ThumbnailImage ImageItem { get { return imageItem; } }
        public long Position { get { return position; } private set { position = value; } }
        public long Offset { get { return offset; } private set { offset = value; } }
        public Size2D ThumbnailSize { get { return thumbSize; } private set { thumbSize = value; } }
        public bool IsValid { get { return valid; } private set { valid = value; } }

        public static void SetRenderer(RenderManager renderer)
        {
            ThumbnailRenderer = renderer;
        }

        /// <summary>
        /// Left is the truncated pixel column, e.g. pos 5000 with unitsPerPixel 25 gives Left 200.
        /// Sizes are truncated to int for the ThumbnailImage. The item starts invalid, so the first
        /// RenderThumbnail call renders it.
        /// </summary>
        public ThumbnailImageItem(ChannelBitmapConverter conv, long pos, long off, double unitsPerPixel, Size2D size)
        {
            bitmapConv = conv;
            this.Position = pos;
            this.Offset = off;
            this.ThumbnailSize = size;
            this.IsValid = false;
            renderCalled = false;
            imageItem = new ThumbnailImage((int)size.Width, (int)size.Height);
            imageItem.Left = (int)(pos / unitsPerPixel);
            // The placeholder is decoded at this item's size through DecodePixelWidth/Height;
            // BeginUpdate later sizes live-video tiles from its PixelWidth/PixelHeight.
            if (liveVideoImage == null)
            {
                liveVideoImage = new BitmapImage();
                liveVideoImage.BeginInit();
                liveVideoImage.UriSource = new Uri(@"pack://application:,,,/Sympholight;component/Assets/LiveVideo.png", UriKind.Absolute);
                liveVideoImage.DecodePixelWidth = (int)size.Width;
                liveVideoImage.DecodePixelHeight = (int)size.Height;
                liveVideoImage.EndInit();
            }
        }

        /// <summary>
        /// Dropping the BitmapSource blanks the tile until the next BeginUpdate or Update supplies
        /// a new image.
        /// </summary>
        public void Invalidate()
        {
            lock (mutex)
            {
                this.IsValid = false;
                imageItem.BitmapSource = null;
            }
        }

        /// <summary>
        /// Only a change of position discards the image. A new offset alone keeps it, even though
        /// it changes the frame that would be requested. Left is always recomputed, because
        /// unitsPerPixel changes with zoom: pos 3000 at 25 units per pixel gives Left 120.
        /// </summary>
        public void Move(long pos, long off, double unitsPerPixel)
        {
            if (pos != Position)
            {
                Invalidate();
            }
            Position = pos;
            Offset = off;
            imageItem.Left = (int)(pos / unitsPerPixel);
        }

        /// <summary>
        /// Always invalidates, even when newSize equals the current size, so every resized tile is
        /// rendered again.
        /// </summary>
        public void Resize(Size2D newSize)
        {
            Invalidate();
            this.ThumbnailSize = newSize;
            imageItem.Height = (int)ThumbnailSize.Height;
            imageItem.Width = (int)ThumbnailSize.Width;
        }

        /// <summary>
        /// Returns null when nothing was started: null content, an already valid tile, or
        /// live-video content, whose placeholder is assigned at once. Otherwise it returns the
        /// renderer's IAsyncResult and registers RenderComplete as its callback.
        /// </summary>
        public IAsyncResult BeginUpdate(DesignTimeContentObject content, long length)
        {
            IAsyncResult waitHandle = null;
            lock (mutex)
            {
                // we don't need to update the image if it's already valid
                if (content != null && !IsValid)
                { 
                    // Set before the render begins so a second call made while the render is
                    // pending skips this item; RemoveThumbnailItems and AddThumbnailItems clear
                    // the pending state if rendering fails.
                    IsValid = true;
                    if (content.Type.ContentClass.IsKindOf(MediaLiveVideoStreamEffect.Class))
                    {
                        imageItem.Width = liveVideoImage.PixelWidth;
                        imageItem.Height = liveVideoImage.PixelHeight;
                        imageItem.BitmapSource = liveVideoImage;
                    } else
                    {
                        renderCalled = true;
                        // Frame time is (Position + Offset) scaled by TimeLineEditor.MS_IN_US; for
                        // example, Position 2000 and Offset 500 request time 2500 * MS_IN_US.
                        waitHandle = ThumbnailRenderer.BeginGetImage(content, (Position+Offset)*TimeLineEditor.MS_IN_US, length, ThumbnailSize, RenderComplete, null);
                    }
                }
            }
            return waitHandle;
            // worker thread will have to call RenderComplete asynchronously via callback mechanism
        }

        /// <summary>
        /// Synchronous counterpart of BeginUpdate. It renders on the calling thread while holding
        /// mutex and is skipped when the tile is valid or an asynchronous render is pending.
        /// </summary>
        public void Update(DesignTimeContentObject content, long length)
        {
            lock (mutex)
            {
                // we don't need to update the image if it's valid and we're not rendering already
                if (!IsValid && !renderCalled && content != null)
                {
                    ChannelBitmap img = ThumbnailRenderer.GetImage(content, (Position + Offset) * TimeLineEditor.MS_IN_US, length, ThumbnailSize);
                    if (img != null)
                    {
                        IsValid = true;
                        // The converter is shared by all items of a ThumbnailList, so its
                        // BitmapSize must be set to this image's size right before each
                        // conversion.
                        bitmapConv.BitmapSize = img.Size;
                        BitmapSource bmp = bitmapConv.ConvertTo(img, typeof(BitmapSource)) as BitmapSource; // this uses now the cached bitmapsize
                        // The channel bitmap is released as soon as the BitmapSource exists; the
                        // tile is then sized from the converted size.
                        DisposeChannelBitmap(ref img);
                        imageItem.Width = (int)bitmapConv.BitmapSize.Width;
                        imageItem.Height = (int)bitmapConv.BitmapSize.Height;
                        imageItem.BitmapSource = bmp;
                        // A failed conversion clears IsValid and the source, so the next render
                        // pass requests this tile again.
                        if (bmp == null)
                        {
                            Invalidate();
                        }
                        // Monitor locks are reentrant, so taking mutex again on the same thread
                        // does not block here.
                        lock (mutex)
                        {
                            renderCalled = false;
                        }
                    }
                    else
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Called by the renderer when a render finishes. EndGetImage reports success and yields
        /// the pooled image. Work on a renderer thread is posted to the UI dispatcher, because the
        /// tile's WPF image must be set there; if Application.Current is null, nothing is posted. A
        /// synchronous completion runs inline on the caller's thread.
        /// </summary>
        private void RenderComplete(IAsyncResult iar)
        {
            if (ThumbnailRenderer.EndGetImage(iar, out PooledBitmap renderImage))
            {
                if (!iar.CompletedSynchronously)
                {
                    Application.Current?.Dispatcher.BeginInvoke(endAddThumbnailItems, this, renderImage);
                    return;
                }
                endAddThumbnailItems(this, renderImage);
            } else
            {
                if (!iar.CompletedSynchronously)
                {
                    Application.Current?.Dispatcher.BeginInvoke(removeThumbItemMethod, this);
                    return;
                }
                removeThumbItemMethod(this);
            }
        }
        
        /// <summary>
        /// Static so that the cached delegate can carry the target item as an argument. It converts
        /// and disposes the bitmap, sizes the tile to the converted size, and marks it valid with
        /// no render pending. A null image only clears the pending flag and blanks the tile.
        /// </summary>
        private static void AddThumbnailItems(ThumbnailImageItem that, ChannelBitmap img)
        {
            if (img != null)
            {
                that.bitmapConv.BitmapSize = img.Size;
                BitmapSource bmp = that.bitmapConv.ConvertTo(img, typeof(BitmapSource)) as BitmapSource; // this uses now the cached bitmapsize
                DisposeChannelBitmap(ref img);
                that.ImageItem.Width = (int)that.bitmapConv.BitmapSize.Width;
                that.ImageItem.Height = (int)that.bitmapConv.BitmapSize.Height;
                that.ImageItem.BitmapSource = bmp;
                if (bmp == null)
                {
                    that.Invalidate();
                }
                lock (that.mutex)
                {
                    that.IsValid = true;
                    that.renderCalled = false;
                }
            }
            else
            {
                that.renderCalled = false;
                that.Invalidate();
            }
        }

        /// <summary>
        /// Failure path of a render: clears the pending flag and blanks the tile, so the next
        /// RenderThumbnails call requests it again.
        /// </summary>
        private static void RemoveThumbnailItems(ThumbnailImageItem that)
        {
            lock (that.mutex)
            {
                that.renderCalled = false;
                that.Invalidate();
            }
        }

        /// <summary>
        /// Disposes the bitmap when it implements IDisposable and nulls the caller's variable
        /// through ref, so the disposed bitmap cannot be used again.
        /// </summary>
        private static void DisposeChannelBitmap(ref ChannelBitmap chnBmp)
        {
            (chnBmp as IDisposable)?.Dispose();
            chnBmp = null;
        }
    }

    /// <summary>
    /// Routes render and invalidate requests from the timeline to one ThumbnailList per clip. It
    /// decides visibility from the timeline's Offset and RightEdge.
    /// </summary>
    internal sealed class ThumbnailClipper
    {
        /// <summary>
        /// Entries are added only by RenderClip, and only for clips whose content passes
        /// HasThumbnails.
        /// </summary>
        private readonly Dictionary<TimelineVM.ItemVM, ThumbnailList> itemVmToClips = new Dictionary<TimelineVM.ItemVM, ThumbnailList>();
        private bool useGradient;
        private TimeLine timeline;

        public ThumbnailClipper() 
        { }

        /// <summary>
        /// Subscribes to OffsetChangedEvent so that scrolling renders clips that become visible,
        /// and installs the renderer shared by every ThumbnailImageItem.
        /// </summary>
        public void Initialize(bool useGradient, RenderManager manager, TimeLine control)
        {
            this.useGradient = useGradient;
            timeline = control;
            timeline.OffsetChangedEvent += RenderVisibleClipItemThumbnails;
            ThumbnailImageItem.SetRenderer(manager);
        }

        /// <summary>
        /// Detaches every list from its GUI's SizeChanged, discards the renderer's pooled images,
        /// drops all lists and then forces a garbage collection.
        /// </summary>
        public void Uninitialize()
        {
            foreach (var value in itemVmToClips.Values)
            {
                value.Clear();
            }
            ThumbnailImageItem.ThumbnailRenderer.InvalidatePool();
            itemVmToClips.Clear();
            GC.Collect();
        }

        /// <summary>
        /// The clip must have been registered by RenderClip; otherwise the dictionary indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public void RemoveClip(TimelineVM.ItemVM clip)
        {
            if (clip != null)
            {
                itemVmToClips[clip].Clear();
                itemVmToClips.Remove(clip);
            }
        }

        /// <summary>
        /// Returns false until Initialize has set the timeline.
        /// </summary>
        public bool IsClipVisible(long pos)
        {
            if (timeline != null)
            {
                return timeline.IsPositionVisible(pos);
            }
            return false;
        }

        /// <summary>
        /// Sums the Start of every enclosing TimelineLayoutItem into an absolute start; other
        /// layout objects add nothing. For example, Start 100 inside groups at 1000 and 5000 gives
        /// 6100, and end is 6100 + Length. The first test catches a clip that straddles the left
        /// edge of the view; otherwise either endpoint must be visible. A clip without a parent
        /// returns false.
        /// </summary>
        public bool AreClipInteractionsVisible(TimelineVM.ItemVM clip)
        {
            if (timeline != null && clip.ItemModel.Parent != null)
            {
                long start = clip.Start;
                for (Model.TimelineLayoutObject parent = clip.ItemModel.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent is Model.TimelineLayoutItem t)
                    {
                        start += t.Start;
                    }
                }
                var end = start + clip.Length;
                if (clip.Start < timeline.Offset && end > timeline.Offset)
                   return true;
                return (IsClipVisible(start) || IsClipVisible(end));
            }
            return false;
        }

        /// <summary>
        /// With a clip, renders that clip's list without any visibility test; without one, renders
        /// every list whose clip is visible. Nothing is invalidated first.
        /// </summary>
        public void RenderVisibleClipItemThumbnails(TimelineVM.ItemVM forClip = null)
        {
            if (forClip != null)
            {
                if (itemVmToClips.TryGetValue(forClip, out ThumbnailList list))
                {
                    list.RenderThumbnails(timeline.Offset, timeline.RightEdge);
                }
            } else
            {
                foreach (KeyValuePair<TimelineVM.ItemVM, ThumbnailList> keyValuePair in itemVmToClips)
                {
                    if (AreClipInteractionsVisible(keyValuePair.Key))
                    {
                        keyValuePair.Value.RenderThumbnails(timeline.Offset, timeline.RightEdge);
                    }
                }
            }
        }

        /// <summary>
        /// Update marks a list stale, so the following RenderThumbnails lays it out again and
        /// fetches its content again. For all clips, the renderer pool is emptied first and every
        /// list is refreshed, but only visible ones render.
        /// </summary>
        public void RenderThumbnails(TimelineVM.ItemVM forClip = null)
        {
            if (forClip != null)
            {
                itemVmToClips.TryGetValue(forClip, out ThumbnailList list);
                if (list != null)
                {
                    list.Update();
                    list.RenderThumbnails(timeline.Offset, timeline.RightEdge); 
                }
            }
            else
            {
                ThumbnailImageItem.ThumbnailRenderer.InvalidatePool();
                foreach (KeyValuePair<TimelineVM.ItemVM, ThumbnailList> keyValuePair in itemVmToClips)
                {
                    keyValuePair.Value.Update();
                    if (AreClipInteractionsVisible(keyValuePair.Key))
                    {
                        keyValuePair.Value.RenderThumbnails(timeline.Offset, timeline.RightEdge);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps each list's layout and blanks its images and cached content. A clip with no list
        /// falls through to RenderClip, which creates one if its content has thumbnails.
        /// </summary>
        public void InvalidateThumbnails(TimelineVM.ItemVM forClip = null)
        {
            if (forClip != null)
            {
                itemVmToClips.TryGetValue(forClip, out ThumbnailList list);
                if (list != null)
                {
                    list.Invalidate();
                } else
                {
                    RenderClip(forClip);
                }
            }
            else
            {
                foreach (KeyValuePair<TimelineVM.ItemVM, ThumbnailList> keyValuePair in itemVmToClips)
                {
                    keyValuePair.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Creates the list on first use, or marks an existing one stale. It renders only when the
        /// clip is visible, so hidden clips wait for OffsetChangedEvent.
        /// </summary>
        public void RenderClip(TimelineVM.ItemVM clip)
        {
            if (HasThumbnails(clip.Content))
            {
                ThumbnailList list;
                itemVmToClips.TryGetValue(clip, out list);
                if (list == null)
                {
                    list = new ThumbnailList(clip);
                    list.UseGradient = this.useGradient;
                    itemVmToClips.Add(clip, list);
                }
                else
                {
                    // update thumbnails if clip has moved
                    list.Update();
                }
                if (AreClipInteractionsVisible(clip))
                {
                    list.RenderThumbnails(timeline.Offset, timeline.RightEdge);
                }
            }
        }

        /// <summary>
        /// Turning thumbnails on enables every list and renders the visible ones. Turning them off
        /// disables every unselected list at once; selected lists keep their state for
        /// UpdateGradientUsage. Setting UseGradient to false also clears that list's GUI stack.
        /// </summary>
        public void SetGradientUsage(bool useGradient, HashSet<TimelineVM.ItemVM> selection)
        {
            this.useGradient = useGradient;
            foreach (KeyValuePair<TimelineVM.ItemVM, ThumbnailList> keyValuePair in itemVmToClips)
            {
                if (useGradient)
                {
                    keyValuePair.Value.UseGradient = true;
                    if (AreClipInteractionsVisible(keyValuePair.Key))
                    {
                        keyValuePair.Value.RenderThumbnails(timeline.Offset, timeline.RightEdge);
                    }
                }
                else
                {
                    if (!selection.Contains(keyValuePair.Key)) // if false: will be updated later
                    {
                        keyValuePair.Value.UseGradient = false;
                    }
                }
            }
        }

        /// <summary>
        /// Has an effect only while thumbnails are globally off: selected clips get thumbnails and
        /// render without a visibility test, and all others are switched off.
        /// </summary>
        public void UpdateGradientUsage(HashSet<TimelineVM.ItemVM> selection)
        {
            if (!useGradient)
            {
                foreach (KeyValuePair<TimelineVM.ItemVM, ThumbnailList> keyValuePair in itemVmToClips)
                {
                    if (selection.Contains(keyValuePair.Key))
                    {
                        keyValuePair.Value.UseGradient = true;
                        keyValuePair.Value.RenderThumbnails(timeline.Offset, timeline.RightEdge);
                    }
                    else
                    {
                        keyValuePair.Value.UseGradient = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handler for OffsetChangedEvent; renders every list whose clip is visible at the new
        /// offset.
        /// </summary>
        private void RenderVisibleClipItemThumbnails()
        {
            foreach (KeyValuePair<TimelineVM.ItemVM, ThumbnailList> keyValuePair in itemVmToClips)
            {
                if (AreClipInteractionsVisible(keyValuePair.Key))
                {
                    keyValuePair.Value.RenderThumbnails(timeline.Offset, timeline.RightEdge);
                }
            }
        }

        /// <summary>
        /// Unwraps the content to its nested render effect and returns true only for the 2D or 3D
        /// render effect classes of the intensity, color and RGBW families. Null content, or
        /// content with no nested render effect, returns false.
        /// </summary>
        private static bool HasThumbnails(DesignTimeContentObject content)
        {
            if (content != null)
            {
                content = AdapterInserter.GetNestedRenderEffect(content);
                if (content != null)
                {
                    content.Release();
                    if (content.Type.ContentClass.IsKindOf(Torverex.Content.Model.IntensityEffects.IntensityEffectContentClasses.RenderEffect2D)
                        || content.Type.ContentClass.IsKindOf(Torverex.Content.Model.ColorEffects.ColorEffectContentClasses.RenderEffect2D)
                        || content.Type.ContentClass.IsKindOf(Torverex.Content.Model.IntensityEffects.IntensityEffectContentClasses.RenderEffect3D)
                        || content.Type.ContentClass.IsKindOf(Torverex.Content.Model.ColorEffects.ColorEffectContentClasses.RenderEffect3D)
                        || content.Type.ContentClass.IsKindOf(Torverex.Content.Model.RgbwEffects.RgbwEffectContentClasses.RenderEffect2D)
                        || content.Type.ContentClass.IsKindOf(Torverex.Content.Model.RgbwEffects.RgbwEffectContentClasses.RenderEffect3D))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Thumbnail strip of one clip. It lays out square tiles whose side follows the track height,
    /// each covering width times TimeUnitsPerPixel time units. The tile images live in its GUI's
    /// ThumbStackItems. The valid flag records whether the layout is current.
    /// </summary>
    internal sealed class ThumbnailList
    {
        public static int asyncCalls = 0;
        private readonly ChannelBitmapConverter converter;
        private readonly TimelineVM.ItemVM myOwner;
        private readonly List<ThumbnailImageItem> thumbItems;
        private bool valid;
        /// <summary>
        /// Fallback tile side: TimeLineEditor.ThumbSize, replaced by the parent layer's TrackHeight
        /// in the constructor; used whenever the measured height is zero.
        /// </summary>
        private readonly double couldBeDouble = TimeLineEditor.ThumbSize;
        private Size2D thumbnailSize = new Size2D(TimeLineEditor.ThumbSize, TimeLineEditor.ThumbSize);
        /// <summary>
        /// Content cache filled by GetContent and cleared by Update and Invalidate, so changed
        /// content is looked up again.
        /// </summary>
        private DesignTimeContentObject contentObject = null;
        /// <summary>
        /// Created on the first layout and installed as the effect item's VisualContent; it holds
        /// the tile images and is refreshed after renders finish.
        /// </summary>
        private ThumbnailPresenterGui myGui;
        private bool useGradient;

        /// <summary>
        /// Tile side comes from the parent layer's TrackHeight when there is one, otherwise from
        /// ThumbSize. The converter is built once and shared by every item of this list.
        /// </summary>
        public ThumbnailList(TimelineVM.ItemVM owner)
        {
            if (owner.EffectItem?.ParentLayer != null)
            {
                couldBeDouble = owner.EffectItem.ParentLayer.TrackHeight;
                thumbnailSize.Width = thumbnailSize.Height = (int)couldBeDouble;
            }
            converter = new ChannelBitmapConverter(thumbnailSize);
            thumbItems = new List<ThumbnailImageItem>();
            myOwner = owner;
        }

        /// <summary>
        /// Gates RenderThumbnails. Switching off marks the list stale, empties the GUI stack and
        /// refreshes the GUI. Switching on changes only the flag; callers render afterwards.
        /// </summary>
        public bool UseGradient
        {
            get => useGradient;
            set
            {
                if (useGradient != value)
                {
                    useGradient = value;
                    if (!useGradient)
                    {
                        Update();
                        myGui?.ThumbStackItems.Clear();
                        myGui?.UpdateThumbnail();
                    }
                }
            }
        }

        /// <summary>
        /// Only unsubscribes the size handler; the items and the GUI are kept.
        /// </summary>
        public void Clear()
        {
            if (myGui != null)
            { 
                myGui.SizeChanged -= GuiSizeChanged;
            }
        }

        /// <summary>
        /// Clearing valid forces a full layout on the next RenderThumbnails, for example after the
        /// clip has moved or changed length.
        /// </summary>
        public void Update()
        {
            contentObject = null;
            valid = false;
            Invalidate();
        }

        /// <summary>
        /// Keeps the layout and blanks every tile, so the next render pass requests all of them
        /// again.
        /// </summary>
        public void Invalidate()
        {
            contentObject = null;
            for (int i = 0; i < thumbItems.Count; ++i)
            {
                thumbItems[i].Invalidate();
            }
        }

        /// <summary>
        /// Arguments are the visible range in absolute time units. The tile span is width times
        /// TimeUnitsPerPixel. For example, 40 px tiles at 25 units per pixel span 1000. A clip at
        /// 2000 with Length 10000 has 10 tiles; viewing 5500..9000 gives firstIndex 3 and
        /// thumbCount 10 - 3 = 7, so tiles 3 to 6 are requested. Tiles that are already valid or
        /// pending return no handle.
        /// </summary>
        public void RenderThumbnails(long clipVisibleStart, long clipVisibleEnd)
        {
            if (!UseGradient)
                return;

            if (!valid)
            {
                RenderShortClip();
            }
            int firstIndex = 0;
            int thumbCount = thumbItems.Count;
            long topClipStart = myOwner.Start;
            for (TimelineLayoutObject parent = myOwner.ItemModel.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TimelineLayoutItem t)
                {
                    topClipStart += t.Start;
                }
            }
            double unitsPerPixel = thumbnailSize.Width * myOwner.EffectItem.TimeUnitsPerPixel;
            if (topClipStart < clipVisibleStart)
            {
                firstIndex = (int)Math.Floor((clipVisibleStart - topClipStart) / unitsPerPixel);
            }
            if (topClipStart + myOwner.Length > clipVisibleEnd)
            {
                thumbCount -= (int)Math.Floor((topClipStart + myOwner.Length - clipVisibleEnd) / unitsPerPixel);
            }
            var waithandles = new List<IAsyncResult>();
            for (int i = firstIndex; i < thumbCount; i++)
            {
                IAsyncResult handle = this.RenderThumbnail(i);
                if (handle != null)
                {
                    waithandles.Add(handle);
                }
            }
            HandleAsyncThumbnails(waithandles);
        }

        /// <summary>
        /// Waits on a thread-pool thread for every handle; a disposed wait handle counts as
        /// finished. UpdateThumbnail is then called from that pool thread, even when the list is
        /// empty.
        /// </summary>
        private void HandleAsyncThumbnails(List<IAsyncResult> waithandles)
        {
            Task.Run(() => {
                for (int i = 0; i < waithandles.Count; i++)
                {
                    if (!waithandles[i].IsCompleted)
                    {
                        try
                        {
                            waithandles[i].AsyncWaitHandle.WaitOne();
                        }
                        catch (ObjectDisposedException)
                        { }
                    }
                }
                myGui.UpdateThumbnail();
            });
        }

        /// <summary>
        /// Full layout. The tile side follows the item's ActualHeight when it is nonzero and falls
        /// back to couldBeDouble while still zero. A size change empties the renderer pool and
        /// resizes every tile, which also invalidates them. Existing items are moved to the new
        /// positions, and new ones are appended until the clip length is covered.
        /// </summary>
        private void RenderShortClip()
        {
            if (myGui == null)
            {
                myGui = new ThumbnailPresenterGui();
                myGui.SizeChanged += GuiSizeChanged;
                
                myOwner.EffectItem.VisualContent = myGui;
            }

            if (Math.Abs(myOwner.EffectItem.ActualHeight) > Double.Epsilon)
            {
                thumbnailSize.Width = thumbnailSize.Height = (int)myOwner.EffectItem.ActualHeight;
            }

            if (Math.Abs(thumbnailSize.Width) < 0.001f)
            {
                thumbnailSize.Width = thumbnailSize.Height = (int)couldBeDouble;
            }

            if (thumbItems.Count > 0)
            {
                if (Math.Abs(thumbnailSize.Width - thumbItems[0].ThumbnailSize.Width) > Double.Epsilon
                    || Math.Abs(thumbnailSize.Height - thumbItems[0].ThumbnailSize.Height) > Double.Epsilon)
                {
                    ThumbnailImageItem.ThumbnailRenderer.InvalidatePool();
                    for (int k = 0; k < thumbItems.Count; k++)
                    {
                        thumbItems[k].Resize(thumbnailSize);
                    }
                }
            }

            // Emptied here because RenderThumbnail adds back every invalid tile; tiles that stay
            // valid are not added again.
            myGui.ThumbStackItems.Clear();

            double unitsPerPixel = myOwner.EffectItem.TimeUnitsPerPixel;
            long length = myOwner.Length;
            long offset = myOwner.Offset; // offset for lock and loop
            // Time units per tile, floored: 40 px at 25.5 units per pixel gives 1020. With length
            // 3500 and a span of 1000, the loop places tiles at 0, 1000, 2000 and 3000.
            long itemLength = (long)Math.Floor(thumbnailSize.Width * unitsPerPixel);
            int listCount = thumbItems.Count;

            long position = 0;
            int i = 0;
            while (position < length)
            {
                // Existing items are reused in order; i counts only reused items, so items
                // appended past listCount do not affect the trimming below.
                if (i < listCount)
                {
                    thumbItems[i].Move(position, offset, unitsPerPixel);
                    ++i;
                } else 
                {
                    ThumbnailImageItem item = new ThumbnailImageItem(converter, position, offset, unitsPerPixel, thumbnailSize);
                    thumbItems.Add(item);
                }
                position += itemLength;
                // WaveEngine Primitive2DCanvas can only draw 1024 textures at once -> mixing render objects could lead to errors
                if (thumbnailSize.Width * thumbItems.Count > 1024)
                {
                    break;
                }
            }

            // if the length has become shorter, remove the unused thumbnails
            if (i < listCount)
            {
                thumbItems.RemoveRange(i, listCount - i);
            }

            // for lock and loop: update plugged content
            var waithandles = new List<IAsyncResult>();
            // Requests every tile of the clip, not only the visible ones, so RenderThumbnails
            // later finds them valid or pending.
            for (int l = 0; l < thumbItems.Count; l++)
            {
                IAsyncResult handle = RenderThumbnail(l);
                if (handle != null)
                {
                    waithandles.Add(handle);
                }
            }

            HandleAsyncThumbnails(waithandles);

            // Set last, so RenderThumbnails skips layout until Update or GuiSizeChanged runs it
            // again.
            valid = true;
        }

        /// <summary>
        /// Alternative layout that sizes the list up front to length / itemLength + 1 tiles: 3500 /
        /// 1000 gives 4 and 4000 / 1000 gives 5. Surplus items are removed and missing ones
        /// appended. Every tile is then resized, which invalidates it, and moved, so all of them
        /// render again. itemLength must be nonzero, or the integer division throws.
        /// </summary>
        private void RenderLongClip()
        {
            if (myGui == null)
            {
                myGui = new ThumbnailPresenterGui();
                myGui.SizeChanged += GuiSizeChanged;
                
                myOwner.EffectItem.VisualContent = myGui;
            }

            if (Math.Abs(myOwner.EffectItem.ActualHeight) > Double.Epsilon)
            {
                thumbnailSize.Width = thumbnailSize.Height = (int)myOwner.EffectItem.ActualHeight;
            }

            if (Math.Abs(thumbnailSize.Width) < 0.001f)
            {
                thumbnailSize.Width = thumbnailSize.Height = (int)couldBeDouble;
            }

            myGui.ThumbStackItems.Clear();

            double unitsPerPixel = myOwner.EffectItem.TimeUnitsPerPixel;
            long length = myOwner.Length;
            long offset = myOwner.Offset;
            long itemLength = (long)Math.Floor(thumbnailSize.Width * unitsPerPixel);

            int skipIndex = thumbItems.Count;
            int fittingCount = (int)(length / itemLength) + 1;
            List<IAsyncResult> waithandles = new List<IAsyncResult>();
            if (skipIndex > fittingCount)
            {
                int removeCount = skipIndex - fittingCount;
                thumbItems.RemoveRange(fittingCount, removeCount);
            }

            if (thumbItems.Count > 0)
            {
                if (Math.Abs(thumbnailSize.Width - thumbItems[0].ThumbnailSize.Width) > Double.Epsilon
                    || Math.Abs(thumbnailSize.Height - thumbItems[0].ThumbnailSize.Height) > Double.Epsilon)
                {
                    ThumbnailImageItem.ThumbnailRenderer.InvalidatePool();
                    for (int k = 0; k < thumbItems.Count; k++)
                    {
                        thumbItems[k].Resize(thumbnailSize);
                    }
                }
            }
            if (fittingCount > skipIndex)
            {
                int newItemsCount = fittingCount - skipIndex;
                List<ThumbnailImageItem> newItems = new List<ThumbnailImageItem>(newItemsCount);
                for (int i = 0; i < newItemsCount; i++)
                {
                    ThumbnailImageItem item = new ThumbnailImageItem(converter, 0, offset, unitsPerPixel, thumbnailSize);
                    newItems.Add(item);
                }
                thumbItems.AddRange(newItems);
            }
            long position = 0;
            for (int i = 0; i < fittingCount; i++)
            {
                ThumbnailImageItem item = thumbItems[i];
                item.Resize(thumbnailSize);
                item.Move(position, offset, unitsPerPixel);
                IAsyncResult handle = RenderThumbnail(i);
                position += itemLength;
                if (handle != null)
                {
                    waithandles.Add(handle);
                }
            }
            HandleAsyncThumbnails(waithandles);

            valid = true;
        }

        /// <summary>
        /// The tile side follows the item's height, so a height change while thumbnails are on lays
        /// the strip out again; width-only changes are ignored.
        /// </summary>
        private void GuiSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (useGradient && e.HeightChanged)
            {
                RenderShortClip();
            }
        }

        /// <summary>
        /// Valid tiles are skipped. An invalid one starts a render with the current content and is
        /// added to the GUI stack if missing, so it shows as soon as its image arrives.
        /// </summary>
        private IAsyncResult RenderThumbnail(int index)
        {
            IAsyncResult resultHandle = null;
            var item = thumbItems[index];
            if (!item.IsValid)
            {
                DesignTimeContentObject content = GetContent();
                var length = myOwner.Length * 4; // videos can only get requested with more than their runtime -> LIVEVIDEO_THUMBNAIL_DURATION_IN_SEC = 4
                resultHandle = item.BeginUpdate(content, length);
                if (!myGui.ThumbStackItems.Contains(item.ImageItem))
                {
                    myGui.ThumbStackItems.Add(item.ImageItem);
                }
            }

            return resultHandle;
        }

        /// <summary>
        /// Layered effects show the value of their background property, and other content shows its
        /// nested render effect. The result is cached until Update or Invalidate. Null content
        /// makes BeginUpdate do nothing.
        /// </summary>
        private DesignTimeContentObject GetContent()
        {
            if (contentObject == null && myOwner.Content != null)
            {
                DesignTimeContentObject obj;
                if (myOwner.Content.Type.ContentClass.IsKindOf(LayeredEffect.Class))
                {
                    obj = (DesignTimeContentObject)myOwner.Content.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground).Value;
                }
                else
                {
                    obj = AdapterInserter.GetNestedRenderEffect(myOwner.Content);
                    if (obj != null) obj.Release();
                }
                contentObject = obj;
            }

            return contentObject;
        }
    }
}
