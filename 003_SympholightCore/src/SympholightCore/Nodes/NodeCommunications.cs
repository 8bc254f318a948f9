/*
 * Defines two result holders for node updates, nested in NodeCommunications. NodeUpdateResult is
 * fixed at construction through getter-only properties. NodeUpdateResultWidnowsService has public
 * setters, so its message, code and device name can still change after it is built.
 */
using System.Net.Http;
using System.Threading;
using System.Timers;
using Torverex.Contracts;
using Torverex.MelleVio;
using Torverex.Utils;
using SympholightCore.AppConfiguration;
using SympholightCore.Model;
using Timer = System.Timers.Timer;

namespace SympholightCore.Nodes
{
    public class NodeCommunications
    {
        public class NodeUpdateResult
        {
            public string NodeName { get; }
            public bool UpdateDownloads { get; }
            public bool UpdateSuccess { get; }

            public NodeUpdateResult(string nodeName, bool updateDownloads, bool updateSuccess)
            {
                NodeName = nodeName;
                UpdateDownloads = updateDownloads;
                UpdateSuccess = updateSuccess;
            }
        }

        public class NodeUpdateResultWidnowsService
        {
            /// <summary>
            /// The parameter names differ from the properties they fill: returnMessage goes to
            /// ResultMessage, returnCode to ResultCode and nodeName to DeviceName.
            /// </summary>
            public NodeUpdateResultWidnowsService(string returnMessage, int returnCode, string nodeName)
            {
                ResultMessage = returnMessage;
                ResultCode = returnCode;
                DeviceName = nodeName;
            }

            public string ResultMessage { get; set; }
            public int ResultCode { get; set; }
            public string DeviceName { get; set; }
        }
    }
}
