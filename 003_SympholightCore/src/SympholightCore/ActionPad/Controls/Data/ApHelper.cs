using System;
using System.Collections.Generic;
using System.Globalization;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.Data
{
	/// <summary>
	/// The text forms colors and gradients take in the ActionPad page's data: a color is an HTML
	/// color "#AARRGGBB"; a gradient is its stops, each "#AARRGGBB position" with the position
	/// from 0 to 1, separated by commas (as CSS lists color stops).
	/// </summary>
	public static class ApHelper
	{
		public static string ConvertProPhotoColorToHtmlString(ProPhotoColor color)
		{
			return color.ToHtmlString();
		}

		/// <summary>
		/// A text that is no HTML color gives black.
		/// </summary>
		public static ProPhotoColor ConvertHtmlStringToProPhotoColor(string html)
		{
			try
			{
				return string.IsNullOrEmpty(html) ? ProPhotoColors.Black : new ProPhotoColor(html.Trim());
			}
			catch (FormatException)
			{
				return ProPhotoColors.Black;
			}
			catch (OverflowException)
			{
				return ProPhotoColors.Black;
			}
		}

		public static string ConvertProPhotoGradientToGradientString(ProPhotoGradient gradient)
		{
			if (gradient == null)
			{
				return string.Empty;
			}
			gradient.CopyTo(out ProPhotoColor[] colors, out float[] positions);
			var stops = new string[colors.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				stops[i] = colors[i].ToHtmlString() + " " + positions[i].ToString("R", CultureInfo.InvariantCulture);
			}
			return string.Join(",", stops);
		}

		/// <summary>
		/// Stops that cannot be read are left out; with none left the gradient is null.
		/// </summary>
		public static ProPhotoGradient ConvertGradientStringToProPhotoGradient(string text)
		{
			var colors = new List<ProPhotoColor>();
			var positions = new List<float>();
			foreach (string stop in (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = stop.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float position))
				{
					continue;
				}
				try
				{
					colors.Add(new ProPhotoColor(parts[0]));
					positions.Add(position);
				}
				catch (FormatException)
				{
				}
				catch (OverflowException)
				{
				}
			}
			return colors.Count == 0 ? null : new ProPhotoGradient(colors.ToArray(), positions.ToArray());
		}
	}
}
