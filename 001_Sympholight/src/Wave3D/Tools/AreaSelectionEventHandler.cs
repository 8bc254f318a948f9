/*
 * The handler signature for the area selection start, change, finish and cancel events.
 */
namespace Sympholight.Wave3D.Tools
{
    public delegate void AreaSelectionEventHandler(object sender, AreaSelectionEventArgs args);
}
