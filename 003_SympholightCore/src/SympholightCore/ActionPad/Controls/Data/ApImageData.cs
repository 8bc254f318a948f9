/*
 * Holds one media item for an image control on top of inherited rectangle data. SetImage builds a
 * fresh ApMedia from a library image item and replaces whatever Media held before.
 */
using System.Runtime.Serialization;
using Torverex.Content.MediaLibrary;

namespace Torverex.Content.ActionPad.Controls.Data
{
    [DataContract]
    public class ApImageData : ApRectData
    {
        public ApImageData()
        {
        }

        ApMedia media;
        /// <summary>
        /// 画像
        /// </summary>
        [DataMember]
        public ApMedia Media
        {
            get { return media; }
            set { media = value; }
        }

        /// <summary>
        /// 表示画像クラスを作成
        /// </summary>
        public void SetImage(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal item)
        {
            this.Media = new ApMedia(item);
        }
    }
}
