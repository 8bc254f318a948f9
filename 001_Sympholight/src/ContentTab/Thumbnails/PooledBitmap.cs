namespace Sympholight.ContentTab.Thumbnails
{
   using System;
   using System.Threading;

   /// <summary>
   /// Implements a <see cref="ChannelBitmap"/> that is owned by a bitmap pool.
   /// </summary>
   public sealed class PooledBitmap : ChannelBitmap, IDisposable
   {
       private readonly ChannelBitmap bitmap;
       /// <summary>
       /// State is 0 while live, 1 while being disposed, and 2 once disposed. Any nonzero value
       /// counts as disposed.
       /// </summary>
       private int state;
       private readonly A.SequenceBitmapPool owner;

       /// <summary>
       /// Initializes a new instance of <see cref="PooledBitmap"/>.
       /// </summary>
       /// <param name="bitmap">The bitmap to wrap.</param>
       /// <param name="bitmapPool">The pool that owns this bitmap.</param>
       internal PooledBitmap(ChannelBitmap bitmap, A.SequenceBitmapPool bitmapPool) : base(bitmap.ChannelType, bitmap.Size)
       {
           owner = bitmapPool;
           this.bitmap = bitmap;
       }

       /// <summary>
       /// Releases the underlying bitmap back to its owner.
       /// </summary>
       public void Dispose()
       {
           Dispose(true);
       }

       private void Dispose(bool disposing)
       {
           // Only the first caller moves the state from 0 to 1; concurrent and repeated calls
           // return here, so the bitmap goes back to the pool at most once.
           if (Interlocked.CompareExchange(ref state, 1, 0) != 0) return;
           
           if (disposing)
           {
               // Hands the wrapped bitmap back to the owning pool; this wrapper must not be used
               // after that.
               Owner.Return(bitmap);
               GC.SuppressFinalize(this);
           }
           
           Interlocked.Exchange(ref state, 2);
       }

       /// <summary>
       /// Returns the underlying bitmap.
       /// </summary>
       /// <exception cref="ObjectDisposedException">The pooled bitmap has been disposed.</exception>
       public ChannelBitmap Bitmap
       {
           get
           {
               // Both the in-progress state and the finished state block access, so the bitmap
               // cannot be read while it is being returned.
               if (state != 0) throw new ObjectDisposedException(ToString());
               return bitmap;
           }
       }

       /// <summary>
       /// Returns whether this <see cref="PooledBitmap"/> has been disposed.
       /// </summary>
       public bool IsDisposed => state > 0;

       /// <summary>
       /// Gets the pool that owns this <see cref="PooledBitmap"/>.
       /// </summary>
       internal A.SequenceBitmapPool Owner => owner;
   }
}
