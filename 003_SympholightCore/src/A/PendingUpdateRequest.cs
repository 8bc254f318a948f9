/*
 * Couples an update request with an interface and a pending flag; it only holds these fields.
 */
using System;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;

namespace A
{
    internal class PendingUpdateRequest
    {
        #region Values

        internal ENetSympholightUpdateRequest                UpdateRequest;
        internal LiveENet2InterfaceSympholight               Interface;
        internal Boolean IsPending;

        #endregion

        public PendingUpdateRequest() { }
    }
}
