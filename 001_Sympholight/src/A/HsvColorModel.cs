/*
 * Keeps a WPF Color and its hue, saturation and value components in step for data binding. Setting
 * Color, or constructing the model, derives alpha from the colour's ScA and recomputes HSV through
 * ColorToHsv. Setting Hue, Saturation or Value rebuilds the Color through HsvToColor from the
 * stored alpha and HSV fields, while the alpha setters only rewrite the colour's ScA. Each setter
 * then raises PropertyChanged for the property names its change may affect, and the event's
 * handler list is updated with a lock-free compare-exchange loop.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;

namespace A
{
	internal sealed class HsvColorModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Alpha in the model's own scale; it is derived from color.ScA and written back to it, so
		/// the two must be changed together.
		/// </summary>
		private double alpha;

		private Color color;

		private double hue;

		private double saturation;

		private double hsvValue;

		/// <summary>
		/// Backing delegate for PropertyChanged, swapped atomically by the event accessors.
		/// </summary>
		private PropertyChangedEventHandler propertyChanged;

		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				// Alpha and HSV are recomputed from the new colour before any notification, so
				// handlers that read other properties see consistent values.
				color = value;
				alpha = color.ScA * OF.iqd(60727);
				UpdateHsv();
				OnPropertyChanged(MF.IQ(63301));
				OnPropertyChanged(MF.IQ(130086));
				OnPropertyChanged(MF.IQ(130097));
				OnPropertyChanged(MF.IQ(130116));
				OnPropertyChanged(MF.IQ(130147));
				OnPropertyChanged(MF.IQ(130154));
				OnPropertyChanged(MF.IQ(130181));
				OnPropertyChanged(MF.IQ(58643));
			}
		}

		public double Alpha
		{
			get
			{
				return alpha;
			}
			set
			{
				alpha = value;
				// Only ScA changes here; the HSV fields stay as they were because alpha is not
				// part of the HSV triple.
				color.ScA = (float)alpha / OF.iqd(60731);
				OnPropertyChanged(MF.IQ(130086));
				OnPropertyChanged(MF.IQ(130097));
				OnPropertyChanged(MF.IQ(130116));
				OnPropertyChanged(MF.IQ(63301));
			}
		}

		public byte AlphaByte
		{
			get
			{
				// Rounds to the nearest whole number before the byte cast instead of truncating.
				return (byte)Math.Round(alpha);
			}
			set
			{
				alpha = value;
				color.ScA = (float)alpha / OF.iqd(60735);
				OnPropertyChanged(MF.IQ(130086));
				OnPropertyChanged(MF.IQ(130097));
				OnPropertyChanged(MF.IQ(130116));
				OnPropertyChanged(MF.IQ(63301));
			}
		}

		public double AlphaPercentage
		{
			get
			{
				return alpha / OF.iqe(60739);
			}
			set
			{
				alpha = value * OF.iqe(60747);
				color.ScA = (float)alpha / OF.iqd(60755);
				OnPropertyChanged(MF.IQ(130086));
				OnPropertyChanged(MF.IQ(130097));
				OnPropertyChanged(MF.IQ(130116));
				OnPropertyChanged(MF.IQ(63301));
			}
		}

		public double Hue
		{
			get
			{
				return hue;
			}
			set
			{
				hue = value;
				// The colour is rebuilt from the stored fields rather than re-read through
				// UpdateHsv, so the value just set is kept even where the resulting RGB cannot
				// carry it, such as the hue of a grey with zero saturation.
				color = HsvToColor((float)alpha / OF.iqd(60759), hue, saturation, hsvValue);
				OnPropertyChanged(MF.IQ(130147));
				OnPropertyChanged(MF.IQ(130154));
				OnPropertyChanged(MF.IQ(63301));
			}
		}

		public double HuePercentage
		{
			get
			{
				return hue / OF.iqe(60763);
			}
			set
			{
				// Same rebuild as Hue, with the incoming value rescaled into the hue field's range
				// first.
				hue = value * OF.iqe(60771);
				color = HsvToColor((float)alpha / OF.iqd(60779), hue, saturation, hsvValue);
				OnPropertyChanged(MF.IQ(130147));
				OnPropertyChanged(MF.IQ(130154));
				OnPropertyChanged(MF.IQ(63301));
			}
		}

		public double Saturation
		{
			get
			{
				return saturation;
			}
			set
			{
				saturation = value;
				color = HsvToColor((float)alpha / OF.iqd(60783), hue, saturation, hsvValue);
				OnPropertyChanged(MF.IQ(130181));
				OnPropertyChanged(MF.IQ(63301));
			}
		}

		public double Value
		{
			get
			{
				return hsvValue;
			}
			set
			{
				hsvValue = value;
				color = HsvToColor((float)alpha / OF.iqd(60787), hue, saturation, hsvValue);
				OnPropertyChanged(MF.IQ(58643));
				OnPropertyChanged(MF.IQ(63301));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Reads the current list, combines the handler into it, and publishes the result
				// only if no other thread replaced the list meanwhile; otherwise it retries with
				// the list that CompareExchange returned.
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					// Same retry loop as add, but using Delegate.Remove; removing a handler that
					// is not subscribed leaves the list unchanged.
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
		}

		internal HsvColorModel(Color initialColor)
		{
			color = initialColor;
			// Same derivation as the Color setter, but without notifications because nothing can
			// be subscribed yet.
			alpha = initialColor.ScA * OF.iqd(61199);
			UpdateHsv();
		}

		internal static void ColorToHsv(Color source, out double hueResult, out double saturationResult, out double valueResult)
		{
			double red;
			double green;
			double blue;
			// Colours without a ColorContext are read from their 8-bit channels; with one, the
			// native float values are used only when the array has the expected length, and
			// otherwise the 8-bit channels are used again.
			if (source.ColorContext == null)
			{
				red = ((double)(int)source.R / OF.iqe(60791));
				green = (double)(int)source.G / OF.iqe(60799);
				blue = (double)(int)source.B / OF.iqe(60807);
			}
			else
			{
				float[] nativeColorValues = source.GetNativeColorValues();
				if (nativeColorValues == null || nativeColorValues.Length != OF.IQ(60815))
				{
					red = ((double)(int)source.R / OF.iqe(60819));
					green = (double)(int)source.G / OF.iqe(60827);
					blue = (double)(int)source.B / OF.iqe(60835);
				}
				else
				{
					red = nativeColorValues[OF.IQ(60843)];
					green = nativeColorValues[OF.IQ(60847)];
					blue = nativeColorValues[OF.IQ(60851)];
				}
			}
			double h = OF.iqe(60855);
			double s = OF.iqe(60863);
			double max = Math.Max(red, Math.Max(green, blue));
			double min = Math.Min(red, Math.Min(green, blue));
			double delta = max - min;
			double v;
			// Near-equal channels mean a grey with no defined hue; the nested test splits greys by
			// how close max lies to a constant and gives each group its own fixed H, S and V.
			if (Math.Abs(delta) < OF.iqe(60871))
			{
				if (Math.Abs(OF.iqe(60879) - max) < OF.iqe(60887))
				{
					v = OF.iqe(60895);
				}
				else
				{
					h = OF.iqe(60903);
					s = OF.iqe(60911);
					v = OF.iqe(60919);
				}
			}
			else
			{
				// Hue is measured from whichever channel holds the maximum; tolerance comparisons
				// are used instead of exact floating-point equality.
				if (Math.Abs(red - max) < OF.iqe(60927))
				{
					h = OF.iqe(60935) * ((green - blue) / delta);
				}
				else if (Math.Abs(green - max) < OF.iqe(60943))
				{
					h = OF.iqe(60951) * (OF.iqe(60959) + (blue - red) / delta);
				}
				else if (Math.Abs(blue - max) < OF.iqe(60967))
				{
					h = OF.iqe(60975) * (OF.iqe(60983) + (red - green) / delta);
				}
				// A hue computed below zero, which the red branch gives when blue exceeds green,
				// is shifted up by a constant.
				if (OF.iqe(60991) > h)
				{
					h += OF.iqe(60999);
				}
				// Saturation is the spread relative to the brightest channel, and value is that
				// channel itself.
				s = delta / max;
				v = max;
			}
			hueResult = h;
			saturationResult = s;
			valueResult = v;
		}

		internal static Color HsvToColor(float alphaValue, double h, double s, double v)
		{
			// Each input is clamped to a fixed range before use.
			alphaValue = Math.Max(OF.iqd(61007), alphaValue);
			alphaValue = Math.Min(alphaValue, OF.iqd(61011));
			s = Math.Max(OF.iqe(61015), s);
			s = Math.Min(s, OF.iqe(61023));
			v = Math.Max(OF.iqe(61031), v);
			v = Math.Min(v, OF.iqe(61039));
			h = Math.Max(OF.iqe(61047), h);
			h = Math.Min(h, OF.iqe(61055));
			double red;
			double green;
			double blue;
			// Zero saturation gives a grey: all three channels equal v whatever h is.
			if (Math.Abs(s) < OF.iqe(61063))
			{
				red = v;
				green = v;
				blue = v;
			}
			else
			{
				// h is split into a whole sector index and the fraction within that sector; p, q
				// and t are the minimum, falling and rising channel levels of the standard
				// sector-based HSV to RGB conversion.
				int sector = (int)Math.Floor(h / OF.iqe(61071));
				double fraction = h / OF.iqe(61079) - (double)sector;
				double p = v * (OF.iqe(61087) - s);
				double q = v * (OF.iqe(61095) - s * fraction);
				double t = v * (OF.iqe(61103) - s * (OF.iqe(61111) - fraction));
				// The switch offsets the sector index so each case chooses which channel gets v,
				// p, q or t; the default branch handles any index outside the listed cases.
				switch (sector - OF.IQ(61119))
				{
				default:
					red = v;
					green = t;
					blue = p;
					break;
				case 0:
					red = q;
					green = v;
					blue = p;
					break;
				case 1:
					red = p;
					green = v;
					blue = t;
					break;
				case 2:
					red = p;
					green = q;
					blue = v;
					break;
				case 3:
					red = t;
					green = p;
					blue = v;
					break;
				case 4:
					red = v;
					green = p;
					blue = q;
					break;
				}
				// Channels are clamped again after the switch, before scaling to bytes.
				red = Math.Max(OF.iqe(61123), Math.Min(OF.iqe(61131), red));
				green = Math.Max(OF.iqe(61139), Math.Min(OF.iqe(61147), green));
				blue = Math.Max(OF.iqe(61155), Math.Min(OF.iqe(61163), blue));
			}
			// The byte casts truncate rather than round.
			return Color.FromArgb((byte)(alphaValue * OF.iqd(61171)), (byte)(red * OF.iqe(61175)), (byte)(green * OF.iqe(61183)), (byte)(blue * OF.iqe(61191)));
		}

		private void OnPropertyChanged(string propertyName)
		{
			// The null-conditional invoke skips raising the event when no handler is subscribed.
			propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void UpdateHsv()
		{
			// Writes straight into the hue, saturation and hsvValue fields without raising
			// notifications; callers raise them.
			ColorToHsv(color, out hue, out saturation, out hsvValue);
		}
	}
}
