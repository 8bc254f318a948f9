using System.Collections.Generic;
using Sympholight.Editor;
using Sympholight.Interfaces.Wave3D.Config;
using Torverex.OldRenderEngine.Engine;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// Plain stand-in for the manager of the 3D layout canvas: the 3D engine is not part of this
    /// tree and the authoring tool is compiled only. It holds the configuration, the canvases and
    /// the render pipelines it is given and which scene tools the canvas allows; it renders nothing.
    /// </summary>
    public class WaveCanvasManager
    {
        private readonly List<WaveCanvas> canvases = new List<WaveCanvas>();
        private readonly List<ContentRenderPipeline> pipelines = new List<ContentRenderPipeline>();

        public WaveCanvasManager(IWaveCanvasConfiguration defaultConfiguration, LayoutEditor layoutEditor)
        {
            DefaultConfiguration = defaultConfiguration;
        }

        public IWaveCanvasConfiguration DefaultConfiguration { get; }

        public bool MoveToolAllowed { get; set; }

        public bool RotateToolAllowed { get; set; }

        public bool ResizeToolAllowed { get; set; }

        public bool DrawWireToolAllowed { get; set; }

        public bool DeleteWireToolAllowed { get; set; }

        public bool AddFixtureToolAllowed { get; set; }

        public bool MatrixCreateToolAllowed { get; set; }

        public void RegisterWaveCanvas(WaveCanvas canvas)
        {
            canvases.Add(canvas);
        }

        /// <summary>
        /// Adds a pipeline to render and gives back its index.
        /// </summary>
        public int AddPipeline(ContentRenderPipeline pipeline)
        {
            pipelines.Add(pipeline);
            return pipelines.Count - 1;
        }

        public void StartRendering()
        {
        }
    }
}
