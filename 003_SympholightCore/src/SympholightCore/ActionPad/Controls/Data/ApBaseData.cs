/*
 * Serializable base for action pad control data, carrying the identifiers that tie a control to
 * its parent and to its action pad.
 */
using System.Runtime.Serialization;


namespace Torverex.Content.ActionPad.Controls.Data
{
    /// <summary>
    /// KnownType lets DataContractSerializer read ApRectData and ApLabelData payloads where only
    /// ApBaseData is declared.
    /// </summary>
    [DataContract, KnownType(typeof(ApRectData)), KnownType(typeof(ApLabelData))]
    public class ApBaseData : ApBaseRequest
    {
        public ApBaseData()
        {
        }

        [DataMember]
        public string ID
        {
            get; set;
        }

        [DataMember]
        public string Tag
        {
            get; set;
        }

        [DataMember]
        public string ParentID
        {
            get; set;
        }

        [DataMember]
        public string ActionPadID
        {
            get; set;
        }

        [DataMember]
        public string ActionPadDisplayName
        {
            get; set;
        }
    }
}
