namespace A
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Provides the strings stored in the embedded string table.
    /// </summary>
    internal class EmbeddedStrings
    {
        internal static readonly byte[] data;
        internal readonly int value;

        static EmbeddedStrings()
        {
            if (EmbeddedStrings.data == null)
            {
                // The resource name is stored as Base64 text and decoded to UTF-8 before the
                // lookup.
                string stringMark = "U3ltcGhvbGlnaHRDb3JlJA==";
                byte[] unmaskedMark = System.Convert.FromBase64String(stringMark);
                stringMark = System.Text.Encoding.UTF8.GetString(unmaskedMark, 0, unmaskedMark.Length);
                Stream libraryStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(stringMark);
                // This call resolves to the (long, Stream) overload, which falls back to an
                // unlocked read if the locked read throws.
                EmbeddedStrings.data = EmbeddedResourceReader.Decode(97L, libraryStream);
            }
        }

        /// <summary>
        /// The value is a byte offset into the table. It points to a length prefix, and that length
        /// is a byte count of UTF-16 text.
        /// </summary>
        internal static string GetString(int value)
        {
            int length = 0;
            // If the top bit is clear, the prefix is one byte. For example, 0x0A means 10 bytes,
            // which is 5 characters.
            if ((EmbeddedStrings.data[value] & 0x80) == 0)
            {
                length = EmbeddedStrings.data[value];
                value++;
            }
            else if ((EmbeddedStrings.data[value] & 0x40) == 0)
            {
                length = (EmbeddedStrings.data[value] & ~0x80) << 8;
                length |= EmbeddedStrings.data[value + 1];
                value += 2;
            }
            else
            {
                length = (EmbeddedStrings.data[value] & ~0xC0) << 24;
                length |= EmbeddedStrings.data[value + 1] << 16;
                length |= EmbeddedStrings.data[value + 2] << 8;
                length |= EmbeddedStrings.data[value + 3];
                value += 4;
            }

            // A zero length returns the empty string without reading past the prefix.
            if (length < 1)
            {
                return string.Empty;
            }
            // Interning means that repeated lookups of the same entry share one string instance.
            return string.Intern(System.Text.Encoding.Unicode.GetString(EmbeddedStrings.data, value, length));
        }
    }
}

