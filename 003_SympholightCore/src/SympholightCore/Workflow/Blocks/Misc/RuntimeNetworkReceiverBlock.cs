/*
 * Turns incoming UDP datagrams into workflow activity. The shared receiver port calls ReceiveData,
 * which AES-decrypts the payload when a key is set, parses it as JSON and routes it by identifier
 * to one of this block's subports, setting a data port's text value or firing a signal port. Field
 * names and cipher settings mirror the sender block, so both sides need the same key, or none.
 * Property changes and runs of the port input call OnPortInputChanged or OnKeyChanged again.
 * OnDestroy unregisters from the port and disposes the cipher objects, once only.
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

    #region Blockset UdpReceiverPort
    internal sealed partial class RuntimeNetworkReceiverBlock : RuntimeBlock, IUdpReceiverCallback
    #endregion
    {
        #region Fields
        /// <summary>
        /// Same instance the factory gives every receiver block; this block unregisters from it but
        /// never disposes it.
        /// </summary>
        private readonly UdpReceiverPort receiverPort;
        private readonly SHA256Managed hashManager;
        private readonly AesManaged aesManager;
        private int version;

        private bool wasDestroyed;
        /// <summary>
        /// Read once per datagram in ReceiveData; null means the payload is parsed as plain UTF-8
        /// JSON without decryption.
        /// </summary>
        private byte[] encryptionKey;
        #endregion

        public RuntimeNetworkReceiverBlock(RuntimeWorkflowModel model, INotifyInitialized initializedCallback, Guid definitionId, object parent, UdpReceiverPort receiver, WorkflowScheduleModes schedule, Guid instanceId)
            : base(model, initializedCallback, NetworkReceiverBlock.Type, definitionId, parent, schedule, instanceId)
        {
            this.receiverPort = receiver;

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
            // calls come only from OnPropertyChanged and, for the port, from RunInternal.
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
            // The flag makes destroy idempotent: a second call neither unregisters again nor
            // disposes the hash and AES objects twice.
            if (!this.wasDestroyed)
            {
                base.OnDestroy();
                // Unregistering happens before the AES object that ReceiveData uses is disposed.
                this.receiverPort.Unregister(this);
                this.hashManager.Dispose();
                this.aesManager.Dispose();

                this.wasDestroyed = true;
            }
        }

        void IUdpReceiverCallback.ReceiveData(byte[] data, IPEndPoint source)
        {
            // A disabled block drops every datagram without decrypting or parsing it.
            if (!this.Enabled)
            {
                return;
            }

            if (data != null)
            {
                // The field is read once so the null check and the decryptor both use the same
                // key, even if the field is replaced meanwhile.
                var key = this.encryptionKey;
                if (key != null)
                {
                    using (var outputStream = new System.IO.MemoryStream())
                    {
                        using (var inputStream = this.aesManager.CreateDecryptor(key, RuntimeNetworkReceiverBlock.IV))
                        {
                            // In write mode the CryptoStream pushes ciphertext through the
                            // decryptor into outputStream; disposing it at the end of this using
                            // emits the final block, which is why ToArray is read only after both
                            // inner usings have closed.
                            using (var inputProxy = new CryptoStream(outputStream, inputStream, CryptoStreamMode.Write))
                            {
                                inputProxy.Write(data, 0, data.Length);
                            }
                        }

                        data = outputStream.ToArray();
                    }
                }

                try
                {
                    // Parsing, field reads and port calls all sit inside the try, so malformed
                    // text, a missing field or a value of the wrong type drops the datagram
                    // without reaching the caller.
                    var jsonData = JObject.Parse(Encoding.UTF8.GetString(data));

                    var subportIdentifier = (string)jsonData[StaticSubport.PropertyIdentifier];
                    // The dynamic flag picks the branch: true writes the text value to a data
                    // port, false fires a signal port; in both cases the identifier selects the
                    // subport.
                    if ((bool)jsonData[StaticSubport.PropertyIsDynamic])
                    {
                        // GetSubport's result is cast with as, so an unknown identifier, or one
                        // naming a port of the other kind, turns the null-conditional call into a
                        // no-op.
                        var value = (string)jsonData[DynamicSubport.PropertyValue];
                        (this.GetSubport(subportIdentifier) as RuntimeDataPort)?.SetValueFromOwner(this, value);
                    }
                    else
                    {
                        (this.GetSubport(subportIdentifier) as RuntimeSignalPort)?.Execute();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Descriptors are compared by reference, and each match returns, so at most one
            // handler runs per property change.
            if (property.Descriptor == NetworkReceiverBlock.PortInput.PropertyDescriptor)
            {
                this.OnPortInputChanged();
                return;
            }

            if (property.Descriptor == NetworkReceiverBlock.EncryptionKey)
            {
                this.OnKeyChanged();
                return;
            }
        }

        /// <inheritdoc />
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            var dataPort = initiator as RuntimeDataPort;
            if (dataPort != null)
            {
                // Only the port input data port triggers work; every other initiator is accepted
                // without action, and the method always reports success.
                if (dataPort.PortDescriptor == NetworkReceiverBlock.PortInput.PortDescriptor)
                {
                    this.OnPortInputChanged();
                }
            }

            return true;
        }
        #endregion
    }
}
