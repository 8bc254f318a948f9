/*
 * Turns a packed resource stream into plain bytes. It skips a short header and reads one flag
 * byte, then optionally DES-decrypts the rest of the stream and optionally inflates the result.
 * Decrypted and inflated bytes are collected in two static MemoryStreams that every call reuses,
 * which is why Read(Stream) takes a lock. Read(long, Stream) falls back to calling Decode
 * directly, outside the lock, when the locked path throws. In this document the only caller is
 * StringTable's static constructor.
 */
namespace SympholightWebApi {
    using System;
    using System.IO;
    using System.Reflection;
    
    
    /// <summary>
    /// Provides a method for decrypting and decompressing embedded resources
    /// </summary>
    internal sealed class ResourceDecryptor {
        
        private static readonly object syncRoot;
        private static readonly int decryptCapacity;
        private static readonly int inflateCapacity;
        /// <summary>
        /// These buffers are shared by every call. Each decode rewinds them to position 0 before
        /// writing, and ToArray then returns their contents.
        /// </summary>
        private static readonly System.IO.MemoryStream decryptBuffer;
        private static readonly System.IO.MemoryStream inflateBuffer;
        private static readonly byte reserved;
        
        static ResourceDecryptor() {
            decryptBuffer = null;
            inflateBuffer = null;
            decryptCapacity = int.MaxValue;
            inflateCapacity = int.MinValue;
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new object();
        }
        
        private static string GetAssemblyName(Assembly asm) {
            string an = asm.FullName;
            int part = an.IndexOf(',');
            if ((part >= 0)) {
                an = an.Substring(0, part);
            }
            return an;
        }
        
        /// <summary>
        /// Parses the 16 hex digits after the token label into 8 bytes, kept in the order they
        /// appear in the text. BitConverter produces little-endian bytes and Reverse restores text
        /// order, so "0123456789abcdef" becomes 01 23 45 67 89 ab cd ef. The method returns null
        /// when the label is missing, the value starts with n, or parsing throws.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly asm) {
            try {
                string tok = asm.FullName;
                int pos = tok.IndexOf("PublicKeyToken=");
                if ((pos < 0)) {
                    pos = tok.IndexOf("publickeytoken=");
                }
                if ((pos < 0)) {
                    return null;
                }
                // 15 is the length of "PublicKeyToken=", so pos now points at the first character
                // of the value.
                pos = (pos + 15);
                if (((tok[pos] == 'n') 
                            || (tok[pos] == 'N'))) {
                    return null;
                }
                string ts = tok.Substring(pos, 16);
                long li = long.Parse(ts, System.Globalization.NumberStyles.HexNumber);
                byte[] bi = BitConverter.GetBytes(li);
                Array.Reverse(bi);
                return bi;
            }
            catch {
            }
            return null;
        }
        
        /// <summary>
        /// Synchronously fetches the requested resource bytes.
        /// </summary>
        internal static byte[] Read(System.IO.Stream s) {
            // The lock serializes use of the shared static buffers across threads.
            lock (syncRoot) {
                return Decode(97L, s);
            }
        }
        
        /// <summary>
        /// Synchronously fetches the requested resource bytes.
        /// </summary>
        internal static byte[] Read(long rs, System.IO.Stream s) {
            try {
                // Any exception from the locked path is swallowed, and Decode is then called on
                // the same stream without the lock.
                return Read(s);
            }
            catch {
            }
            return Decode(97L, s);
        }
        
