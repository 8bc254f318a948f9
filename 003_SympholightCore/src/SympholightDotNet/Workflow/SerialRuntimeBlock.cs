/*
 * Moves text between a serial device block's workflow ports and the device's serial interface.
 * Incoming bytes arrive through OnDataReceived, are decoded and collected per port, and are split
 * by delimiter and maximum length or flushed when a per-port countdown runs out. They are queued
 * under the block's lock, and ProcessReceivedMessages later drains that queue onto receive ports.
 * Outgoing text is read from send ports and either sent to the interface or stored in a ring
 * buffer. Each PortState's list index is the serial port number in both directions.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Data;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Serial;
using SympholightCore.Workflow.Engine;

namespace SympholightDotNet.Workflow
{
    internal partial class SerialRuntimeBlock : DeviceRuntimeBlock<ISerialInterface>
    {
        /// <summary>
        /// Each tick takes 100 from the countdown of every port whose receive buffer holds data.
        /// From a countdown of 500, five ticks without a complete message bring it to 0 and flush
        /// the partial text.
        /// </summary>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);
            // Either collection may still be null, and then the tick does nothing beyond the base
            // handling.
            if (portStates != null && receiveBuffers != null)
            {
                for (int port = 0; port < portStates.Count; port++)
                {
                    PortState portState = portStates[port];
                    if (receiveBuffers.Contains(port) && receiveBuffers.HasData(port))
                    {
                        portState.RemainingTimeout -= 100;
                        if (portState.RemainingTimeout <= 0)
                        {
                            // An empty buffer is passed so that HandleReceivedData extracts no new
                            // message and takes its flush branch for the text already buffered.
                            HandleReceivedData(port, new byte[0]);
                        }
                    }
                }
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            // Only the ring buffer size property is handled. Every port gets a fresh RingBuffer of
            // the new size, so the port states no longer hold bytes stored in the old buffers.
            if (property.Descriptor == SerialBlock.RingBufferSizeProperty)
            {
                for (int i = 0; i < portStates.Count; i++)
                {
                    portStates[i].RingBuffer = new RingBuffer((int)((RuntimeBlockProperty<long>)property).Value);
                }
            }
        }

        protected override void OnPortRemoved(RuntimePort port)
        {
            base.OnPortRemoved(port);
            // Only the first port state whose send or receive port is the removed port is dropped.
            // Later states move down one index, and that index is the serial port number used for
            // sending and for matching received messages.
            for (int i = 0; i < portStates.Count; i++)
            {
                PortState portState = portStates[i];
                if (port == portState.SendPort || port == portState.ReceivePort)
                {
                    portStates.RemoveAt(i);
                    return;
                }
            }
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            // Reattaching comes first, so when Refresh runs, SerialInterface already belongs to
            // the new target or is null.
            AttachSerialInterface();
            Refresh();
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);
            // A valid target reattaches and refreshes as on a target change. An invalid one
            // unhooks the handler, drops the interface and clears queued messages under the lock,
            // so text from the lost device is not delivered later.
            if (isTargetValid)
            {
                AttachSerialInterface();
                Refresh();
                return;
            }
            if (SerialInterface != null)
            {
                SerialInterface.DataReceived -= OnDataReceived;
            }
            SerialInterface = null;
            ExecuteLocked(ClearReceivedMessages);
        }

        protected override void OnLiveDeviceChanged(ILiveDevice oldDevice, ILiveDevice newDevice)
        {
            base.OnLiveDeviceChanged(oldDevice, newDevice);
            AttachSerialInterface();
            Refresh();
        }

        /// <summary>
        /// A newly added interface is subscribed to OnDataReceived and the block is refreshed;
        /// removal only unsubscribes.
        /// </summary>
        protected override void OnFunctionalInterfaceAdded(ISerialInterface serialInterface)
        {
            base.OnFunctionalInterfaceAdded(serialInterface);
            serialInterface.DataReceived += OnDataReceived;
            Refresh();
        }

        protected override void OnFunctionalInterfaceRemoved(ISerialInterface serialInterface)
        {
            base.OnFunctionalInterfaceRemoved(serialInterface);
            serialInterface.DataReceived -= OnDataReceived;
        }

        /// <summary>
        /// Unhooks the current interface first, so OnDataReceived is not left subscribed to an
        /// interface the block has dropped. It then takes the first ISerialInterface among the
        /// functional interfaces of the target's live device. With no target, no live device or no
        /// serial interface, SerialInterface stays null.
        /// </summary>
        private void AttachSerialInterface()
        {
            if (SerialInterface != null)
            {
                SerialInterface.DataReceived -= OnDataReceived;
                SerialInterface = null;
            }
            if (TargetDevice?.LiveDevice != null)
            {
                IFunctionalInterface[] functionalInterfaces = functionalInterfaceProvider.GetFunctionalInterfaces(TargetDevice.LiveDevice);
                if (functionalInterfaces != null)
                {
                    for (int i = 0; i < functionalInterfaces.Length; i++)
                    {
                        ISerialInterface serialInterface = functionalInterfaces[i] as ISerialInterface;
                        if (serialInterface != null)
                        {
                            serialInterface.DataReceived += OnDataReceived;
                            SerialInterface = serialInterface;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drains the received queue one message at a time. The lock is held only for the count and
        /// each dequeue, so port values are set outside it. Messages with a port index outside
        /// portStates are dropped, and a message reaches its receive port only if its text contains
        /// the port's filter.
        /// </summary>
        private void ProcessReceivedMessages()
        {
            int count = 0;
            // The count is refreshed with each dequeue, so messages queued while draining are also
            // handled in this call.
            ExecuteLocked(() => count = receivedMessages.Count);
            while (count > 0)
            {
                Tuple<int, string> message = null;
                ExecuteLocked(() =>
                {
                    message = receivedMessages.Dequeue();
                    count = receivedMessages.Count;
                });
                if (message.Item1 >= 0 && message.Item1 < portStates.Count)
                {
                    PortState portState = portStates[message.Item1];
                    string filter = portState.Filter.Value;
                    if (message.Item2.Contains(filter))
                    {
                        portState.ReceivePort.SetValueFromOwner(this, message.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the port state whose send port shares the given port's descriptor and sends its
        /// text on serial port i with that port's send encoding. If reading the value reports
        /// pending blocks, nothing is sent and they go back through the ref parameter. If no state
        /// matches, nothing happens.
        /// </summary>
        private void SendPortValue(RuntimePort port, ref List<RuntimeBlock> pendingBlocks)
        {
            for (int i = 0; i < portStates.Count; i++)
            {
                PortState portState = portStates[i];
                if (port.PortDescriptor == portState.SendPort.PortDescriptor)
                {
                    string text;
                    portState.SendPort.GetValue(portState.SendPort, out text, out pendingBlocks);
                    if (pendingBlocks != null)
                    {
                        break;
                    }
                    SerialInterface.SendString(i, text, portState.SendEncoding.Value);
                    return;
                }
            }
        }

        /// <summary>
        /// Same lookup and pending-block rule as SendPortValue. The text is encoded to bytes with
        /// the send encoding and added to the port's ring buffer instead of being sent.
        /// </summary>
        private void BufferPortValue(RuntimePort port, ref List<RuntimeBlock> pendingBlocks)
        {
            for (int i = 0; i < portStates.Count; i++)
            {
                PortState portState = portStates[i];
                if (port.PortDescriptor == portState.SendPort.PortDescriptor)
                {
                    string text;
                    portState.SendPort.GetValue(portState.SendPort, out text, out pendingBlocks);
                    if (pendingBlocks != null)
                    {
                        break;
                    }
                    portState.RingBuffer.Add(BinUtils.StringToBin(text, portState.SendEncoding.Value));
                    return;
                }
            }
        }

        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            HandleReceivedData(e.Port, e.Buffer);
        }

        /// <summary>
        /// Decodes incoming bytes for a port, appends them to that port's receive buffer and
        /// extracts messages bounded by delimiter or length. Ports without a receive buffer are
        /// ignored, and the port number must also be a valid index into portStates.
        /// </summary>
        private void HandleReceivedData(int port, byte[] data)
        {
            if (receiveBuffers.Contains(port))
            {
                PortState portState = portStates[port];
                // Missing properties fall back to defaults: the default encoding, an empty
                // delimiter, a maximum length of 512 and a timeout of 500.
                StringEncoding encoding = portState.ReceiveEncoding != null ? portState.ReceiveEncoding.Value : default(StringEncoding);
                string delimiter = portState.Delimiter != null ? portState.Delimiter.Value : string.Empty;
                int maxLength = portState.MaxLength != null ? (int)portState.MaxLength.Value : 512;
                int timeout = portState.Timeout != null ? (int)portState.Timeout.Value : 500;
                string text = SerialTextDecoder.Decode(data, encoding);
                receiveBuffers.Append(port, text);
                string[] messages = receiveBuffers.ExtractMessages(port, delimiter, maxLength);
                if (messages != null)
                {
                    // Every extracted element except the last is queued, and each is followed by a
                    // request to schedule the block; three elements give two queued messages. The
                    // countdown then restarts at the timeout.
                    for (int i = 0; i < messages.Length - 1; i++)
                    {
                        ExecuteLocked(() => receivedMessages.Enqueue(new Tuple<int, string>(port, messages[i])));
                        Owner.ScheduleBlock(this);
                    }
                    portState.RemainingTimeout = timeout;
                    return;
                }
                // When nothing was extracted and the countdown has run out, all buffered text is
                // flushed as one message, the countdown restarts and the block is scheduled.
                if (portState.RemainingTimeout <= 0)
                {
                    string pendingText = receiveBuffers.Flush(port);
                    ExecuteLocked(() => receivedMessages.Enqueue(new Tuple<int, string>(port, pendingText)));
                    portState.RemainingTimeout = timeout;
                    Owner.ScheduleBlock(this);
                }
            }
        }

        private void ClearReceivedMessages()
        {
            receivedMessages.Clear();
        }

        /// <summary>
        /// Per-port settings and ports, held in a list whose index is the serial port number.
        /// </summary>
        private class PortState
        {
            public RingBuffer RingBuffer;
            public RuntimeDataPort<string> SendPort;
            public RuntimeDataPort<string> ReceivePort;
            public RuntimeBlockProperty<StringEncoding> SendEncoding;
            public RuntimeBlockProperty<StringEncoding> ReceiveEncoding;
            public RuntimeBlockProperty<string> Filter;
            public RuntimeBlockProperty<string> Delimiter;
            public RuntimeBlockProperty<long> Timeout;
            public RuntimeBlockProperty<long> MaxLength;
            /// <summary>
            /// Reduced by OnTimerElapsed while data is buffered and reset to the timeout after a
            /// message is queued; at zero or below, the buffered text is flushed.
            /// </summary>
            public int RemainingTimeout;
        }
    }
}
