using System;
using System.Windows.Interop;
using Sympholight.Interfaces.Wave3D.Config;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// Plain stand-in for the WaveEngine application that hosts the 3D layout view: the 3D engine
    /// is not part of this tree and the authoring tool is compiled only. It renders nothing into
    /// its image and never restarts, so its restart events are never raised.
    /// </summary>
    public class WaveApp
    {
        public WaveApp(ContentGame game, int backBufferWidth, int backBufferHeight, IWaveCanvasConfiguration configuration)
        {
            Game = game;
        }

        public ContentGame Game { get; }

        public D3DImage D3DImage { get; } = new D3DImage();

        /// <summary>
        /// Set by the host while a show file loads, so that the wire renderer skips the chain
        /// changes of the load (nothing sets it until the main window joins).
        /// </summary>
        public bool ShowFileIsLoading { get; set; }

        public event EventHandler ManualRestart;

        public event EventHandler AutomaticRestart;
    }
}
