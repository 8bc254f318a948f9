// Stand-in for the Aladdin HASP library: the result of a dongle call.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,

        /// <summary>No dongle is attached (the only answer this stand-in gives).</summary>
        HaspNotFound = 7
    }
}
