// Stand-in for the product's renderer (Torverex.OldRenderEngine): the renderer's view of the
// layouts; it follows the show's model changes but renders nothing.
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;

namespace Torverex.OldRenderEngine
{
    /// <summary>
    /// The layouts of the show as the renderer uses them.
    /// </summary>
    public class LayoutManager : IModelObserver
    {
        /// <summary>
        /// The name of the wildcard group of all DMX RGBW (colour X) fixtures of a layout, beside
        /// the RGB one named "[mDmx]Col".
        /// </summary>
        public const string AllDmxColorXFixturesName = "[mDmx]ColX";

        public LayoutManager(LayoutModel layoutModel)
        {
            LayoutModel = layoutModel;
        }

        public LayoutModel LayoutModel { get; }

        /// <summary>
        /// The grid cell size of new layouts.
        /// </summary>
        public double InitialGridCellSizeX { get; set; }

        public double InitialGridCellSizeY { get; set; }

        /// <summary>
        /// True while the show's models are being replaced.
        /// </summary>
        public bool IsChangingModel { get; private set; }

        public void BeforePrepareModelChange()
        {
        }

        public void PrepareModelChange()
        {
            IsChangingModel = true;
        }

        public bool Resynchronize()
        {
            return true;
        }

        public void NotifyResynchronizeCompleted()
        {
            IsChangingModel = false;
        }

        public bool PrepareSaveToStream()
        {
            return true;
        }

        public void NotifySaveToStreamCompleted()
        {
        }
    }
}
