// Stand-in for the Aladdin HASP library: a memory file of the dongle. With no dongle there is
// nothing to read.
namespace Aladdin.HASP
{
    public sealed class HaspFile
    {
        internal HaspFile(HaspFileId fileId)
        {
            FileId = fileId;
        }

        public HaspFileId FileId { get; }

        public HaspStatus FileSize(ref int size)
        {
            size = 0;
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Read(byte[] buffer, int offset, int length)
        {
            return HaspStatus.HaspNotFound;
        }
    }
}
