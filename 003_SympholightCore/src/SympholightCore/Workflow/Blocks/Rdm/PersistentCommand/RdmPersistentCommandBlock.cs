/*
 * Turns an RDM command template and this block's indexed input values into an RDM command object
 * and publishes it on the block's response property. The command library and then the command are
 * chosen through property changes, and each run looks up the selected template again. A run
 * collects every prefixed property and every prefixed input data port and orders their values by
 * index. It then encodes each value according to the template item at the same position and
 * concatenates the bytes into the payload. Any failure along this path is reported through the
 * notifier, and the run returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.RdmCommand;
using Torverex.Contracts.Rdm;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Services;
using static SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    internal sealed class RdmPersistentCommandBlock : PersistentBlockBase
    {
        #region Fields
        /// <summary>
        /// Shared source of template libraries, passed in by the factory. The selected library and
        /// command are looked up in it by Id.
        /// </summary>
        private readonly IRdmCommandTemplateLibraryManager m_commandLibraryManager;
        /// <summary>
        /// Library picked through the library property. It stays null when no library has that Id.
        /// </summary>
        private IRdmCommandTemplateLibrary m_library;
        /// <summary>
        /// Template picked through the command property, searched only in m_library. If the command
        /// property changes while no library is set, this becomes null and a run fails with "RDM
        /// command is not set."
        /// </summary>
        private IRdmCommandTemplate m_command;
        #endregion

        #region Constructor
        public RdmPersistentCommandBlock(RuntimeWorkflowModel runtimeWorkflowModel,
                                        INotifyInitialized notifyInitialized,
                                        IBlockType manufacturedType, Guid id, object positionData, WorkflowScheduleModes scheduleMode, Guid parentInstance,
                                        IRdmCommandTemplateLibraryManager rdmCommandTemplateLibraryManager)
            : base(runtimeWorkflowModel, notifyInitialized, manufacturedType, id, positionData, scheduleMode, parentInstance)
        {
            m_commandLibraryManager = rdmCommandTemplateLibraryManager;
        }
        #endregion

        #region RuntimeBlockBase implementation
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Null tells the engine that nothing is awaited. It is set before the try because an
            // out parameter must be assigned on every path, including the failure return.
            waitingForBlocks = null; // signals that run completed immediately
            try
            {
                var commandData = GetCommandData();
                SetPropertyValue(ResponseDescriptor, commandData);
            }
            catch (Exception ex)
            {
                // Template lookups, count mismatches, casts and numeric overflows in the encoding
                // all end here, so a bad input value fails the run instead of propagating.
                _notifier.Error("RDM Command [" + DisplayName + "] could not be sent: " + ex.Message);
                return false;
            }
            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == CommandLibraryDescriptor)
            {
                // The library must be resolved before the command, because the command lookup
                // below only searches m_library.
                m_library = m_commandLibraryManager.Libraries.FirstOrDefault(ctl => ctl.Id == ((RuntimeBlockProperty<GuidDescriptionPair>)property).Value.Id);
                return;
            }
            
            if (property.Descriptor == CommandDescriptor)
            {
                // The null-conditional makes an unset library give a null command instead of
                // throwing.
                m_command = m_library?.RdmCommands.FirstOrDefault(c => c.Id == ((RuntimeBlockProperty<GuidDescriptionPair>)property).Value.Id);
                return;
            }
        }
        #endregion

        #region Internal helper methods
        private IRdmCommand GetCommandData()
        {
            if (m_command == null)
            {
                throw new InvalidOperationException("RDM command is not set.");
            }

            // The key is the numeric index parsed from the identifier. SortedList keeps keys
            // ascending, so the Values line up with the template items by position whatever order
            // the properties and ports are enumerated in. Add throws on a duplicate key, so a
            // property and a port that map to the same index abort the run.
            var sortedList = new SortedList<int, object>();

            foreach (var property in Properties)
            {
                if (property.Identifier.StartsWith(PropertyIdBase, StringComparison.Ordinal))
                {
                    if (!AddPropertyToSortedList(ref sortedList, property.Identifier, property.Value))
                    {
                        throw new ArgumentException("RDM template item could not be registered with the template library. Fix this in the code.");
                    }
                }
            }

            foreach (var port in Ports)
            {
                // Only input ports count. A prefixed port that is not a RuntimeDataPort has no
                // value to read and is skipped.
                if (port.PortDescriptor.Direction == PortDirection.In && port.Identifier.StartsWith(PropertyIdBase, StringComparison.Ordinal))
                {
                    if (port is RuntimeDataPort dataPort)
                    {
                        if (!AddPropertyToSortedList(ref sortedList, port.Identifier, dataPort.CurrentValue))
                        {
                            throw new ArgumentException("RDM template item could not be registered with the template library. Fix this in the code.");
                        }
                    }
                }
            }


            var itemBytes = GetPropertyItemBytes(m_command, sortedList.Values.ToArray());
            // The Get flag is true only for Get-class templates. Every other class is sent as a
            // non-Get command.
            return new RdmCommandContractImpl(m_command.Pid, m_command.CommandClass == RdmCommandClass.Get, itemBytes);
        }

        private static byte[] GetPropertyItemBytes(IRdmCommandTemplate rdmCommandTemplate, params Object[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            // Values are matched to template items by position, so both counts must be equal
            // before any encoding starts.
            if (rdmCommandTemplate.RdmItems.Count != items.Length)
            {
                throw new ArgumentException("Input does not contain enough items for the chosen Command template.");
            }

            var byteList = new List<byte>();
            for (int i = 0; i < rdmCommandTemplate.RdmItems.Count; i++)
            {
                var rdmCommandTemplateItem = rdmCommandTemplate.RdmItems[i];
                switch (rdmCommandTemplateItem)
                {
                    case RdmCommandTemplateItemBitfield _:
                        var bitArray = (BitArray)items[i];
                        // Rounds up to whole bytes, so 10 bits need 2 bytes. BitArray.CopyTo puts
                        // bit 0 into the lowest bit of the first byte.
                        var bytes = new byte[(bitArray.Length + 7) / 8];
                        bitArray.CopyTo(bytes, 0);
                        byteList.AddRange(bytes);
                        break;
                    case RdmCommandTemplateItemBoolField _:
                        // Convert.ToByte on a bool gives 1 for true and 0 for false.
                        byteList.Add(Convert.ToByte(items[i]));
                        break;
                    case RdmCommandTemplateItemDateTimeField _:
                        var itemInDateTime = Convert.ToDateTime(items[i]);
                        // The packed struct serialises to 7 bytes: the two year bytes, then month,
                        // day, hours, minutes and seconds. Only the year is byte-swapped, because
                        // the others are single bytes.
                        RdmCommandTimestamp rdmCommandTimestamp = new RdmCommandTimestamp()
                        {
                            Year = ConvertEndianess((ushort)itemInDateTime.Year),
                            Day = (byte)itemInDateTime.Day,
                            Hours = (byte)itemInDateTime.Hour,
                            Minutes = (byte)itemInDateTime.Minute,
                            Month = (byte)itemInDateTime.Month,
                            Seconds = (byte)itemInDateTime.Second
                        };
                        var bytesTimestamp = ConvertToByteArray(rdmCommandTimestamp);
                        byteList.AddRange(bytesTimestamp);
                        break;
                    case RdmCommandTemplateItemStringField _:
                        var itemInStrBytes = GetBytes(Convert.ToString(items[i]));
                        // Strings are ASCII-encoded and cut to 32 bytes. Shorter strings are not
                        // padded, so the item length depends on the text.
                        if (itemInStrBytes.Length > 32)
                        {
                            Array.Resize(ref itemInStrBytes, 32);
                        }
                        byteList.AddRange(itemInStrBytes);
                        break;
                    case RdmCommandTemplateItemStringCombobox _:
                        // Only the Id of the selected pair is encoded, not its description.
                        var itemDesc = ((StringDescriptionPair)items[i]).Id;
                        var itemBytes = GetBytes(Convert.ToString(itemDesc));
                        if (itemBytes.Length > 32)
                        {
                            Array.Resize(ref itemBytes, 32);
                        }
                        byteList.AddRange(itemBytes);
                        break;
                    case RdmCommandTemplateItemInt16Field _:
                        // Each numeric value, or each element of an int[], is converted and then
                        // byte-swapped. On a little-endian host a short 258 (0x0102) becomes
                        // 0x0201 and marshals as the bytes 0x01, 0x02, which is big-endian order.
                        byteList.AddRange(ConvertToByteArray<short>(ConvertEndianess, ConvertToBigEndianBits<short>(Convert.ToInt16, items[i])));
                        break;
                    case RdmCommandTemplateItemInt32Field _:
                        byteList.AddRange(ConvertToByteArray<int>(ConvertEndianess, ConvertToBigEndianBits<int>(Convert.ToInt32, items[i])));
                        break;
                    case RdmCommandTemplateItemUInt16Field _:
                        byteList.AddRange(ConvertToByteArray<ushort>(ConvertEndianess, ConvertToBigEndianBits<ushort>(Convert.ToUInt16, items[i])));
                        break;
                    case RdmCommandTemplateItemUInt16Combobox _:
                        // The selected index is swapped and serialised as two bytes. An index
                        // above 65535 throws OverflowException.
                        byteList.AddRange(BitConverter.GetBytes(ConvertEndianess(Convert.ToUInt16(((IndexDescriptionPair)items[i]).Index))));
                        break;
                    case RdmCommandTemplateItemUInt32Field _:
                        byteList.AddRange(ConvertToByteArray<uint>(ConvertEndianess, ConvertToBigEndianBits<uint>(Convert.ToUInt32, items[i])));
                        break;
                    case RdmCommandTemplateItemSByteField _:
                        // Single-byte types need no swapping, so an identity converter is passed.
                        byteList.AddRange(ConvertToByteArray<sbyte>(sb => sb, ConvertToBigEndianBits<sbyte>(Convert.ToSByte, items[i])));
                        break;
                    case RdmCommandTemplateItemByteField _:
                        byteList.AddRange(ConvertToByteArray<byte>(b => b, ConvertToBigEndianBits<byte>(Convert.ToByte, items[i])));
                        break;
                    case RdmCommandTemplateItemByteCombobox _:
                        // The index becomes one byte. Indexes above 255 throw OverflowException.
                        byteList.Add(Convert.ToByte(((IndexDescriptionPair)items[i]).Index));
                        break;

                    default:
                        throw new ArgumentException("Input contains item not supported by this method");
                }
            }

            return byteList.ToArray();
        }

        /// <summary>
        /// Expands an int[] into one converted value per element. Any other item, including arrays
        /// of other types, is passed to the converter whole.
        /// </summary>
        private static A[] ConvertToBigEndianBits<A>(Func<object, A> converter, object item)
        {
            var output = new List<A>();
            if (item is int[] itemAsArray)
            {
                for (int i = 0; i < itemAsArray.Length; i++)
                {
                    output.Add(converter(itemAsArray[i]));
                }
            }
            else
            {
                output.Add(converter(item));
            }
            return output.ToArray();
        }

        /// <summary>
        /// Applies the converter (an endianness swap or identity) to each value and appends its
        /// marshalled bytes. The list is pre-sized to count times the element size.
        /// </summary>
        private static ICollection<byte> ConvertToByteArray<A>(Func<A, A> converter, params A[] items) where A : IComparable<A>, IComparable
        {
            var byteList = new List<byte>(items.Length * Marshal.SizeOf<A>());
            for (int i = 0; i < items.Length; i++)
            {
                A val = converter(items[i]);
                byteList.AddRange(ConvertToByteArray(val));
            }
            return byteList;
        }

        private static byte[] GetBytes(string str)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Marshals any blittable value or packed struct into a fresh byte array in host memory
        /// order. The buffer is pinned so its address stays fixed during StructureToPtr, and the
        /// handle is freed in finally even if marshalling throws.
        /// </summary>
        private static byte[] ConvertToByteArray<T>(T item)
        {
            byte[] payload = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle pinPacket = GCHandle.Alloc(payload, GCHandleType.Pinned);
            try
            {
                // False because the freshly allocated buffer holds no prior structure to release.
                Marshal.StructureToPtr(item, pinPacket.AddrOfPinnedObject(), false);
                return payload;
            }
            finally
            {
                pinPacket.Free();
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the identifier lacks the prefix or
        /// PropertyIdToIndex reports -1. Callers turn that result into an ArgumentException.
        /// </summary>
        private static bool AddPropertyToSortedList(ref SortedList<int, object> sortedList, string id, object value)
        {
            if (string.IsNullOrEmpty(id) || !id.StartsWith(PropertyIdBase, StringComparison.Ordinal))
            {
                return false;
            }

            var propertyIndex = PropertyIdToIndex(id);

            if (propertyIndex == -1)
            {
                return false;
            }

            sortedList.Add(propertyIndex, value);
            return true;
        }

        /// <summary>
        /// Reverses the byte order unconditionally. Combined with host-order marshalling, this
        /// gives big-endian output only on little-endian hosts.
        /// </summary>
        private static short ConvertEndianess(short val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }

        private static ushort ConvertEndianess(ushort val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            Array.Reverse(bytes);
            return BitConverter.ToUInt16(bytes, 0);
        }
        
        private static int ConvertEndianess(int val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }
        
        private static uint ConvertEndianess(uint val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }
        #endregion
        #region Internal types

        /// <summary>
        /// Immutable-by-use holder returned as the block's response. It carries the template PID,
        /// the Get flag and the encoded payload.
        /// </summary>
        private class RdmCommandContractImpl : IRdmCommand
        {
            public RdmCommandContractImpl(ushort pid, bool isGetCommand, byte[] payload)
            {
                Pid = pid;
                IsGetCommand = isGetCommand;
                Payload = payload;
            }

            public ushort Pid { get; set; }
            public bool IsGetCommand { get; set; }
            public byte[] Payload { get; set; }
        }
        #endregion

        /// <summary>
        /// Pack = 1 removes padding so the struct marshals to exactly 7 bytes. Field order defines
        /// the byte order of the timestamp.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct RdmCommandTimestamp
        {
            public ushort Year;
            public byte Month;
            public byte Day;
            public byte Hours;
            public byte Minutes;
            public byte Seconds;
        }
    }
}
