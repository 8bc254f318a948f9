using System.IO;
using Ionic.Crc;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// The CRC-32 checksum the cooperation messages carry over their data (DotNetZip's CRC32).
    /// </summary>
    public static class Crc32
    {
        public static int Compute(byte[] data)
        {
            using (var stream = new MemoryStream(data ?? new byte[0]))
            {
                return new CRC32().GetCrc32(stream);
            }
        }
    }
}
