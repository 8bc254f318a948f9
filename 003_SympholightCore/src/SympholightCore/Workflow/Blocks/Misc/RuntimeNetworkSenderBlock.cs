/*
 * Sends workflow activity as UDP datagrams. When a dynamic data port or a signal port runs this
 * block, RunInternal builds a small JSON object naming the port, adds the text value for data
 * ports, encodes it as UTF-8, AES-encrypts it when a key is set and sends the same bytes to every
 * entry in endPoints. Field names and cipher settings mirror the receiver block, which routes by
 * the same identifier. Address and port changes, as properties or as input runs, call
 * OnPortInputChanged; key property changes call OnKeyChanged. OnDestroy disposes the client and
 * cipher objects once.
 */
namespace SympholightCore.Workflow.Blocks.Misc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using Torverex.Base.Xml;
    using Torverex.Contracts.Internal.Workflow.PropertyGrid;
    using Torverex.Contracts.Workflow;
    using Torverex.Contracts.Workflow.Descriptors.Ports.Subports;
    using Newtonsoft.Json.Linq;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Exceptions;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    #region Blockset UdpSenderPort
    internal sealed partial class RuntimeNetworkSenderBlock : RuntimeBlock
    #endregion
    {
        #region Fields
        /// <summary>
        /// Owned by this block and disposed in OnDestroy; one client serves every endpoint.
        /// </summary>
        private readonly UdpClient udpClient;
        /// <summary>
        /// Destinations for each message, walked in order on every send; an empty list sends
        /// nothing while RunInternal still returns true.
        /// </summary>
        private readonly List<IPEndPoint> endPoints;
        private readonly SHA256Managed hashManager;
        private readonly AesManaged aesManager;
        private int version;

        private bool wasDestroyed;
        private byte[] encryptionKey;
        #endregion

        public RuntimeNetworkSenderBlock(RuntimeWorkflowModel model, INotifyInitialized initializedCallback, Guid definitionId, object parent, WorkflowScheduleModes schedule, Guid instanceId)
            : base(model, initializedCallback, NetworkSenderBlock.Type, definitionId, parent, schedule, instanceId)
        {
            // Broadcast is enabled so a broadcast address among the endpoints can be sent to; Ttl
            // 128 is the hop limit placed on outgoing datagrams.
            this.udpClient = new UdpClient
            {
                Client =
                {
                    SendBufferSize = 33554432, // 32MB
                },
                Ttl = 128,
                EnableBroadcast = true,
            };

            this.endPoints = new List<IPEndPoint>();

            this.hashManager = new SHA256Managed();
            this.hashManager.Initialize();

            this.aesManager = new AesManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.Zeros,
                KeySize = 256,
                BlockSize = 128,
            };

            // Run once here so the block starts from the values present at construction; later
            // calls come from OnPropertyChanged and RunInternal.
            this.OnPortInputChanged();
            this.OnKeyChanged();
        }

        #region Fields
        private static readonly byte[] IV = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
        #endregion

        #region Methods
        protected override void OnDestroy()
        {
            // The flag keeps repeated destroys from disposing the client and cipher objects twice;
            // RunInternal checks the same flag before sending.
            if (!this.wasDestroyed)
            {
                base.OnDestroy();

                this.udpClient.Dispose();
                this.hashManager.Dispose();
                this.aesManager.Dispose();

                this.wasDestroyed = true;
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if ((property.Descriptor == NetworkSenderBlock.IpAddressInput.PropertyDescriptor) ||
                (property.Descriptor == NetworkSenderBlock.PortInput.PropertyDescriptor))
            {
                this.OnPortInputChanged();
                return;
            }

            if (property.Descriptor == NetworkSenderBlock.EncryptionKey)
            {
                this.OnKeyChanged();
                return;
            }
        }

        /// <inheritdoc />
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            // After destroy the client is disposed, so a late run returns false instead of trying
            // to send.
            if (this.wasDestroyed)
            {
                return false;
            }

            var dataPort = initiator as RuntimeDataPort;
            var signalPort = initiator as RuntimeSignalPort;
            JObject jsonData = null;

            if (dataPort != null)
            {
                // The address and port inputs only change where messages go; they return without
                // sending anything themselves.
                if ((dataPort.PortDescriptor == NetworkSenderBlock.IpAddressInput.PortDescriptor) ||
                    (dataPort.PortDescriptor == NetworkSenderBlock.PortInput.PortDescriptor))
                {
                    this.OnPortInputChanged();
                    return true;
                }

                // Any other static data port is ignored; only dynamic ports carry values across
                // the network.
                if (!(dataPort.PortDescriptor is DynamicPortDescriptor))
                {
                    return true;
                }

                // The layout the receiver reads: identifier, dynamic flag true and the value as
                // text, which the receiver writes back to its matching data port as a string.
                jsonData = new JObject
                {
                    [StaticSubport.PropertyIdentifier] = dataPort.Identifier,
                    [StaticSubport.PropertyIsDynamic] = true,
                    [DynamicSubport.PropertyValue] = dataPort.GetTextValue(),
                };
            }
            else if (signalPort != null)
            {
                // Signals carry only the identifier and a false flag; the receiver fires its
                // signal port with the same identifier.
                jsonData = new JObject
                {
                    [StaticSubport.PropertyIdentifier] = signalPort.Identifier,
                    [StaticSubport.PropertyIsDynamic] = false,
                };
            }

            // Null here means the initiator was neither a data port nor a signal port, so nothing
            // is sent and the run still succeeds.
            if (jsonData != null)
            {
                // Formatting.None writes the JSON on one line without indentation, keeping the
                // datagram as short as the text allows.
                var textData = jsonData.ToString(Newtonsoft.Json.Formatting.None);
                var bytesData = Encoding.UTF8.GetBytes(textData);

                // The field is read once so the null check and the encryptor use the same key;
                // null sends the UTF-8 JSON as is.
                var key = this.encryptionKey;
                if (key != null)
                {
                    using (var outputStream = new System.IO.MemoryStream())
                    {
                        using (var inputStream = this.aesManager.CreateEncryptor(key, RuntimeNetworkSenderBlock.IV))
                        {
                            // The CryptoStream writes ciphertext into outputStream and emits its
                            // last block only when disposed, so ToArray is called after both inner
                            // usings have closed.
                            using (var inputProxy = new CryptoStream(outputStream, inputStream, CryptoStreamMode.Write))
                            {
                                inputProxy.Write(bytesData, 0, bytesData.Length);
                            }
                        }

                        bytesData = outputStream.ToArray();
                    }
                }

                // Encryption happens once per message, and every endpoint receives identical
                // bytes.
                foreach (var endPoint in this.endPoints)
                {
                    // A send reporting zero or fewer bytes stops the loop and fails the run;
                    // endpoints after it are not tried for this message.
                    if (this.udpClient.Send(bytesData, bytesData.Length, endPoint) <= 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
