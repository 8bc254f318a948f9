/*
 * Wraps a ProPhotoGradient for data-contract serialization as a gradient string named Gradient,
 * converted through ApHelper, with a black gradient as default.
 */
using System.Runtime.Serialization;
using Torverex.Scripting.Compatibility;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.Data
{
	[DataContract]
	public class ApGradient
	{
		private ProPhotoGradient _gradient;
		public ApGradient()
		{

			Gradient = new ProPhotoGradient((ProPhotoColors.Black));
		}
		public ProPhotoGradient Gradient
		{
			get { return _gradient; }
			// Null is ignored, so the gradient stays non-null after construction; an empty or null
			// serialized string likewise keeps the current one.
			set
			{
				if (value != null)
				{
					_gradient = value;
				}
			}
		}
		
		[DataMember(Name = "Gradient")]
		private string GradientString
		{
			get
			{
				return ApHelper.ConvertProPhotoGradientToGradientString(Gradient);
			}

			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					Gradient = ApHelper.ConvertGradientStringToProPhotoGradient(value);
				}
				
			}
		}
	}
}
