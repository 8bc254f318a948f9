/*
 * Turns a gradient read from a file, with separate color stops and transparency stops, into a
 * ProPhotoGradient. ToGradient first expands each stop list, adding an extra stop wherever a
 * midpoint is not the default 50. It then gives each transparency stop a color sampled from the
 * color stops, and gives each color stop an alpha sampled from the transparency stops.
 * FindColorStopBefore and FindColorStopAfter find the neighbours that GetColor and GetTransparency
 * interpolate between. Locations run from 0 to 255 and are scaled to 0 through 1 in the result.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Torverex.Scripting.Compatibility;
using Sympholight.Common.Utils;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;
using A;
using ProPhotoGradientStop = A.MidpointColorStop;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor
{
	internal sealed class PhotoshopGradient : AGradient
	{
		#region properties

		/// <summary>
		/// Computed on the first read and cached in isSupported. It is false as soon as any color
		/// stop uses a KnownNamedColor or CMYKNamedColor, and true otherwise.
		/// </summary>
		public bool IsSupported
		{
			get
			{
				if (!isSupported.HasValue)
				{
					isSupported = true;
					foreach (ColorStop current in ColorStops)
					{
						if (current.Color is KnownNamedColor || current.Color is CMYKNamedColor)
						{
							isSupported = false;
							break;
						}
					}
				}
				return isSupported.Value;
			}
		}

		#endregion

		#region fields

		private bool? isSupported;
		private readonly string name;
		private double interpolation;
		private readonly System.Collections.ObjectModel.ReadOnlyCollection<ColorStop> colorStops;
		private readonly System.Collections.ObjectModel.ReadOnlyCollection<TransparencyStop> transparencyStops;

		#endregion

		#region constructors

		internal PhotoshopGradient(string name, double interpolation, System.Collections.Generic.List<ColorStop> colorStops, System.Collections.Generic.List<TransparencyStop> transparencyStops)
		{
			if (name == null)
			{
				throw new System.ArgumentNullException("name");
			}
			// Interpolation must lie in 0 through 100. A null element in either list is rejected
			// with ArgumentException naming that list.
			if (0 > interpolation || 100 < interpolation)
			{
				throw new System.ArgumentOutOfRangeException("interpolation", Strings.ParameterMustBeBetween0and100);
			}
			if (colorStops == null)
			{
				throw new System.ArgumentNullException("colorStops");
			}
			if (transparencyStops == null)
			{
				throw new System.ArgumentNullException("transparencyStops");
			}
			foreach (ColorStop colorStop in colorStops)
			{
				if (colorStop == null)
				{
					throw new System.ArgumentException("colorStops");
				}
			}
			foreach (TransparencyStop transparencyStop in transparencyStops)
			{
				if (transparencyStop == null)
				{
					throw new System.ArgumentException("transparencyStops");
				}
			}
			this.name = name;
			Interpolation = interpolation;
			// AsReadOnly wraps the given lists rather than copying them, so the views show the
			// caller's lists.
			this.colorStops = colorStops.AsReadOnly();
			this.transparencyStops = transparencyStops.AsReadOnly();
		}

		#endregion
		
		#region properties 2

		public string Name
		{
			get { return name; }
		}

		public double Interpolation
		{
			get { return interpolation; }
			private set { interpolation = value; }
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<ColorStop> ColorStops
		{
			get { return colorStops; }
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<TransparencyStop> TransparencyStops
		{
			get { return transparencyStops; }
		}
		
		#endregion

		#region methods

		public override string ToString()
		{
			return Strings.ColorStopsLabel + Name;
		}

		internal override ProPhotoGradient ToGradient()
		{
			// Capacity allows for one extra midpoint stop between each pair of stops. This is
			// Count*2-1, kept at 0 or above for an empty list.
			var allColorStops = new System.Collections.Generic.List<ProPhotoGradientStop>(Math.Max(0, ColorStops.Count*2 - 1));
            int lastPhotoshopColorStopIndex;
			for (int i = 0; i < ColorStops.Count; i++)
			{
				ColorStop colorStop = ColorStops[i];
				// A midpoint other than 50 between two stops at different locations gets an extra
				// stop built from this stop and its predecessor. Stops at the same location, or
				// with the default midpoint, need none.
				if (i != 0 && 50 != colorStop.Midpoint && colorStop.Location != ColorStops[i - 1].Location)
				{
					ProPhotoGradientStop colorStop2 = ProPhotoGradientStop.FromMidpoint(colorStop, ColorStops[i - 1]);
					allColorStops.Add(colorStop2);
				}
				// Every color stop converts its color here, so a KnownNamedColor makes ToGradient
				// throw FeatureNotSupportedException.
				allColorStops.Add(new ProPhotoGradientStop(colorStop.Location, colorStop.Color.ToProPhotoColor()));
			}

			var allTransparencyStops = new System.Collections.Generic.List<ProPhotoGradientStop>(Math.Max(0, TransparencyStops.Count*2 - 1));
			for (int j = 0; j < TransparencyStops.Count; j++)
			{
				TransparencyStop transparencyStop = TransparencyStops[j];
				if (j != 0 && 50 != transparencyStop.Midpoint && transparencyStop.Location != TransparencyStops[j - 1].Location)
				{
					TransparencyStop stop11 = TransparencyStops[j - 1];
					// The extra stop sits at Midpoint percent of the gap, with opacity halfway
					// between the pair. For example, a previous stop at 0 with opacity 100 and
					// this stop at 200 with midpoint 25 and opacity 0 give location 50 and opacity
					// 50.
					int num7 = (int)Math.Round((transparencyStop.Location - stop11.Location)*(transparencyStop.Midpoint/100.0) + stop11.Location);
					double opacity = (transparencyStop.Opacity - stop11.Opacity)*0.5 + stop11.Opacity;
					var transparencyStop2 = new TransparencyStop(num7, 50, opacity);
					// The extra transparency stop takes its RGB from the already expanded color
					// stops, so the color list has to be built first.
					ProPhotoColor color = GetColor(transparencyStop2, allColorStops);
					allTransparencyStops.Add(new ProPhotoGradientStop(num7, color));
				}
				allTransparencyStops.Add(new ProPhotoGradientStop(transparencyStop.Location, GetColor(transparencyStop, allColorStops)));
			}

			// Runs after every transparency stop has been sampled. It replaces only the alpha of
			// each color stop's Color, so the RGB that GetColor read stays the same.
			foreach (ProPhotoGradientStop colorStop3 in allColorStops)
			{
				GetTransparency(colorStop3, allTransparencyStops);
			}

			// Both lists go into one pair of arrays, color-derived stops first and
			// transparency-derived stops after, with no merging or sorting. Positions are
			// Location/255, so 255 maps to 1.0.
			var positions = new float[allColorStops.Count + allTransparencyStops.Count];
			var colors = new ProPhotoColor[positions.Length];
			for (int i = 0; i < allColorStops.Count; i++)
			{
				positions[i] = (float)(allColorStops[i].Location/255.0);
				colors[i] = allColorStops[i].Color;
			}
			lastPhotoshopColorStopIndex = allColorStops.Count;
			for (int i = 0; i < allTransparencyStops.Count; i++)
			{
				positions[lastPhotoshopColorStopIndex + i] = (float)(allTransparencyStops[i].Location/255.0);
				colors[lastPhotoshopColorStopIndex + i] = allTransparencyStops[i].Color;
			}

			return new ProPhotoGradient(colors, positions);
		}

		/// <summary>
		/// Returns the color stop before position.
		/// </summary>
		/// <param name="position">Position in gradient, measured 0 - 255</param>
		/// <param name="colorStops">All color stops.</param>
		private ProPhotoGradientStop FindColorStopBefore(int position, System.Collections.Generic.List<ProPhotoGradientStop> colorStops)
		{
			ProPhotoGradientStop result = null;
			// Returns null for an empty list or for a position ahead of the first stop. At the
			// first stop's location it returns that stop; otherwise it returns the last stop
			// strictly before position, assuming locations ascend. With stops at 0, 100 and 255,
			// position 100 gives the stop at 0 and position 300 gives 255.
			if (0 < colorStops.Count && position >= colorStops.First().Location)
			{
				if (position > colorStops.First().Location)
				{
					result = colorStops.First();
					foreach (ProPhotoGradientStop colorStop in colorStops)
					{
						if (colorStop.Location >= position)
						{
							break;
						}
						result = colorStop;
					}
				}
				else
				{
					result = colorStops.First();
				}
			}
			return result;
		}

		/// <summary>
		/// Find the color stop just after position.
		/// </summary>
		/// <param name="position">Position in gradient, measured 0 - 255</param>
		/// <param name="colorStops">All color stops.</param>
		private ProPhotoGradientStop FindColorStopAfter(int position, System.Collections.Generic.List<ProPhotoGradientStop> colorStops)
		{
			ProPhotoGradientStop result = null;
			// Mirrors the search before. It returns null for an empty list or for a position past
			// the last stop, and returns the last stop at its own location. Otherwise a backward
			// scan finds the first stop strictly after position. With stops at 0, 100 and 255,
			// position 50 gives 100 and position 100 gives 255.
			if (0 < colorStops.Count && position <= colorStops[colorStops.Count - 1].Location)
			{
				if (position < colorStops[colorStops.Count - 1].Location)
				{
					result = colorStops[colorStops.Count - 1];
					for (int i = colorStops.Count - 1; i >= 0; i--)
					{
						if (position >= colorStops[i].Location)
						{
							break;
						}
						result = colorStops[i];
					}
				}
				else
				{
					result = colorStops[colorStops.Count - 1];
				}
			}
			return result;
		}

		private ProPhotoColor GetColor(TransparencyStop stop, System.Collections.Generic.List<ProPhotoGradientStop> colorStops)
		{
			// Fallback when there are no color stops: black, with the stop's 0 to 100 opacity
			// scaled to an alpha of 0 to 1.
			var color = ProPhotoColors.Black;
			color.A = (float)(stop.Opacity / 100.0);
			
			if (0 < colorStops.Count)
			{
				ProPhotoGradientStop colorStopBefore = FindColorStopBefore(stop.Location, colorStops);
				ProPhotoGradientStop colorStopAfter = FindColorStopAfter(stop.Location, colorStops);

				// Before the first color stop or after the last, the nearest stop's RGB is used
				// unchanged.
				if (colorStopBefore == null && colorStopAfter != null)
				{
					float alpha = (float)(stop.Opacity / 100.0);

					float red = colorStopAfter.Color.R;
					float green = colorStopAfter.Color.G;
					float blue = colorStopAfter.Color.B;

					color = new ProPhotoColor(red, green, blue, alpha);					
				}
				else if (colorStopAfter == null && colorStopBefore != null)
				{
					float alpha = (float)(stop.Opacity / 100.0);

					float red = colorStopBefore.Color.R;
					float green = colorStopBefore.Color.G;
					float blue = colorStopBefore.Color.B;

					color = new ProPhotoColor(red, green, blue, alpha);	
				}
				else if (colorStopAfter != null && colorStopBefore != null)
				{
					if (colorStopAfter.Location != colorStopBefore.Location)
					{
						// Linear weight between the neighbours: with before at 0, after at 200 and
						// the stop at 50, the weight is 0.25. The interpolated alpha is then
						// replaced by the stop's own opacity.
						double weight = (double)(stop.Location - colorStopBefore.Location) / (double)(colorStopAfter.Location - colorStopBefore.Location);
						ProPhotoColor result = ProPhotoColor.Interpolate(colorStopBefore.Color, colorStopAfter.Color, (float)weight);
						result.A = (float)(stop.Opacity / 100.0);
						color = result;
					}
					else
					{
						// Both neighbours share one location, as when a single color stop sits
						// exactly at this position, so there is nothing to interpolate.
						color = colorStopBefore.Color;
						color.A = (float)(stop.Opacity / 100.0);
					}
				}
			}

			return color;
		}

		private void GetTransparency(ProPhotoGradientStop colorStop, System.Collections.Generic.List<ProPhotoGradientStop> transparencyStops)
		{
			// With no transparency stops, each color stop keeps the alpha its converted color
			// already had.
			if (0 < transparencyStops.Count)
			{
				ProPhotoGradientStop transparencyStopBefore = FindColorStopBefore(colorStop.Location, transparencyStops);
				ProPhotoGradientStop transparencyStopAfter = FindColorStopAfter(colorStop.Location, transparencyStops);

				if (transparencyStopBefore == null && transparencyStopAfter != null)
				{
					colorStop.Color = new ProPhotoColor(colorStop.Color.R, colorStop.Color.G, colorStop.Color.B, transparencyStopAfter.Color.A);
				}
				else if (transparencyStopAfter == null && transparencyStopBefore != null)
				{
					colorStop.Color = new ProPhotoColor(colorStop.Color.R, colorStop.Color.G, colorStop.Color.B, transparencyStopBefore.Color.A);
				}
				else if (transparencyStopAfter != null && transparencyStopBefore != null)
				{
					// Alpha is interpolated linearly between the neighbouring transparency stops,
					// whose alphas already hold opacity/100. For example, 1.0 at 0 and 0.0 at 200
					// give 0.75 at location 50.
					double weight = (double)(colorStop.Location - transparencyStopBefore.Location) / (double)(transparencyStopAfter.Location - transparencyStopBefore.Location);
					float opacity = (float)(((double)transparencyStopAfter.Color.A - transparencyStopBefore.Color.A) * weight + transparencyStopBefore.Color.A);
					colorStop.Color = new ProPhotoColor(colorStop.Color.R, colorStop.Color.G, colorStop.Color.B, opacity);
				}
			}
		}

		#endregion
	}
}