        /// <summary>
        /// Synchronously fetches the requested resource bytes.
        /// </summary>
        internal static byte[] Decode(long rs, object i) {
            System.IO.Stream s = i as System.IO.Stream;
            System.IO.Stream x = s;
            System.IO.MemoryStream ms = null;
            // The loop runs for n = 1, 2 and 3, skipping three header bytes. The fourth byte read
            // below is the flag byte.
            for (int n = 1; (n < 4); n = (n + 1)) {
                s.ReadByte();
            }
            ushort op = ((ushort)(s.ReadByte()));
            // The flag byte is stored inverted. A stored 0xF5 becomes 0xFF0A, which sets both bit
            // 2 (decrypt) and bit 8 (inflate). A stored 0xFF becomes 0xFF00 and sets neither, so
            // the raw remainder is returned. End of stream (-1) becomes 0 and also sets neither.
            op = ((ushort)(~op));
            if (((op & 2) 
                        != 0)) {
                System.Security.Cryptography.DESCryptoServiceProvider dcsp = new System.Security.Cryptography.DESCryptoServiceProvider();
                byte[] iv = new byte[8];
                // An 8-byte IV and then an 8-byte key follow the flag byte, so after them the
                // stream position is 20.
                s.Read(iv, 0, 8);
                dcsp.IV = iv;
                byte[] ky = new byte[8];
                s.Read(ky, 0, 8);
                bool zero = true;
                foreach (byte kb in ky) {
                    if ((kb != 0)) {
                        zero = false;
                        break;
                    }
                }
                if (zero) {
                    ky = ResourceDecryptor.GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }
                dcsp.Key = ky;
                if ((decryptBuffer == null)) {
                    if ((decryptCapacity == int.MaxValue)) {
                        decryptBuffer.Capacity = ((int)(s.Length));
                    }
                    else {
                        decryptBuffer.Capacity = decryptCapacity;
                    }
                }
                decryptBuffer.Position = 0L;
                System.Security.Cryptography.ICryptoTransform ctrans = dcsp.CreateDecryptor();
                int bl = ctrans.InputBlockSize;
                byte[] outb = new byte[ctrans.OutputBlockSize];
                byte[] inb = new byte[ctrans.InputBlockSize];
                int p = ((int)(s.Position));
                // The strict less-than keeps the last full block for TransformFinalBlock, which
                // removes the padding. For example, with p = 20 and a length of 44, blocks at 20
                // and 28 go through TransformBlock, and the block at 36 goes through
                // TransformFinalBlock.
                while (((p + bl) 
                            < s.Length)) {
                    s.Read(inb, 0, bl);
                    int ol = ctrans.TransformBlock(inb, 0, bl, outb, 0);
                    decryptBuffer.Write(outb, 0, ol);
                    p = (p + bl);
                }
                s.Read(inb, 0, ((int)((s.Length - p))));
                byte[] fb = ctrans.TransformFinalBlock(inb, 0, ((int)((s.Length - p))));
                decryptBuffer.Write(fb, 0, fb.Length);
                // The decrypted bytes, rewound to 0, become the input of the inflate step.
                x = decryptBuffer;
                x.Position = 0L;
                ms = decryptBuffer;
            }
            if (((op & 8) 
                        != 0)) {
                if ((inflateBuffer == null)) {
                    if ((inflateCapacity == int.MinValue)) {
                        inflateBuffer.Capacity = (((int)(x.Length)) * 2);
                    }
                    else {
                        inflateBuffer.Capacity = inflateCapacity;
                    }
                }
                inflateBuffer.Position = 0L;
                // x is the decrypted buffer when bit 2 was set. Otherwise it is the original
                // stream, positioned just after the flag byte.
                System.IO.Compression.DeflateStream ds = new System.IO.Compression.DeflateStream(x, System.IO.Compression.CompressionMode.Decompress);
                int cb = 1000;
                byte[] buf = new byte[cb];
                int ib;
                // Reads 1000 bytes at a time, and the loop ends on the first read that returns
                // fewer than 1000.
                do {
                    ib = ds.Read(buf, 0, cb);
                    if ((ib > 0)) {
                        inflateBuffer.Write(buf, 0, ib);
                    }
                }
                while ((ib >= cb));
                ms = inflateBuffer;
            }
            // The result comes from the last buffer written. That is the inflated data if bit 8
            // was set, otherwise the decrypted data, otherwise the rest of the stream copied
            // below.
            if ((ms != null)) {
                return ms.ToArray();
            }
            byte[] b = new byte[(s.Length - s.Position)];
            s.Read(b, 0, b.Length);
            return b;
        }
    }
}
