/*
 * The two answers a list-view message box can return: Ok or Cancel.
 */
namespace Sympholight.MediaLibrary.CustomMessageBox
{
    public enum ListViewMessageBoxResult
    {
        Ok,

        Cancel,
    }
}
