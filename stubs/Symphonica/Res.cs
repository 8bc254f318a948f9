// Stand-in for the Symphonica library's resource texts (an outside library not served here):
// only the label the ActionPad gives an action object that has neither identifier nor type name.
namespace Symphonica.Core
{
    public static class Res
    {
        public static string ActionName
        {
            get { return "Action"; }
        }
    }
}
