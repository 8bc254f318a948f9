/*
 * Data-contract base type carrying one serialized string, SettingsRequest, which derived types
 * such as ApContentData inherit.
 */
using System.Runtime.Serialization;

namespace Torverex.Content.ActionPad.Controls.Data
{
	[DataContract]
	public class ApBaseRequest
	{
		private string _settingsRequest;
		public ApBaseRequest()
		{
		}
		[DataMember]
		public string SettingsRequest
		{
			get { return _settingsRequest; }
			set { _settingsRequest = value; }
		}
	}
}
