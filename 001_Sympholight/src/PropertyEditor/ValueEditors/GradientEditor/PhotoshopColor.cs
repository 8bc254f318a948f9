/*
 * Defines the colors a gradient stop can carry and how each converts to a ProPhotoColor through
 * the abstract Color base. KnownNamedColor holds a color-book reference, and CMYKNamedColor holds
 * four ink values. Each has a ReadFromStream that reads a count-prefixed list of key/value entries
 * through GrdFile, demands an exact entry count, checks the required keys and builds the instance.
 * Conversion differs by kind: CMYK values go through an embedded ICC profile, while a book color
 * refuses conversion with FeatureNotSupportedException.
 */
using System;
using System.IO;
using System.Windows.Media;
using Torverex.Scripting.Compatibility;
using Sympholight.Common.Utils;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;
using DescriptorKey = Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop.DescriptorKey;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor
{
	#region KnownNamedColor

	/// <summary>
	/// A color named by book and color name rather than by channel values; it stores only the
	/// identifying strings and id, and its ToProPhotoColor always throws.
	/// </summary>
	internal sealed class KnownNamedColor : Color
	{
		
		#region fields

		private string bookName;
		private readonly string colorName;
		private int bookId;
		private string bookKey;

		#endregion

		public KnownNamedColor(string bookName, string colorName, int bookId, string bookKey)
		{
			this.BookName = bookName;
			this.colorName = colorName;
			this.BookId = bookId;
			this.BookKey = bookKey;
		}

		#region properties

		public string BookName
		{
			get { return bookName; }
			private set { bookName = value; }
		}

		public string ColorName
		{
			get { return colorName; }
		}

		public int BookId
		{
			get { return bookId; }
			private set { bookId = value; }
		}

		public string BookKey
		{
			get { return bookKey; }
			private set { bookKey = value; }
		}

		#endregion
		
		#region methods

		/// <summary>
		/// Displays only the color name, without the book.
		/// </summary>
		public override string ToString()
		{
			return ColorName;
		}

		internal static KnownNamedColor ReadFromStream(BinaryReader reader)
		{
			KnownNamedColor result;
			int num = GrdFile.ReadInt32(reader);
			long num2 = reader.BaseStream.Position - 1;
			// Exactly 11 entries are expected. Only the four book and color keys are checked and
			// used, and the remaining entries are read into the dictionary, which moves the stream
			// past them, and then ignored.
			if (11 == num)
			{
				System.Collections.Generic.Dictionary<DescriptorKey, object> dictionary = new System.Collections.Generic.Dictionary<DescriptorKey, object>();
				for (int i = 0; i < num; i++)
				{
					DescriptorKey key = GrdFile.ReadTypeKey(reader);
					object value = GrdFile.ReadValue(reader);
					try
					{
						// A repeated key makes Add throw ArgumentException, rewrapped as a
						// FileFormatException with the offset.
						dictionary.Add(key, value);
					}
					catch (ArgumentException innerException)
					{
						throw new System.IO.FileFormatException(string.Format(Strings.FileFormatInconsistentColorDef, num2), innerException);
					}
				}
				if (!dictionary.ContainsKey(DescriptorKey.BookName))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingBookName, num2));
				}
				if (!dictionary.ContainsKey(DescriptorKey.ColorName))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingColorName, num2));
				}
				if (!dictionary.ContainsKey(DescriptorKey.BookId))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingBookId, num2));
				}
				if (!dictionary.ContainsKey(DescriptorKey.BookKey))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingBookKey, num2));
				}
				// Each value is cast to its expected type, so a value of another type throws
				// InvalidCastException rather than a format error.
				result = new KnownNamedColor((string)dictionary[DescriptorKey.BookName], (string)dictionary[DescriptorKey.ColorName], (int)dictionary[DescriptorKey.BookId], (string)dictionary[DescriptorKey.BookKey]);
			}
			else
			{
				throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefUnknownObjectCount, num, num2));
			}
			return result;
		}

		/// <summary>
		/// Always throws; PhotoshopGradient.IsSupported reports false for any gradient holding this
		/// color, so callers can check before converting.
		/// </summary>
		internal override ProPhotoColor ToProPhotoColor()
		{
			throw new Photoshop.FeatureNotSupportedException(Strings.KnownColorNamesNotSupported);
		}

		#endregion
	}

	#endregion

	#region CMYKNamedColor

	/// <summary>
	/// A color given as four ink values, each range-checked to 0 through 255 on construction and
	/// converted through an ICC profile.
	/// </summary>
	internal sealed class CMYKNamedColor : Color
	{
		#region Properties

		public double Cyan
		{
			get { return cyan; }
		}

		public double Magenta
		{
			get { return magenta; }
		}

		public double Yellow
		{
			get { return yellow; }
		}

		public double Black
		{
			get { return black; }
		}

		#endregion

		#region Fields

		private readonly double cyan;
		private readonly double magenta;
		private readonly double yellow;
		private readonly double black;

		#endregion
		
		#region Constructors

		internal CMYKNamedColor(double cyan, double magenta, double yellow, double black)
		{
			if (0 > cyan || 255 < cyan)
			{
				throw new System.ArgumentOutOfRangeException("cyan", Strings.ParameterMustBeBetween0and100);
			}
			if (0 > magenta || 255 < magenta)
			{
				throw new System.ArgumentOutOfRangeException("magenta", Strings.ParameterMustBeBetween0and100);
			}
			if (0 > yellow || 255 < yellow)
			{
				throw new System.ArgumentOutOfRangeException("yellow", Strings.ParameterMustBeBetween0and100);
			}
			if (0 > black || 255 < black)
			{
				throw new System.ArgumentOutOfRangeException("black", Strings.ParameterMustBeBetween0and100);
			}
			this.cyan = cyan;
			this.magenta = magenta;
			this.yellow = yellow;
			this.black = black;
		}

		#endregion

		#region Methods

		internal static CMYKNamedColor ReadFromStream(BinaryReader reader)
		{
			CMYKNamedColor result = null;
			int i = GrdFile.ReadInt32(reader);
			long position = reader.BaseStream.Position - 1L;
			// Exactly four entries are required. Because four distinct keys are read and four are
			// required, a missing-key error below means some other key took one of the slots.
			if (4 == i)
			{
				System.Collections.Generic.Dictionary<DescriptorKey, object> dictionary = new System.Collections.Generic.Dictionary<DescriptorKey, object>();
				for (int j = 0; j < i; j++)
				{
					DescriptorKey key = GrdFile.ReadTypeKey(reader);
					object value = GrdFile.ReadValue(reader);
					try
					{
						dictionary.Add(key, value);
					}
					catch (ArgumentException innerException)
					{
						// A repeated key becomes a FileFormatException carrying the offset.
						throw new System.IO.FileFormatException(string.Format(Strings.FileFormatInconsistentColorDef, position), innerException);
					}
				}
				if (!dictionary.ContainsKey(DescriptorKey.Cyan))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingCyan, position));
				}
				if (!dictionary.ContainsKey(DescriptorKey.Magenta))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingMagenta, position));
				}
				if (!dictionary.ContainsKey(DescriptorKey.Yellow))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingYellow, position));
				}
				if (!dictionary.ContainsKey(DescriptorKey.Black))
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefMissingBlack, position));
				}
				// All four values must be stored as boxed doubles, or the casts throw
				// InvalidCastException.
				result = new CMYKNamedColor((double)dictionary[DescriptorKey.Cyan], (double)dictionary[DescriptorKey.Magenta], (double)dictionary[DescriptorKey.Yellow], (double)dictionary[DescriptorKey.Black]);
			}
			else
			{
				throw new System.IO.FileFormatException(string.Format(Strings.FileFormatColorDefUnknownObjectCount, i, position));
			}
			return result;
		}

		/// <summary>
		/// Each ink value is divided by 100 into a float channel, so Cyan 50 becomes 0.5. The four
		/// channels are read against the embedded coated profile by
		/// System.Windows.Media.Color.FromValues, and ProPhotoHelper then converts the result. The
		/// profile Uri is rebuilt on every call.
		/// </summary>
		internal override ProPhotoColor ToProPhotoColor()
		{
			Uri profileUri = new Uri(SymphonyOldGlobalization.SympholightEmbeddedResourcePrefix + "Resources/ISOcoated_v2_300_eci.icc");

			float[] values = new float[4];
			values[0] = (float)(Cyan / 100.0);
			values[1] = (float)(Magenta / 100.0);
			values[2] = (float)(Yellow / 100.0);
			values[3] = (float)(Black / 100.0);

			System.Windows.Media.Color color = System.Windows.Media.Color.FromValues(values, profileUri);
			return ProPhotoHelper.FromColor(color);
		}

		#endregion
	}

	#endregion

	#region Color

	/// <summary>
	/// Base for every stop color, including ContextColor. PhotoshopGradient.ToGradient calls
	/// ToProPhotoColor on each color stop, so a subclass that throws here stops the whole
	/// conversion.
	/// </summary>
	internal abstract class Color
	{
		#region methods

		internal abstract ProPhotoColor ToProPhotoColor();

		#endregion
	}

	#endregion
}
