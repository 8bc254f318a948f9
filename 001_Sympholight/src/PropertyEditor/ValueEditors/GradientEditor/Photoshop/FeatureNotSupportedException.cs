/*
 * Exception thrown when a gradient color cannot be converted, such as by
 * KnownNamedColor.ToProPhotoColor.
 */
using System;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
	#region FeatureNotSupportedException

	public class FeatureNotSupportedException : System.Exception
	{
		public FeatureNotSupportedException()
		{
		}

		public FeatureNotSupportedException(string message)
			: base(message)
		{

		}

		public FeatureNotSupportedException(string message, System.Exception innerException)
			: base(message, innerException)
		{

		}
	}

	#endregion
}
