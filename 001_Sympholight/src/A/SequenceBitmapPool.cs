/*
 * Recycles channel bitmaps, keyed by channel type and size. Factories are registered per channel
 * type and must exist before Rent asks for that type, because Rent calls the factory whenever no
 * matching queue exists or the queue is empty. Return places a bitmap in the queue for its type
 * and size, creating the queue on first use, then trims the queue back to the configured maximum.
 * Clear marks every queue discarded and empties the list, so later calls start new queues.
 */
namespace A
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using Torverex.Devices.Configuration;
	using Torverex.Scripting.Compatibility;
	using Sympholight.ContentTab.Thumbnails;

	internal sealed class SequenceBitmapPool
	{
		#region Fields

		private readonly List<SequenceBitmapPool.BitmapQueue> queues = new List<BitmapQueue>();
		private readonly int maxBitmapsPerQueue;
		private readonly Dictionary<DeviceFunctionClass, Func<Size2D, ChannelBitmap>> bitmapFactories = new Dictionary<DeviceFunctionClass, Func<Size2D, ChannelBitmap>>();

		#endregion

		#region External Constructors

		public SequenceBitmapPool(int bitmapsPerTypeAndResolution = 100)
		{
			this.maxBitmapsPerQueue = bitmapsPerTypeAndResolution;
		}

		#endregion

		#region External Methods

		public void RegisterBitmapFactory(DeviceFunctionClass channelType, Func<Size2D, ChannelBitmap> bitmapFactoryMethod)
		{
			// Dictionary.Add throws if a factory is already registered for this channel type.
			bitmapFactories.Add(channelType, bitmapFactoryMethod);
		}

		public void Clear()
		{
			for (int index = 0, last = this.queues.Count; index < last; index += 1)
			{
				this.queues[index].IsDiscarded = true;
			}

			this.queues.Clear();
		}

		public PooledBitmap Rent(DeviceFunctionClass channelType, Size2D resolution)
		{
			BitmapQueue pool = this.FindQueue(channelType, resolution, false);
			if (pool == null || !pool.Bitmaps.TryDequeue(out ChannelBitmap bitmap))
			{
				// The indexer throws KeyNotFoundException when no factory was registered for
				// channelType.
				bitmap = this.bitmapFactories[channelType].Invoke(resolution);
			}

			// Every rented bitmap, pooled or new, is marked invalid so the caller must fill it
			// before its data counts as valid.
			return new PooledBitmap(bitmap, this) { Bitmap = { IsDataValid = false } };
		}

		public void Return(ChannelBitmap bitmap)
		{
			BitmapQueue pool = this.FindQueue(bitmap.ChannelType, bitmap.Size, true);
			if (pool == null || pool.IsDiscarded)
			{
				return;
			}

			bitmap.IsDataValid = false;
			pool.Bitmaps.Enqueue(bitmap);
			if (pool.Bitmaps.Count > this.maxBitmapsPerQueue)
			{
				// Drops the oldest queued bitmap. With the default of 100, the 101st bitmap
				// returned to one queue evicts the first.
				pool.Bitmaps.TryDequeue(out ChannelBitmap removedBitmap);
			}
		}

		#endregion

		#region Private Methods

		private SequenceBitmapPool.BitmapQueue FindQueue(DeviceFunctionClass channelType, Size2D resolution, bool mustCreate)
		{
			// Channel types are matched by reference and sizes with ==; the search is linear over
			// all queues.
			BitmapQueue result = this.queues.Find(queue => ReferenceEquals(queue.ChannelType, channelType) && queue.Resolution == resolution);
			if ((result == null) & mustCreate)
			{
				result = new BitmapQueue(channelType, resolution);
				this.queues.Add(result);
			}

			return result;
		}

		#endregion

		private sealed class BitmapQueue
		{
			public readonly Size2D Resolution;
			public readonly ConcurrentQueue<ChannelBitmap> Bitmaps = new ConcurrentQueue<ChannelBitmap>();
			public readonly DeviceFunctionClass ChannelType;

			public bool IsDiscarded;

			public BitmapQueue(DeviceFunctionClass channelType, Size2D resolution)
			{
				this.ChannelType = channelType;
				this.Resolution = resolution;
			}
		}
	}
}
