using System;
using System.Windows;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor
{
	/// <summary>
	/// One-way converter from a gradient to the name it has in the gradient library; values it
	/// cannot handle come back as DependencyProperty.UnsetValue.
	/// </summary>
	public class ProPhotoGradientToLibraryNameConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ConvertProPhotoGradientToLibraryName(value, targetType);
		}

		/// <summary>
		/// Runs the same conversion as Convert, so only a gradient with a string target yields a
		/// name.
		/// </summary>
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ConvertProPhotoGradientToLibraryName(value, targetType);
		}

		
		/// <summary>
		///  Gets a library name either for a given gradient or for a given library name.
		/// </summary>
		/// <param name="value">Either a ProPhotoGradient or a library name.</param>
		private object ConvertProPhotoGradientToLibraryName(object value, System.Type targetType)
		{
			object result = null;

			if (value == null)
			{
				result = DependencyProperty.UnsetValue;
			}
			else if (typeof(string) == targetType && value is ProPhotoGradient)
			{
				// A gradient the library does not know is shown under the custom gradient
				// identifier.
				result = GradientLibrary.Instance.GetName((ProPhotoGradient)value) ?? Strings.CustomGradientIdentifier;
			}
			else
			{
				result = DependencyProperty.UnsetValue;
			}

			return result;
		}

	}
}
