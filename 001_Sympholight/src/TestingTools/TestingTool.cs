using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Dmx;
using Torverex.OldRenderEngine.Engine.TestingTool;

namespace Sympholight.TestingTools
{
    /// <summary>
    /// The testing tool: lights the devices selected in the layout view at full, through the
    /// testing renderer merged over the show's output, while it is active; released when it is not.
    /// </summary>
    public class TestingTool
    {
        private readonly SelectionManager _selectionManager;
        private readonly TestingToolDmxRenderer _testingToolDmxRenderer;

        /// <summary>
        /// The show's renderer (<paramref name="dmxRenderer"/>), which the window hands on, is not
        /// read: what the tool takes from it is in no file.
        /// </summary>
        public TestingTool(SelectionManager selectionManager, TestingToolDmxRenderer testingToolDmxRenderer, DmxRenderer dmxRenderer)
        {
            _selectionManager = selectionManager;
            _testingToolDmxRenderer = testingToolDmxRenderer;
            _selectionManager.Control3DSelection.CollectionChanged += (sender, e) => Update();
        }

        /// <summary>
        /// True while the selected devices are driven (test mode).
        /// </summary>
        public bool IsActive
        {
            get { return _testingToolDmxRenderer.IsActive; }
            set
            {
                _testingToolDmxRenderer.IsActive = value;
                Update();
            }
        }

        private void Update()
        {
            _testingToolDmxRenderer.Clear();
            if (!IsActive)
                return;

            foreach (var selected in _selectionManager.Control3DSelection)
            {
                if (selected.Item2 is LayoutItem item)
                    _testingToolDmxRenderer.SetDevice(item.Device, byte.MaxValue);
            }
        }
    }
}
