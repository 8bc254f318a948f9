/*
 * Groups three ApColor values for the active, inactive and hover states, each defaulting to black
 * through ApColor's constructor and serialized as its own member.
 */
using System.Runtime.Serialization;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.Data
{
	[DataContract]
	public class ApColorGroup
	{
		private ApColor _active;
		private ApColor _inactive;
		private ApColor _hover;
		public ApColorGroup()
		{
			Active = new ApColor();
			Inactive = new ApColor();
			Hover = new ApColor();
		}
		[DataMember]
		public ApColor Active
		{
			get { return _active; }
			set
			{
				_active = value;
			}
		}

		[DataMember]
		public ApColor Inactive
		{
			get { return _inactive; }
			set
			{
				_inactive = value;
			}
		}

		[DataMember]
		public ApColor Hover
		{
			get { return _hover; }
			set
			{
				_hover = value;
			}
		}

		/// <summary>
		/// Each Set method first recreates its ApColor if the property was set to null, so
		/// assigning a color never dereferences null.
		/// </summary>
		public void SetActive(ProPhotoColor color)
		{
			if (Active == null)
			{
				Active = new ApColor();
			}
			Active.Color = color;
		}
		public void SetInactive(ProPhotoColor color)
		{
			if (Inactive == null)
			{
				Inactive = new ApColor();
			}
			Inactive.Color = color;
		}
		public void SetHover(ProPhotoColor color)
		{
			if (Hover == null)
			{
				Hover = new ApColor();
			}
			Hover.Color = color;
		}
	}
}
