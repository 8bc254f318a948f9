/*
 * Wraps a ProPhotoColor for data-contract serialization; only the private ColorString travels,
 * under the name ARGB, converted to and from an HTML color string by ApHelper, with black as
 * default.
 */
using System.Runtime.Serialization;
using Torverex.Scripting.Compatibility;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.Data
{
	[DataContract]
	public class ApColor
	{
		private ProPhotoColor _color;
		public ApColor()
		{
			Color = ProPhotoColors.Black;
		}
		public ProPhotoColor Color
		{
			get { return _color; }
			set { _color = value; }
		}

		[DataMember(Name = "ARGB")]
		private string ColorString
		{
			get
			{
				return ApHelper.ConvertProPhotoColorToHtmlString(Color);
			}

			set
			{
				Color = ApHelper.ConvertHtmlStringToProPhotoColor(value);
			}
		}
	}
}
