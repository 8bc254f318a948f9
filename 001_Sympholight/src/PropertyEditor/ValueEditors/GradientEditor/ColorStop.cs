/*
 * Represents one color stop of a gradient read from a binary gradient file: a color, a location
 * and a midpoint, each checked on construction. ReadFromStream reads a count-prefixed list of
 * key/value entries through GrdFile and checks that the required keys are present. It then turns
 * the stop type into a ContextColor for foreground or background stops, or into the stored color
 * for user stops. Stops sort by location through CompareTo.
 */
using System;
using System.IO;
using A;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;
using DescriptorKey = Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop.DescriptorKey;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor
{
	#region ColorStop

	internal sealed class ColorStop : System.IComparable<ColorStop>
	{
		#region properties

		public Color Color
		{
			get { return color; }
			private set { color = value; }
		}

		public int Location
		{
			get { return location; }
		}

		public int Midpoint
		{
			get { return midpoint; }
			private set { midpoint = value; }
		}

		#endregion

		private Color color;
		private readonly int location;
		private int midpoint;

		#region constructors

		internal ColorStop(Color color, int location, int midpoint)
		{
			if (null == color)
			{
				throw new System.ArgumentNullException("color");
			}
			// Location and midpoint must each lie in 0 to 255, and a value outside that range
			// throws before any field is set.
			if (0 > location || byte.MaxValue < location)
			{
				throw new System.ArgumentOutOfRangeException("location", Strings.ParameterMustBeBetween0and100);
			}
			if (0 > midpoint || byte.MaxValue < midpoint)
			{
				throw new System.ArgumentOutOfRangeException("midpoint", Strings.ParameterMustBeBetween0and100);
			}
			
			Color = color;
			this.location = location;
			Midpoint = midpoint;
		}

		#endregion

		#region methods
		
		/// <summary>
		/// Orders stops by location only, so two stops at the same location compare as equal; a
		/// null other throws NullReferenceException.
		/// </summary>
		public int CompareTo(ColorStop other)
		{
			return Location.CompareTo(other.Location);
		}

		internal static ColorStop ReadFromStream(BinaryReader reader)
		{
			int num = GrdFile.ReadInt32(reader);
			// Offset one byte before the current read position, quoted in every format error below
			// so a bad stop can be found in the file.
			long num2 = reader.BaseStream.Position - 1L;
			System.Collections.Generic.Dictionary<DescriptorKey, object> dictionary = new System.Collections.Generic.Dictionary<DescriptorKey, object>();
			for (int i = 0; i < num; i++)
			{
				DescriptorKey key = GrdFile.ReadTypeKey(reader);
				object value = GrdFile.ReadValue(reader);
				try
				{
					// A key that appears twice makes Add throw ArgumentException, which is
					// rewrapped as a FileFormatException carrying the offset.
					dictionary.Add(key, value);
				}
				catch (ArgumentException innerException)
				{
					throw new System.IO.FileFormatException(string.Format(Strings.FileFormatInconsistentGradiantColorStopDef, num2), innerException);
				}
			}
			if (!dictionary.ContainsKey(DescriptorKey.Type))
			{
				throw new System.IO.FileFormatException(string.Format(Strings.FileFormatGradiantColorStopDefMissingType, num2));
			}
			if (!dictionary.ContainsKey(DescriptorKey.Location))
			{
				throw new System.IO.FileFormatException(string.Format(Strings.FileFormatGradiantColorStopDefMissingLocation, num2));
			}
			if (!dictionary.ContainsKey(DescriptorKey.Midpoint))
			{
				throw new System.IO.FileFormatException(string.Format(Strings.FileFormatGradiantColorStopDefMissingMidpoint, num2));
			}
			Color value2;
			// The Type entry holds a KeyPair whose Second names the stop kind. An unknown kind
			// throws NotSupportedException, and only user stops need a Color entry.
			DescriptorKey stopType = ((KeyPair)dictionary[DescriptorKey.Type]).Second;
			if (stopType != DescriptorKey.ForegroundColor)
			{
				if (stopType != DescriptorKey.BackgroundColor)
				{
					if (stopType != DescriptorKey.UserStop)
					{
						throw new System.NotSupportedException();
					}
					if (!dictionary.ContainsKey(DescriptorKey.Color))
					{
						throw new System.IO.FileFormatException(string.Format(Strings.FileFormatGradiantColorStopDefMissingColor, num2));
					}
					value2 = (Color)dictionary[DescriptorKey.Color];
				}
				else
				{
					value2 = new ContextColor(ContextColor.ColorKind.Background);
				}
			}
			else
			{
				value2 = new ContextColor(ContextColor.ColorKind.Foreground);
			}
			// Location and midpoint must be stored as boxed ints, or the casts throw
			// InvalidCastException; the constructor then range-checks them.
			return new ColorStop(value2, (int)dictionary[DescriptorKey.Location], (int)dictionary[DescriptorKey.Midpoint]);
		}

		#endregion
	}

	#endregion
}
