using Sympholight.Timeline.View;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// Custom data container for use in the timeline when dragging and dropping scenes
    /// </summary>
    public class TimelineSceneDataContainer : TimelineDataContainer
    {
        private SympholightCore.Arrangement.Scene _scene;

        public TimelineSceneDataContainer(SympholightCore.Arrangement.Scene scene, TimelineEffectItem item)
            : base(item)
        {
            // The scene is fixed at construction because the setter is private; the dragged item
            // goes to the base container.
            Scene = scene;
        }

        public SympholightCore.Arrangement.Scene Scene
        {
            get { return _scene; }
            private set { _scene = value; }
        }
    }
}
