using System;
using System.Runtime.InteropServices;

namespace Torverex.Fundamentals.Memory
{
	/// <summary>
	/// A block of unmanaged memory holding count items of T, zeroed on allocation, aligned to the
	/// given boundary (0 for the allocator's default).
	/// </summary>
	public sealed unsafe class Unmanaged<T> : IDisposable
		where T : unmanaged
	{
		private IntPtr _block;

		public Unmanaged(int count, int alignment)
		{
			AllocatedSize = count * sizeof(T);
			var extra = alignment > 0 ? alignment : 0;
			_block = Marshal.AllocHGlobal(AllocatedSize + extra);
			var address = (long) _block;
			if (alignment > 0 && address % alignment != 0)
				address += alignment - address % alignment;
			Item = (T*) address;
			Clear();
		}

		public T* Item { get; private set; }

		public int AllocatedSize { get; }

		public void Clear()
		{
			var bytes = (byte*) Item;
			for (var i = 0; i < AllocatedSize; i++)
				bytes[i] = 0;
		}

		public void Dispose()
		{
			if (_block == IntPtr.Zero)
				return;

			Marshal.FreeHGlobal(_block);
			_block = IntPtr.Zero;
			Item = null;
		}
	}
}
