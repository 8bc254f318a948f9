using System;
using System.Runtime.Serialization;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.Data
{
	/// <summary>
	/// What the ActionPad page gets of a toggle button: a button's data, its on/off state, and
	/// where to send a toggle (class, object and property, as a settings request names them).
	/// </summary>
	[DataContract]
	public class ApToggleButtonData : ApButtonData
	{
		public ApToggleButtonData()
		{
			ToggleState = ApToggleState.NoState;
		}

		/// <summary>
		/// Written by its name.
		/// </summary>
		public ApToggleState ToggleState { get; set; }

		[DataMember(Name = "ToggleState")]
		private string ToggleStateName
		{
			get { return Enum.GetName(typeof(ApToggleState), ToggleState); }
			set { ToggleState = (ApToggleState)Enum.Parse(typeof(ApToggleState), value, true); }
		}

		[DataMember]
		public string ToggleOnOffRequest { get; set; }
	}
}
