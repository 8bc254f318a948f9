using System;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas core configurations.
    /// </summary>
    public interface IWaveCoreConfig : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas app instance.
        /// </summary>
        Sympholight.Wave3D.WaveApp App { get; }

        /// <summary>
        /// Wave3d Canvas direct X image instance.
        /// </summary>
        System.Windows.Interop.D3DImage D3DImage { get; }

        /// <summary>
        /// Wave3d Canvas entities manager instance.
        /// </summary>
        WaveEngine.Framework.Managers.EntityManager EntityManager { get; set; }

        /// <summary>
        /// Wave3d Canvas frame queue buffer instance.
        /// </summary>
        Sympholight.Wave3D.Core.FrameQueueBuffer FrameQueueBuffer { get; set; }

        /// <summary>
        /// Wave3d Canvas game instance.
        /// </summary>
        Sympholight.Wave3D.ContentGame Game { get; set; }

        /// <summary>
        /// Wave3d Canvas instance.
        /// </summary>
        Sympholight.Wave3D.WaveCanvas Instance { get; set; }

        /// <summary>
        /// Wave3d Canvas layout scope instance.
        /// </summary>
        Autofac.ILifetimeScope LayoutScope { get; set; }

        /// <summary>
        /// Wave3d Canvas scene instance.
        /// </summary>
        Sympholight.Wave3D.MyScene Scene { get; set; }

        /// <summary>
        /// Wave3d Canvas manager instance.
        /// </summary>
        Sympholight.Wave3D.WaveCanvasManager WaveCanvasManager { get; set; }
    }
}
