/*
 * Serves every literal string that the other files look up by number. The static constructor reads
 * one embedded manifest resource, named by a Base64 literal, and runs it through ResourceDecryptor
 * into data. Get treats its argument as a byte offset into data: it reads a length prefix there
 * and decodes the following bytes as UTF-16. A wrong offset therefore yields garbled text or an
 * index error.
 */
namespace SympholightWebApi {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    
    
    /// <summary>
    /// Extracts and maintains strings stored in resources
    /// </summary>
    internal sealed class StringTable {
        
        internal static readonly byte[] data;
        internal readonly int reserved;
        
        static StringTable() {
            if ((data == null)) {
                string text = "U3ltcGhvbGlnaHRXZWJBcGkk";
                byte[] bytes = System.Convert.FromBase64String(text);
                text = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                System.IO.Stream strm = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
                data = ResourceDecryptor.Read(97L, strm);
            }
        }
        
        /// <summary>
        /// The length prefix is 1, 2 or 4 bytes, chosen by the top bits of the first byte. With the
        /// top bit clear, that byte alone is the length (0–127). With bits 10, two bytes give 14
        /// bits, and with bits 11, four bytes give 30 bits. For example, 0x81 0x04 gives
        /// (1&lt;&lt;8)|4 = 260 bytes, which is 130 characters read from address+2.
        /// </summary>
        internal static string Get(int address) {
            int size = 0;
            if (((data[address] & 128uL) 
                        == 0)) {
                size = data[address];
                address = (address + 1);
            }
            else {
                if (((data[address] & 64uL) 
                            == 0)) {
                    size = ((data[address] & 127) 
                                << 8);
                    size = (size | data[(address + 1)]);
                    address = (address + 2);
                }
                else {
                    size = ((data[address] & 63) 
                                << 24);
                    size = (size 
                                | (data[(address + 1)] 
                                    << 16));
                    size = (size 
                                | (data[(address + 2)] 
                                    << 8));
                    size = (size | data[(address + 3)]);
                    address = (address + 4);
                }
            }
            // A length of zero returns the empty string. Interning makes equal strings read from
            // different offsets share one instance.
            if ((size <= 0)) {
                return string.Empty;
            }
            string value = System.Text.Encoding.Unicode.GetString(data, address, size);
            return string.Intern(value);
        }
    }
}
