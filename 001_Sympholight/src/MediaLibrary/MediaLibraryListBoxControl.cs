using System.Windows.Controls;

namespace Sympholight.MediaLibrary
{
    /// <summary>
    /// The media library list in the Content tab's library tool window (plain control: the main window only creates and places it).
    /// </summary>
    public class MediaLibraryListBoxControl : UserControl
    {
    }
}
