// Stand-in for the Aladdin HASP library: a session with the dongle that holds a feature. No
// dongle is ever found here, so every login fails and nothing can be read.
namespace Aladdin.HASP
{
    public sealed class Hasp
    {
        public Hasp(HaspFeature feature)
        {
            Feature = feature;
        }

        public HaspFeature Feature { get; }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus GetSessionInfo(string format, ref string info)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile(fileId);
        }
    }
}
