// Stand-in for the Aladdin HASP library: the memory files of a dongle.
namespace Aladdin.HASP
{
    public enum HaspFileId
    {
        Main = 0xfff0
    }
}
