/*
 * The render progress of wire data: dirty, updating, ready or waiting.
 */
namespace Sympholight.Wave3D.Drawables
{
    public enum WireRenderStatus
    {
        Dirty,
        Updating,
        Ready,
        Wait,
    }
}
