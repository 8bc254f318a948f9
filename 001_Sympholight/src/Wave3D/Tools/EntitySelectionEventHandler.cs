/*
 * The handler signature for selection, hover and drag events on a single entity.
 */
namespace Sympholight.Wave3D.Tools
{
    public delegate void EntitySelectionEventHandler(object sender, EntitySelectionEventArgs args);
}
