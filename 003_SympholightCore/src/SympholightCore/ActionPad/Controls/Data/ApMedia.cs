using System.Runtime.Serialization;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.ActionPad.Controls.Data
{
	[DataContract]
	public class ApMedia
	{

		public ApMedia(IMediaLibraryImageItemInternal item)
		{
			if (item != null)
			{
				Path = item.TranscodedFilePath;
				ID = @"guid://" + item.Id;
			}
			else
			{
				Path = @"";
				ID = @"";
			}
		}

		[DataMember]
		public string Path { get; set; }

		[DataMember]
		public string ID { get; set; }
	}
}