namespace A
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Reads the embedded resource, decrypting and inflating it as its header requires.
    /// </summary>
    internal class EmbeddedResourceReader
    {
        private static readonly object syncRoot;
        private static readonly int decryptedCapacity;
        private static readonly int inflatedCapacity;
        private static readonly System.IO.MemoryStream decryptedStream;
        private static readonly System.IO.MemoryStream inflatedStream;
        private static readonly byte marker;

        static EmbeddedResourceReader()
        {
            decryptedStream = null;
            inflatedStream = null;
            // MaxValue and MinValue act as "no preset capacity" markers, which are checked when
            // sizing the buffers.
            decryptedCapacity = System.Int32.MaxValue;
            inflatedCapacity = System.Int32.MinValue;
            decryptedStream = new MemoryStream(0);
            inflatedStream = new MemoryStream(0);
            // The lock object exists before any Decode call, so the locked path cannot lock on
            // null.
            syncRoot = new object();
        }

        /// <summary>
        /// This keeps only the simple name, which is the part of FullName before the first comma.
        /// </summary>
        private static string GetAssemblyName(Assembly asm)
        {
            string result = asm.FullName;

            int commaIndex = result.IndexOf(',');
            if (commaIndex >= 0)
            {
                result = result.Substring(0, commaIndex);
            }

            return result;
        }

        private static byte[] GetPublicKeyToken(Assembly asm)
        {
            try
            {
                string asmName = asm.FullName;

                // Both casings of the key are tried. If neither is present, there is no token and
                // null is returned.
                int startIndex = asmName.IndexOf("PublicKeyToken=");
                if (startIndex < 0)
                {
                    startIndex = asmName.IndexOf("publickeytoken=");
                }

                if (startIndex < 0)
                {
                    return null;
                }

                // 15 is the length of "PublicKeyToken=", so startIndex now points at the first
                // character of the token value.
                startIndex += 15;

                // A token written as "null" means the assembly is unsigned, so null is returned.
                if (asmName[startIndex] == 'n' || asmName[startIndex] == 'N')
                {
                    return null;
                }

                // The token is 16 hex characters, which is 8 bytes. Parsing gives an Int64, and
                // GetBytes is little-endian on these platforms, so the array is reversed to match
                // the text order. For example, "0102030405060708" becomes the bytes 01 through 08.
                string pubKeyToken = asmName.Substring(startIndex, 16);
                Int64 int64Token = Int64.Parse(pubKeyToken, System.Globalization.NumberStyles.HexNumber);
                byte[] byteToken = BitConverter.GetBytes(int64Token);
                Array.Reverse(byteToken);
                return byteToken;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Only one thread at a time decodes through this path, because the work buffers are shared
        /// static streams.
        /// </summary>
        internal static byte[] Decode(Stream input)
        {
            lock (syncRoot)
            {
                return Decode(97L, (object)input);
            }
        }

        /// <summary>
        /// If the locked decode throws, the read is retried once without the lock. Note that the
        /// stream has already been partly consumed at that point.
        /// </summary>
        internal static byte[] Decode(long offset, Stream input)
        {
            try
            {
                return Decode(input);
            }
            catch
            {
                return Decode(97L, (object)input);
            }
        }

        /// <summary>
        /// Reads the specified offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="arg1">The arg1.</param>
        /// <returns></returns>
        internal static byte[] Decode(long offset, object arg1)
        {
            Stream input = arg1 as Stream;
            Stream plainstr = input;
            MemoryStream copyStream = null;

            int i;
            // The three header bytes before the flags byte are skipped unread.
            for (i = 1; i < 4; i++) input.ReadByte();
            UInt16 flags = (UInt16)(input.ReadByte());
            // The flags byte is stored inverted. After inversion, bit 0x02 selects DES and bit
            // 0x08 selects deflate, and they may be combined.
            flags = (UInt16)(~flags);

            // decrypt with DES
            if ((flags & 0x02) != 0)
            {
                System.Security.Cryptography.DESCryptoServiceProvider cryptoserviceprovider = new System.Security.Cryptography.DESCryptoServiceProvider();

                byte[] iv = new byte[8];
                // The header stores an 8-byte IV followed by an 8-byte key, and the ciphertext
                // begins right after them.
                input.Read(iv, 0, 8);
                cryptoserviceprovider.IV = iv;

                byte[] key = new byte[8];
                input.Read(key, 0, 8);

                bool isRand = true;
                for (int j = 0; j < 8; j++)
                {
                    if (key[j] != 0)
                    {
                        isRand = false;
                        break;
                    }
                }

                // If all 8 stored key bytes are zero, the executing assembly's public key token is
                // used as the key instead. For an unsigned assembly that token is null, so setting
                // Key throws.
                if (isRand)
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());

                cryptoserviceprovider.Key = key;

                if (decryptedStream == null)
                {
                    if (decryptedCapacity == System.Int32.MaxValue)
                        decryptedStream.Capacity = (int)input.Length - 0;
                    else
                        decryptedStream.Capacity = decryptedCapacity;
                }
                // The shared buffer is rewound but not truncated, so it is reused across calls.
                decryptedStream.Position = (int)0;

                {
                    System.Security.Cryptography.ICryptoTransform crypto = cryptoserviceprovider.CreateDecryptor();
                    int inputsize = crypto.InputBlockSize;
                    int outputsize = crypto.OutputBlockSize;
                    byte[] block = new byte[outputsize];
                    byte[] buffer = new byte[inputsize];

                    int startpos = (int)input.Position;
                    // Full blocks are transformed while more than one block of input remains. The
                    // last block goes to TransformFinalBlock so that padding is removed.
                    for (; startpos + inputsize < input.Length; startpos += inputsize)
                    {
                        input.Read(buffer, 0, inputsize);

                        int blockSize = crypto.TransformBlock(buffer, 0, inputsize, block, 0);

                        decryptedStream.Write(block, 0, blockSize);
                    }

                    // What remains is between 1 and InputBlockSize bytes, measured from startpos
                    // to the end of the stream.
                    input.Read(buffer, 0, (int)input.Length - startpos);

                    byte[] fin = crypto.TransformFinalBlock(buffer, 0, (int)input.Length - startpos);
                    decryptedStream.Write(fin, 0, fin.Length);
                    plainstr = decryptedStream;
                    // Later inflation reads from the decrypted buffer, so that buffer is rewound
                    // first.
                    plainstr.Position = 0;
                    copyStream = decryptedStream;
                }
            }

            if ((flags & 0x08) != 0)
            {
                if (inflatedStream == null)
                {
                    if (inflatedCapacity == System.Int32.MinValue)
                        inflatedStream.Capacity = (int)plainstr.Length * 2;
                    else
                        inflatedStream.Capacity = inflatedCapacity;
                }
                inflatedStream.Position = 0;


                // Deflate reads from whichever stream is the current plaintext: the decrypted
                // buffer if DES was applied, otherwise the raw input after its header.
                System.IO.Compression.DeflateStream infstream = new System.IO.Compression.DeflateStream(plainstr, System.IO.Compression.CompressionMode.Decompress);
                
                {
                    int outputBlockSize = 1000;
                    byte[] outputBlock = new byte[outputBlockSize];
                    int size;
                    do
                    {
                        size = infstream.Read(outputBlock, 0, outputBlockSize);
                        if (size > 0)
                            inflatedStream.Write(outputBlock, 0, size);
                    }
                    while (size >= outputBlockSize);
                    copyStream = inflatedStream;
                }
            }

            // The result is the last buffer that was produced, with inflation taking precedence
            // over decryption.
            if (copyStream != null)
            {
                return copyStream.ToArray();
            }

            {
                // When neither flag is set, the rest of the input after the header is returned as
                // is.
                byte[] copybytepart = new byte[input.Length - input.Position];
                input.Read(copybytepart, 0, copybytepart.Length);
                return copybytepart;
            }
        }
    }

    /// <summary>
    /// Detects whether a debugger is attached to the current process.
    /// </summary>
    internal class DebuggerDetection
    {
        internal static uint reservedValue1;

        internal static uint reservedValue2;

        internal static int reservedValue3;

        private static bool debuggerWindowFound;

        [DllImport("kernel32.dll", EntryPoint = "SetLastError", ExactSpelling = true)]
        internal static extern void SetLastError(uint dwErrCode);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true)]
        internal static extern int CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "OpenProcess", ExactSpelling = true)]
        internal static extern IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = true)]
        internal static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string fn);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern ProcessInformationQuery GetProcessInformationQuery(IntPtr module, string proc);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern DebugPortQuery GetDebugPortQuery(IntPtr module, string proc);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern RemoteDebuggerCheck GetRemoteDebuggerCheck(IntPtr module, string proc);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern DebuggerCheck GetDebuggerCheck(IntPtr module, string proc);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern DebugOutputWriter GetDebugOutputWriter(IntPtr module, string proc);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern WindowEnumerator GetWindowEnumerator(IntPtr module, string proc);

        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
        internal static extern int GetClassName(IntPtr wnd, StringBuilder cname, int clen);

        /// <summary>
        /// Returning 0 stops the window enumeration at the first match, and returning 1 continues
        /// it. The class name comparison ignores case.
        /// </summary>
        private static int EnumWindowCallback(IntPtr wnd, IntPtr param)
        {
            string[] wndClassNames = { EmbeddedStrings.GetString(369277) };

            string windowClassName = GetWindowClassName(wnd);
            foreach (string wcn in wndClassNames)
            {
                if (String.Compare(windowClassName, wcn, true) == 0)
                {
                    debuggerWindowFound = true;
                    return 0;
                }
            }

            return 1;
        }

        internal static string GetWindowClassName(IntPtr handle)
        {
            // The buffer holds 260 characters, and longer class names are cut to fit.
            StringBuilder classNameBuilder = new StringBuilder(260);
            GetClassName(handle, classNameBuilder, classNameBuilder.Capacity);
            return classNameBuilder.ToString();
        }

        /// <summary>
        /// Initializes the security check.
        /// </summary>
        internal static void InitializeSecurityCheck()
        {
            // When a debugger is detected, this method throws instead of returning, so callers
            // cannot continue past it.
            if (CheckSecurity())
            {
                string id = EmbeddedStrings.GetString(369292);
                throw new Exception(string.Format(EmbeddedStrings.GetString(369309), id, ""));
            }
        }

        /// <summary>
        /// Checks the security.
        /// </summary>
        internal static bool CheckSecurity()
        {
            // Checks run from cheapest to costliest, and the first positive result returns true.
            // The managed flag is checked before native calls, which are resolved by name at
            // runtime.
            try
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    return true;

                IntPtr kernelmod = LoadLibrary(EmbeddedStrings.GetString(369443));

                DebuggerCheck ldef = GetDebuggerCheck(kernelmod, EmbeddedStrings.GetString(369468));
                // A missing export yields a null delegate, which is skipped rather than treated as
                // a detection.
                if ((ldef != null) && (ldef() != 0))
                    return true;


                uint curproc = GetCurrentProcessId();

                IntPtr hcurproc = OpenProcess(
                    1024 /* PROCESS_QUERY_INFORMATION */,
                     0,
                    curproc);

                // The remote check needs a handle with query access. If OpenProcess fails, this
                // step is skipped.
                if (hcurproc != IntPtr.Zero)
                {
                    try
                    {
                        RemoteDebuggerCheck isDebugged = GetRemoteDebuggerCheck(kernelmod, EmbeddedStrings.GetString(369503));
                        if (isDebugged != null)
                        {
                            int isDebuggedInt = 0;
                            if (isDebugged(hcurproc, ref isDebuggedInt) != 0)
                            {
                                if (isDebuggedInt != 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Close the process handle
                        CloseHandle(hcurproc);
                    }
                }

                bool invalidHandleRejected = false;
                try
                {
                    // Closing an invented handle normally just fails. Only a raised exception
                    // counts as detection here.
                    CloseHandle(new IntPtr(0x12345678));
                }
                catch
                {
                    invalidHandleRejected = true;
                }

                if (invalidHandleRejected)
                {
                    return true;
                }

                try
                {
                    IntPtr user32mod = LoadLibrary(EmbeddedStrings.GetString(369556));
                    WindowEnumerator enumWndFunc = GetWindowEnumerator(user32mod, EmbeddedStrings.GetString(369577));

                    if (enumWndFunc != null)
                    {
                        // The flag is static, so it is reset before each enumeration to avoid a
                        // result carried over from an earlier call.
                        debuggerWindowFound = false;
                        enumWndFunc(new WindowEnumCallback(EnumWindowCallback), IntPtr.Zero);

                        if (debuggerWindowFound == true)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Process debug informations.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class ProcessBasicInformation
        {
            internal IntPtr ExitStatus;
            internal IntPtr PebBaseAddress;
            internal IntPtr AffinityMask;
            internal IntPtr BasePriority;
            internal IntPtr UniqueProcessId;
            internal IntPtr InheritedFromUniqueProcessId;
        };

        internal delegate int ProcessInformationQuery(
            IntPtr ProcessHandle,
            int ProcessInformationClass,
            ProcessBasicInformation ProcessInformation,
            uint ProcessInformationLength,
            out uint ReturnLength);

        internal delegate int WindowEnumerator(WindowEnumCallback lpEnumFunc, IntPtr lParam);

        internal delegate void DebugOutputWriter([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);

        /// <summary>
        /// Checks whether the target process is debugged.
        /// </summary>
        internal delegate int DebugPortQuery(IntPtr ProcessHandle,
            int ProcessInformationClass,
            out uint debugPort,
            uint ProcessInformationLength,
            out uint ReturnLength);

        /// <summary>
        /// Checks whether the target process is debugged.
        /// </summary>
        internal delegate int RemoteDebuggerCheck(IntPtr hProcess, ref int pbDebuggerPresent);

        /// <summary>
        /// Checks whether the host process is debugged.
        /// </summary>
        internal delegate int DebuggerCheck();

        internal delegate int WindowEnumCallback(IntPtr wnd, IntPtr lParam);
    }

}

namespace SympholightCore.Workflow.Model
{
    using System;

    /// <summary>
    /// The attribute to be placed onto block properties to extend the behavior when setting a value
    /// for validation. If the property value fails validation, the original value is restored,
    /// and an error message is recorded for display to the user, if valid.
    /// </summary>
    public class BlockPropertyValueValidationAttribute : BlockPropertyAttribute
    {
        private readonly ValidationDelegate validationFunction;

        private readonly string validationErrorMessage;

        private static readonly int blockPropertyValueValidationAttributeId;

        static BlockPropertyValueValidationAttribute()
        {
            // The type is registered once per AppDomain, so every instance shares the same
            // attribute ID.
            blockPropertyValueValidationAttributeId = RegisterAttributeType(typeof(BlockPropertyValueValidationAttribute));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockPropertyValueValidationAttribute"/> class.
        /// </summary>
        /// <param name="validationFunction">The validation function.</param>
        /// <param name="validationErrorMessage">The error message.</param>
        public BlockPropertyValueValidationAttribute(ValidationDelegate validationFunction, string validationErrorMessage = null)
        {
            // A validator is required, but the error message is optional and may be null.
            if (validationFunction == null)
            {
                throw new ArgumentNullException("validationFunction");
            }

            this.validationFunction = validationFunction;
            this.validationErrorMessage = validationErrorMessage;
        }

        /// <summary>
        /// Recieves the property value, and returns an indication on whether the value
        /// is validated against a validation function, if any, as well as an error message to
        /// provide to the user as to why the validation failed.
        /// </summary>
        /// <param name="value">The value to be validated.</param>
        /// <param name="errorMessage">The error message explaining why the validation failed.</param>
        /// <returns>An indication of whether the property value passes validation.</returns>
        public delegate bool ValidationDelegate(object value, out string errorMessage);

        /// <summary>
        /// Gets the validation function.
        /// </summary>
        /// <value>The validation function.</value>
        public ValidationDelegate ValidationFunction
        {
            get { return validationFunction; }
        }

        /// <summary>
        /// Gets the validation error message.
        /// </summary>
        /// <value>The validation error message.</value>
        public string ValidationErrorMessage
        {
            get { return validationErrorMessage; }
        }

        /// <summary>
        /// Gets the attribute ID registered for this block attribute type.
        /// </summary>
        /// <value>The attribute ID.</value>
        public static int AttributeID
        {
            get { return blockPropertyValueValidationAttributeId; }
        }

        /// <summary>
        /// Gets the ID, resolved at static constructor when appropriate attribute ID is assigned.
        /// </summary>
        /// <value>The ID.</value>
        public override int ID
        {
            get { return AttributeID; }
        }
    }
}

namespace SympholightCore.Workflow.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using SympholightCore.Workflow.Model.Descriptors;

    /// <summary>
    /// A block type implementation, used to easily create block definition types.
    /// </summary>
    public class BlockType : IBlockType
    {
        /// <summary>
        /// The identifier.
        /// </summary>
        private readonly string id;

        /// <summary>
        /// The display name.
        /// </summary>
        private readonly string displayName;

        /// <summary>
        /// Indicates whether multiple instances are allowed in the same
        /// model/target
        /// </summary>
        private readonly bool allowMultipleInstancesPerTarget;

        /// <summary>
        /// Indicates whether port values are instantly fetched to ports on connect
        /// </summary>
        private readonly bool fetchPortValuesOnConnect;

        /// <summary>
        /// The ports
        /// </summary>
        private readonly ReadOnlyCollection<IPortDescriptor> ports;

        /// <summary>
        /// The properties
        /// </summary>
        private readonly ReadOnlyCollection<BlockPropertyDescriptor> properties;

        /// <summary>
        /// The interchangeable inputs
        /// </summary>
        private readonly ReadOnlyCollection<InterchangeableInputDescriptor> interchangeableInputs;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockType" /> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="displayName">The display name.</param>
        /// <param name="ports">The ports.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="interchangableInputs">The interchangable inputs.</param>
        public BlockType(string identifier, string displayName, bool fetchAndPropagatePortValuesOnConnect, IList<IPortDescriptor> ports = null, IList<BlockPropertyDescriptor> properties = null, IList<InterchangeableInputDescriptor> interchangableInputs = null)
            : this(identifier, displayName, fetchAndPropagatePortValuesOnConnect, false, ports, properties, interchangableInputs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockType" /> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="displayName">The display name.</param>
        /// <param name="ports">The ports.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="interchangableInputs">The interchangable inputs.</param>
        public BlockType(string identifier, string displayName, bool fetchAndPropagatePortValuesOnConnect, bool allowsMultipleInstancesPerTarget, IList<IPortDescriptor> ports = null, IList<BlockPropertyDescriptor> properties = null, IList<InterchangeableInputDescriptor> interchangableInputs = null)
        {
            this.id = identifier;
            this.displayName = displayName;
            this.fetchPortValuesOnConnect = fetchAndPropagatePortValuesOnConnect;
            this.allowMultipleInstancesPerTarget = allowsMultipleInstancesPerTarget;
            // Each list is copied, so later changes to the caller's list are not visible. A null
            // argument becomes an empty collection, never null.
            this.ports = ports != null ? new List<IPortDescriptor>(ports).AsReadOnly() : new List<IPortDescriptor>().AsReadOnly();
            this.properties = properties != null ? new List<BlockPropertyDescriptor>(properties).AsReadOnly() : new List<BlockPropertyDescriptor>().AsReadOnly();
            this.interchangeableInputs = interchangableInputs != null ? new List<InterchangeableInputDescriptor>(interchangableInputs).AsReadOnly() : new List<InterchangeableInputDescriptor>().AsReadOnly();
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Identifier
        {
            get { return id; }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Gets a value indicating whether multiple instances are allowed in the same model/target.
        /// </summary>
        /// <value><c>true</c> if multiple instances are allowed; otherwise, <c>false</c>.</value>
        public bool AllowsMultipleInstancesPerTarget
        {
            get { return allowMultipleInstancesPerTarget; }
        }

        /// <summary>
        /// Gets a value indicating whether to fetch and propagate port values on connect.
        /// </summary>
        /// <value><c>true</c> if fetch and propagate port values; otherwise, <c>false</c>.</value>
        public bool FetchAndPropagatePortValuesOnConnect
        {
            get { return fetchPortValuesOnConnect; }
        }

        /// <summary>
        /// Gets the ports.
        /// </summary>
        /// <value>The ports.</value>
        public ReadOnlyCollection<IPortDescriptor> Ports
        {
            get { return ports; }
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public ReadOnlyCollection<BlockPropertyDescriptor> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Gets the interchangeable inputs.
        /// </summary>
        /// <value>The interchangeable inputs.</value>
        public ReadOnlyCollection<InterchangeableInputDescriptor> InterchangeableInputs
        {
            get { return interchangeableInputs; }
        }
    }
}

namespace SympholightCore.Workflow.Model
{
    using System;

    /// <summary>
    /// Event arguments object for model/block updates
    /// </summary>
    public sealed class BlockUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The design-time block
        /// </summary>
        private readonly IDesignTimeBlock designTimeBlock;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="block">The block.</param>
        public BlockUpdatedEventArgs(IDesignTimeBlock block)
        {
            this.designTimeBlock = block;
        }

        /// <summary>
        /// Gets the block.
        /// </summary>
        public IDesignTimeBlock Block
        {
            get { return this.designTimeBlock; }
        }
    }
}
