/*
 * Two configuration holders for the 3D wave canvas, where each settable property stores its value
 * and raises its own change event only when the new value differs from the stored one. WaveConfig
 * keeps the core runtime objects and builds the WaveApp lazily from the current game, back-buffer
 * size and root configuration. Setting Game clears the cached app, so the next read of App or
 * D3DImage builds a fresh one for the new game. WaveColorsConfig holds the canvas colors with the
 * same guarded setter and event pattern.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using log4net;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D;
using Sympholight.Wave3D.Config;
using Sympholight.Wave3D.Core;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Managers;

namespace Sympholight.Bundles
{
    /// <summary>
    /// Core objects the canvas needs; handlers subscribe to the per-property events to react when
    /// any of them is replaced.
    /// </summary>
    class WaveConfig : WaveBaseSubConfig, IWaveCoreConfig
    {
        /// <summary>
        /// The root configuration goes to the base, which exposes it as RootConfiguration for
        /// building the app.
        /// </summary>
        public WaveConfig(IWaveCanvasConfiguration root) : base(root) { }

        WaveApp app;
        /// <summary>
        /// Back-buffer size handed to the WaveApp constructor each time the app is built.
        /// </summary>
        int backBufferWidth;
        int backBufferHeight;
        public WaveApp App {
            // Builds and caches the app on first read. For example, with Game set to g1, reading
            // App builds it from g1, and later reads return the same object. Setting Game to g2
            // clears the cache, so the next read builds a new app from g2.
            get { return app ?? (app = new WaveApp(game, backBufferWidth, backBufferHeight, RootConfiguration)); }
        }

        EntityManager entityManager;
        public EntityManager EntityManager
        {
            get { return entityManager; }
            set {
                // The guard only skips values equal to a non-null current one. While the field is
                // null, every assignment, even null, stores the value and raises the event.
                if (entityManager != null && entityManager.Equals(value)) return;
                entityManager = value;
                EntityManagerChanged?.Invoke(this, new EventArgs());
            }
        }

        public System.Windows.Interop.D3DImage D3DImage {
            // Reads through App, so the app is created from the current game if it is not cached.
            get { return App.D3DImage; }
        }

        FrameQueueBuffer frameQueueBuffer;
        public FrameQueueBuffer FrameQueueBuffer
        {
            get { return frameQueueBuffer; }
            set {
                if (frameQueueBuffer != null && frameQueueBuffer.Equals(value)) return;
                frameQueueBuffer = value;
                FrameQueueBufferChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// App has no setter, so this event is raised only from the Game setter.
        /// </summary>
        public event EventHandler AppChanged;

        ContentGame game;
        public ContentGame Game {
            get { return game; }
            set {
                if (game != null && game.Equals(value)) return;
                game = value;
                // The cache is cleared before the events fire, so handlers that read App or
                // D3DImage get an app built from the new game rather than the old one.
                app = null;
                GameChanged?.Invoke(this, new EventArgs());
                AppChanged?.Invoke(this, new EventArgs());
                // All three events fire in this order after a real game change: GameChanged, then
                // AppChanged, then D3DImageChanged.
                D3DImageChanged?.Invoke(this, new EventArgs());
            }
        }

        WaveCanvas instance;
        public WaveCanvas Instance {
            get { return instance; }
            set {
                if (instance != null && instance.Equals(value)) return;
                instance = value;
                InstanceChanged?.Invoke(this, new EventArgs());
            }
        }

        ILifetimeScope layoutScope;
        public ILifetimeScope LayoutScope {
            get { return layoutScope; }
            set {
                if (layoutScope != null && layoutScope.Equals(value)) return;
                layoutScope = value;
                LayoutScopeChanged?.Invoke(this, new EventArgs());
            }
        }

        MyScene scene;
        public MyScene Scene {
            get { return scene; }
            set {
                if (scene != null && scene.Equals(value)) return;
                scene = value;
                SceneChanged?.Invoke(this, new EventArgs());
            }
        }

        WaveCanvasManager waveCanvasManager;
        public WaveCanvasManager WaveCanvasManager {
            get { return waveCanvasManager; }
            set {
                if (waveCanvasManager != null && waveCanvasManager.Equals(value)) return;
                waveCanvasManager = value;
                WaveCanvasManagerChanged?.Invoke(this, new EventArgs());
            }
        }

        #region Event Implementation

        /// <summary>
        /// D3DImage is derived from App, so it changes only when Game does. This event is raised
        /// solely from the Game setter.
        /// </summary>
        public event EventHandler D3DImageChanged;

        public event EventHandler EntityManagerChanged;

        public event EventHandler FrameQueueBufferChanged;

        public event EventHandler GameChanged;

        public event EventHandler InstanceChanged;

        public event EventHandler LayoutScopeChanged;

        public event EventHandler SceneChanged;

        public event EventHandler WaveCanvasManagerChanged;

        #endregion
    }

    /// <summary>
    /// Colors for the canvas: background, border, grid, grid highlight, selection and fixture
    /// adding. Each one is stored in a field and announced through its own event.
    /// </summary>
    class WaveColorsConfig : WaveBaseSubConfig, IWaveColorsConfig
    {
        public WaveColorsConfig(IWaveCanvasConfiguration root) : base(root) { }

        Color addFixtureColor;
        public Color AddFixtureColor
        {
            get { return addFixtureColor; }
            set {
                // Assigning a color equal to the stored one returns before the event, so handlers
                // only see real changes.
                if (addFixtureColor.Equals(value)) return;
                addFixtureColor = value;
                AddFixtureColorChanged?.Invoke(this, new EventArgs());
            }
        }

        Color backgroundColor;
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set {
                if (backgroundColor.Equals(value)) return;
                backgroundColor = value;
                BackgroundColorChanged?.Invoke(this, new EventArgs());
            }
        }

        Color borderColor;
        public Color BorderColor
        {
            get { return borderColor; }
            set {
                if (borderColor.Equals(value)) return;
                borderColor = value;
                BorderColorChanged?.Invoke(this, new EventArgs());
            }
        }

        Color gridColor;
        public Color GridColor
        {
            get { return gridColor; }
            set {
                if (gridColor.Equals(value)) return;
                gridColor = value;
                GridColorChanged?.Invoke(this, new EventArgs());
            }
        }

        Color gridHighlightColor;
        public Color GridHighlightColor
        {
            get { return gridHighlightColor; }
            set {
                if (gridHighlightColor.Equals(value)) return;
                gridHighlightColor = value;
                GridHighlightColorChanged?.Invoke(this, new EventArgs());
            }
        }

        Color selectedColor;
        public Color SelectedColor
        {
            get { return selectedColor; }
            set {
                if (selectedColor.Equals(value)) return;
                selectedColor = value;
                SelectedColorChanged?.Invoke(this, new EventArgs());
            }
        }

        #region Event Implementation
        /// <summary>
        /// Each color event is raised only from its matching setter, after the field has been
        /// updated. Handlers reading the property therefore see the new color.
        /// </summary>
        public event EventHandler AddFixtureColorChanged;

        public event EventHandler BackgroundColorChanged;

        public event EventHandler BorderColorChanged;

        public event EventHandler GridColorChanged;

        public event EventHandler GridHighlightColorChanged;

        public event EventHandler SelectedColorChanged;
        #endregion
    }
}
