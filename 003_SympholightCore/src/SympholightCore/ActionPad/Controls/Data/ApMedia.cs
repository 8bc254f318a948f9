using System.Runtime.Serialization;
using Torverex.Content.MediaLibrary;

namespace SympholightCore.ActionPad.Controls.Data
{
	[DataContract]
	public class ApMedia
	{

		public ApMedia(MediaLibraryImageItem item)
		{
			if (item != null)
			{
				Path = item.TranscodedFilePath;
				ID = @"guid://" + item.ID;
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
