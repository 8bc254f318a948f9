/*
 * Holds ApGradient values for the active, inactive and hover states, each starting as a black
 * gradient and serialized as its own member.
 */
using System.Runtime.Serialization;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.Data
{
	[DataContract]
	public class ApGradientGroup
	{
		private ApGradient _active;
		private ApGradient _inactive;
		private ApGradient _hover;
		public ApGradientGroup()
		{
			Active = new ApGradient();
			Inactive = new ApGradient();
			Hover = new ApGradient();
		}
		[DataMember]
		public ApGradient Active
		{
			get { return _active; }
			set
			{
				_active = value;
			}
		}

		[DataMember]
		public ApGradient Inactive
		{
			get { return _inactive; }
			set
			{
				_inactive = value;
			}
		}

		[DataMember]
		public ApGradient Hover
		{
			get { return _hover; }
			set
			{
				_hover = value;
			}
		}
		/// <summary>
		/// Each Set method recreates its ApGradient if that property was set to null, then assigns;
		/// a null gradient is dropped by ApGradient's setter, leaving the old value.
		/// </summary>
		public void SetActive(ProPhotoGradient gradient)
		{
			if (Active == null)
			{
				Active = new ApGradient();
			}
			Active.Gradient = gradient;
		}
		public void SetInactive(ProPhotoGradient gradient)
		{
			if (Inactive == null)
			{
				Inactive = new ApGradient();
			}
			Inactive.Gradient = gradient;
		}
		public void SetHover(ProPhotoGradient gradient)
		{
			if (Hover == null)
			{
				Hover = new ApGradient();
			}
			Hover.Gradient = gradient;
		}
	}
}
