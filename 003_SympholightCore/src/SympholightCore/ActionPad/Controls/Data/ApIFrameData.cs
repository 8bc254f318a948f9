using System.Runtime.Serialization;

namespace Torverex.Content.ActionPad.Controls.Data
{
    /// <summary>
    /// iframe の情報
    /// </summary>
    [DataContract]
    public class ApIFrameData : ApRectData
    {
        /// <summary>
        /// 構築
        /// </summary>
        public ApIFrameData()
        {
        }

        /// <summary>
        /// Address shown in the embedded frame; the value is stored and returned as given.
        /// </summary>
        private string url;

        /// <summary>
        /// iframe に表示する url
        /// </summary>
        [DataMember]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
    }
}
