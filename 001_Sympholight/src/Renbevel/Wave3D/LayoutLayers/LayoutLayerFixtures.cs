using System.Collections.Generic;

using SympholightCore.Arrangement;

using WaveEngine.Framework;

namespace Renbevel.Wave3D.LayoutLayers
{
    public class LayoutLayerFixtures : LayoutLayerBase
    {
        /// <summary>
        ///     Initializes a new instance of the LayoutLayerFixtures class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="layout"></param>
        /// <param name="entities"></param>
        /// <param name="visible"></param>
        /// <param name="locked"></param>
        public LayoutLayerFixtures(string name, Layout layout, IList<Entity> entities, LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess locked = LayoutLayerAccess.Unlocked)
            : base(name, layout, entities, visible, locked)
        {

        }

        /// <summary>
        ///     Initializes a new instance of the LayoutLayerFixtures class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="layout"></param>
        /// <param name="entities"></param>
        /// <param name="children"></param>
        /// <param name="visible"></param>
        /// <param name="locked"></param>
        public LayoutLayerFixtures(string name, Layout layout, IList<Entity> entities, IList<ILayoutLayer> children, LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess locked = LayoutLayerAccess.Unlocked)
            : base(name, layout, entities, children, visible, locked)
        {

        }

        /// <summary>
        /// The lock state is stored in the base class but has no effect on entities.
        /// </summary>
        protected override void UpdateLock(LayoutLayerAccess value)
        {
            // do nothing
        }

        protected override void UpdateVisible(LayoutLayerVisible value)
        {
            for (int i = 0; i < Entities.Count; ++i)
            {
                // Any state other than Visible, including Intermediate, hides every entity in the
                // layer.
                Entities[i].IsVisible = value.Equals(LayoutLayerVisible.Visible);
            }

        }
    }
}
