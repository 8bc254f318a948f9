/*
 * Tracks one published data set while it is distributed: the interfaces that must respond or
 * acknowledge and those that already have, the appliers, the response and suggested-time messages,
 * the apply time, the required counts and a completion flag.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.ENet.Protocol;

namespace A
{
    internal class XOB
    {
        #region Values

        internal List<Guid> ResponsibleInterfaces;

        internal List<Guid> RespondedInterfaces;
        internal List<Guid> AcknowledgableInterfaces;

        internal List<Guid> AcknowledgedInterfaces;

        internal List<TOB>        Appliers;

        internal ENetSympholightPublishDataSet PublishDataSet;
        internal bool                          IsCompleted;

        internal ENetSympholightPublishDataSetResponse PublishDataSetResponse;
        internal ENetSympholightSuggestTime SuggestTime;
        internal ENetSympholightSuggestTimeResponse SuggestTimeResponse;
        internal UInt64                                 ApplyTime;
        internal Int32                                  RequiredAcknowledgements;
        internal Int32                                  RequiredDataSetResposes;

        #endregion 

        /// <summary>
        /// The given lists are stored as references, so a caller that keeps them sees later
        /// changes. The responded and acknowledged lists and the messages start null, while
        /// Appliers starts empty.
        /// </summary>
        internal XOB( ENetSympholightPublishDataSet _PublishDataSet, Int32 _RequiredAcknowledgements, Int32 _RequiredDataSetResposes, List<Guid> _ResponsibleInterfaces, List<Guid> _AcknowledgableInterfaces )
        {
            this.PublishDataSet = _PublishDataSet;
            this.RequiredAcknowledgements = _RequiredAcknowledgements;
            this.RequiredDataSetResposes = _RequiredDataSetResposes;
            this.ResponsibleInterfaces = _ResponsibleInterfaces;
            this.AcknowledgableInterfaces = _AcknowledgableInterfaces;
            this.Appliers = new List<TOB>();
        }
    }
}
