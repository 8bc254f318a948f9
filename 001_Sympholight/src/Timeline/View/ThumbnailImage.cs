/*
 * Holds one thumbnail's slot in a shared WriteableBitmap, Left pixels in and Width by Height in
 * size, and paints it whenever the source or the target is set. A source with the expected bit
 * depth is copied into the slot. Otherwise, including when the source is null, the slot is
 * overwritten with a zero-filled buffer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Sympholight.Timeline.View;

public class ThumbnailImage : INotifyPropertyChanged
{
	private BitmapSource _source;

	private int left;

	private bool isValid;

	private WriteableBitmap _target;

	private int width;

	private int height;

	private bool isCanvasChild;

	public int Left
	{
		get
		{
			return left;
		}
		set
		{
			left = value;
			// Moving Left raises PropertyChanged but does not redraw; the next Draw writes at the
			// new Left.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(A.MF.IQ(90396)));
		}
	}

	public int Width
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
		}
	}

	public int Height
	{
		get
		{
			return height;
		}
		set
		{
			height = value;
		}
	}

	public BitmapSource BitmapSource
	{
		get
		{
			return _source;
		}
		set
		{
			_source = value;
			// IsValid tracks whether a source exists and raises PropertyChanged only when it
			// changes.
			IsValid = _source != null;
			Draw();
		}
	}

	public bool IsValid
	{
		get
		{
			return isValid;
		}
		set
		{
			if (value != isValid)
			{
				isValid = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(A.MF.IQ(90405)));
			}
		}
	}

	internal WriteableBitmap TargetBitmap
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
			Draw();
		}
	}

	internal bool IsCanvasChild
	{
		get
		{
			return isCanvasChild;
		}
		set
		{
			isCanvasChild = value;
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public ThumbnailImage(int width, int height)
	{
		Width = width;
		Height = height;
		IsCanvasChild = A.OF.IQ(43030) != 0;
		IsValid = A.OF.IQ(43034) != 0;
	}

	private void Draw()
	{
		// Nothing is drawn until a target is set and the slot fits inside it in both directions.
		if (_target == null || TargetBitmap.Width < Left + Width || TargetBitmap.Height < Height)
		{
			return;
		}
		if (_source != null)
		{
			if (_source.Format.BitsPerPixel == A.OF.IQ(42962))
			{
				int pixelWidth = _source.PixelWidth;
				int pixelHeight = _source.PixelHeight;
				// The row stride in bytes comes from the source's pixel width and BitsPerPixel,
				// and the write below uses the source's own size rather than Width and Height.
				int num = pixelWidth * (_source.Format.BitsPerPixel / A.OF.IQ(42966));
				byte[] array = new byte[num * pixelHeight];
				_source.CopyPixels(array, num, A.OF.IQ(42970));
				for (int i = A.OF.IQ(42974); i < pixelHeight; i += A.OF.IQ(43006))
				{
					array[num * i] = (byte)A.OF.IQ(42978);
					array[num * i + A.OF.IQ(42982)] = (byte)A.OF.IQ(42986);
					array[num * i + A.OF.IQ(42990)] = (byte)A.OF.IQ(42994);
					array[num * i + A.OF.IQ(42998)] = (byte)A.OF.IQ(43002);
				}
				try
				{
					TargetBitmap.Lock();
					TargetBitmap.WritePixels(new Int32Rect(Left, A.OF.IQ(43010), pixelWidth, pixelHeight), array, num, A.OF.IQ(43014));
				}
				catch (Exception)
				{
				}
				finally
				{
					// Unlock sits in finally so the bitmap is unlocked even when WritePixels
					// throws; the exception itself is dropped.
					TargetBitmap.Unlock();
				}
				return;
			}
		}
		int num2 = Width * (TargetBitmap.Format.BitsPerPixel / A.OF.IQ(43018));
		byte[] array2 = new byte[num2 * Height];
		try
		{
			TargetBitmap.Lock();
			TargetBitmap.WritePixels(new Int32Rect(Left, A.OF.IQ(43022), Width, Height), array2, num2, A.OF.IQ(43026));
		}
		catch (Exception)
		{
		}
		finally
		{
			TargetBitmap.Unlock();
		}
	}
}
