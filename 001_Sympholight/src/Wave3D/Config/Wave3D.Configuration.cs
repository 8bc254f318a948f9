/*
 * Builds a configuration root that owns seven sub-configurations (colors, editors, models, keys,
 * graphics, settings, core) and exposes each through an interface property. Each sub-configuration
 * is handed the root in its constructor, so it can reach its siblings through that back-reference.
 * Disposing the root disposes every sub-configuration once, and WaveBaseSubConfig clears its
 * stored root reference on dispose.
 */
using System;
using Sympholight.Base3DEditor.Config;
using Sympholight.Bundles;
using Sympholight.Interfaces.Wave3D.Config;

namespace Sympholight.Wave3D.Config
{
    public class WaveBaseSubConfig : IDisposable
    {
        /// <summary>
        /// Set on the first Dispose, so any later call skips the cleanup.
        /// </summary>
        private bool disposed;
        private IWaveCanvasConfiguration rootConfiguration;

        public WaveBaseSubConfig(IWaveCanvasConfiguration rootConfiguration)
        {
            this.RootConfiguration = rootConfiguration;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// With disposing false, only the flag is set and the root reference is kept.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.RootConfiguration = null;
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Subclasses reach the shared root through this property; after Dispose(true) it returns
        /// null.
        /// </summary>
        protected IWaveCanvasConfiguration RootConfiguration
        {
            get { return this.rootConfiguration; }
            private set { this.rootConfiguration = value; }
        }
    }

    public class WaveCanvasConfiguration : IWaveCanvasConfiguration
    {
        private readonly WaveColorsConfig colors;

        private readonly WaveConfig core;

        private readonly WaveEditorsConfig editors;

        private readonly WaveGraphicsConfig graphics;

        private bool disposed;

        private readonly WaveKeysConfig keys;

        private readonly WaveModelsConfig models;

        private readonly WaveSettingsConfig settings;

        /// <summary>
        /// Each child receives this root before later fields are assigned, so while a child's
        /// constructor runs, the siblings built after it are still null here.
        /// </summary>
        public WaveCanvasConfiguration()
        {
            this.colors = new WaveColorsConfig(this);
            this.editors = new WaveEditorsConfig(this);
            this.models = new WaveModelsConfig(this);
            this.keys = new WaveKeysConfig(this);
            this.graphics = new WaveGraphicsConfig(this);
            this.settings = new WaveSettingsConfig(this);
            this.core = new WaveConfig(this);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Children are disposed in the same order they were constructed; the IsDisposed check
        /// makes a second call a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    this.Colors.Dispose();
                    this.Editors.Dispose();
                    this.Models.Dispose();
                    this.Keys.Dispose();
                    this.Graphics.Dispose();
                    this.Settings.Dispose();
                    this.Core.Dispose();
                }

                this.IsDisposed = true;
            }
        }

        public IWaveColorsConfig Colors
        {
            get { return this.colors; }
        }

        public IWaveCoreConfig Core
        {
            get { return this.core; }
        }

        public IWaveEditorsConfig Editors
        {
            get { return this.editors; }
        }

        public IWaveGraphicsConfig Graphics
        {
            get { return this.graphics; }
        }

        /// <summary>
        /// The setter is private, so only Dispose can set this to true.
        /// </summary>
        public bool IsDisposed
        {
            get { return this.disposed; }
            private set { this.disposed = value; }
        }

        public IWaveKeysConfig Keys
        {
            get { return this.keys; }
        }

        public IWaveModelsConfig Models
        {
            get { return this.models; }
        }

        public IWaveSettingsConfig Settings
        {
            get { return this.settings; }
        }
    }
}
