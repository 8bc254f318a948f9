/*
 * Prepares the main window's effect types, 3D canvases and setup trees, and restores the window's
 * saved placement. The effect types are registered on a new EffectFactory. One canvas
 * configuration is filled from saved user settings and shared window objects, and a canvas manager
 * built on it drives three viewports through two pipelines. The show, controller and scene trees
 * are then tied to the backend managers. The command manager, the selection managers, the layout
 * editor and the layout layer manager are passed by reference to the configuration, the trees and
 * the clipboard. Order matters: SetupWaveCanvasManager runs SetupWaveCanvasConfiguration first,
 * and SetupShowTreeEditor reads _waveCanvasManager, so it must run after the manager exists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Interop;
using System.ComponentModel;
using ActiproSoftware.Windows;
using Torverex.Sympholight.EDmx;
using ActiproSoftware.Windows.Input;
using ActiproSoftware.Windows.Media;
using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Devices;
using SympholightCore;
using Torverex.Contracts.Internal.Threading;
using System.Windows.Threading;
using System.Windows.Input;
using Torverex.Modbus;
using System.Windows.Media.Animation;
using WaveCanvasManager = Sympholight.Wave3D.WaveCanvasManager;
using Torverex.Devices.Arrangement;
using System.Windows.Media;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Collections.Concurrent;
using System.Management;
using Sympholight.Editor;
using Sympholight.Wave3D;
using Sympholight.Wave3D.Core;
using Sympholight.Logging;
using Sympholight.Commands;
using Sympholight.Common.Utils;
using Sympholight.Wave3D.Controls;
using Sympholight.Workflow.View;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel.Helper;
using Sympholight.Editor.AddressMapping;
using Sympholight.ContentTab.Scenes.SceneTree;
using Sympholight.Wave3D.LayoutLayers;
using Sympholight.ShowDeviceTree;
using Sympholight.Common;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Timeline.Control;

using Torverex.DistributedData;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using MelleVio;

namespace Sympholight
{
	public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
	{
		/// <summary>
		/// Most effects are registered as three separate 1D, 2D and 3D descriptors, while some
		/// expose a single Type. Every Register call here runs unconditionally except the live
		/// particle one further down.
		/// </summary>
		private void SetupEditorManagers()
		{
			// A fresh factory replaces whatever kj held before, so running this method again
			// leaves kj on a new factory rather than adding to the earlier one.
			kj = new EffectFactory();
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.SolidIntensityEffect.Type1D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.SolidIntensityEffect.Type2D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.SolidIntensityEffect.Type3D);

			// Color effects
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.SolidColorEffect.Type1D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.SolidColorEffect.Type2D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.SolidColorEffect.Type3D);

			// RGBW effects
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.SolidRgbwEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.SolidRgbwEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.SolidRgbwEffect.Type3D);

			// The intensity-to-W and colour-plus-intensity-to-RGBW mappings are grouped with the
			// RGBW effects and follow the same three-dimension pattern.
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.IntensityAsWEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.IntensityAsWEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.IntensityAsWEffect.Type3D);

			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.ColorAndIntensityAsRgbwEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.ColorAndIntensityAsRgbwEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.ColorAndIntensityAsRgbwEffect.Type3D);

			// Intensity effects
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.WhiteNoiseEffect.Type1D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.WhiteNoiseEffect.Type2D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.WhiteNoiseEffect.Type3D);

			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.FadeIntensityEffect.Type1D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.FadeIntensityEffect.Type2D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.FadeIntensityEffect.Type3D);

			// The wipe effect has one Type rather than per-dimension descriptors, like the
			// gradient, polygon, noise, text and spatial effects below.
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.IntensityWipeEffect.Type);


			// Colors

			kj.Register(Torverex.Content.Model.ColorEffects.Effects.ColorGradientEffect.Type);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.SolidColorFadeEffect.Type1D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.SolidColorFadeEffect.Type2D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.SolidColorFadeEffect.Type3D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.PolygonColorEffect.Type);

			// Intensity
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.PolygonIntensityEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.SimplexNoiseEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.RunningTextEffect.Type);

			// Parameter based spatial effects
			
			// Colors
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.ColorSpiralEffect.Type);
			
			// Intensity
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.IntensitySpiralEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.CircularIntensityEffect.Type);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.CircularColorEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.TangentialIntensityEffect.Type);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.TangentialColorEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.TrigonometricIntensityEffect.Type);
			
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.IntensityGradientEffect.Type);


			// Rectangle effects
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.RectangleColorEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.RectangleIntensityEffect.Type);
		
			// Particle effect
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.ParticleEffect.Type);

            // Voronoi Noise effect (a.k.a. Cellular effect)
            kj.Register(Torverex.Content.Model.IntensityEffects.Effects.VoronoiNoiseEffect.Type);

            // Live particles are registered only when IsAvailable returns true for the backend
            // path helper. Only the following statement is guarded, since the if has no braces, so
            // the registered set can differ with what that check finds.
            if (Torverex.Content.Model.ColorEffects.Effects.LiveParticleEffect.IsAvailable(Frontend.Backend.PathHelper))
            kj.Register(Torverex.Content.Model.ColorEffects.Effects.LiveParticleEffect.Type);

            // Color Mappings
            kj.Register(Torverex.Content.Model.ColorIntensityMapping.ColorizeEffect.Type1D);
			// The colourize, RGBA channel and decolorize mappings below each add 1D, 2D and 3D
			// variants.
			kj.Register(Torverex.Content.Model.ColorIntensityMapping.ColorizeEffect.Type2D);
			kj.Register(Torverex.Content.Model.ColorIntensityMapping.ColorizeEffect.Type3D);

			kj.Register(Torverex.Content.Model.ColorEffects.Effects.RgbaChannelEffect.Type1D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.RgbaChannelEffect.Type2D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.RgbaChannelEffect.Type3D);

			kj.Register(Torverex.Content.Model.ColorIntensityMapping.DecolorizeEffect.Type1D);
			kj.Register(Torverex.Content.Model.ColorIntensityMapping.DecolorizeEffect.Type2D);
			kj.Register(Torverex.Content.Model.ColorIntensityMapping.DecolorizeEffect.Type3D);

			// Rgbw Color Mappings
			kj.Register(Torverex.Content.Model.RgbwColorMapping.RgbwToColorEffect.Type1D);
			// Conversions between RGBW and colour are registered in both directions, each in three
			// dimensions.
			kj.Register(Torverex.Content.Model.RgbwColorMapping.RgbwToColorEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwColorMapping.RgbwToColorEffect.Type3D);

			kj.Register(Torverex.Content.Model.RgbwColorMapping.ColorToRgbwEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwColorMapping.ColorToRgbwEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwColorMapping.ColorToRgbwEffect.Type3D);

			// Rgbw Intensity Mappings
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.DecolorizeRgbwEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.DecolorizeRgbwEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwIntensityMapping.DecolorizeRgbwEffect.Type3D);

			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.RgbwaChannelEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.RgbwaChannelEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.RgbwaChannelEffect.Type3D);

			// Blended effects
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.BlendedIntensityEffect.Type1D);
			// Blended and layered effects exist for intensity, colour and RGBW, and each gets all
			// three dimensions.
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.BlendedIntensityEffect.Type2D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.BlendedIntensityEffect.Type3D);

			kj.Register(Torverex.Content.Model.ColorEffects.Effects.BlendedColorEffect.Type1D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.BlendedColorEffect.Type2D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.BlendedColorEffect.Type3D);

			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.BlendedRgbwEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.BlendedRgbwEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.BlendedRgbwEffect.Type3D);
			
			// Layered effects
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.LayeredColorEffect.Type1D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.LayeredColorEffect.Type2D);
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.LayeredColorEffect.Type3D);

			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.LayeredIntensityEffect.Type1D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.LayeredIntensityEffect.Type2D);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.LayeredIntensityEffect.Type3D);

			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.LayeredRgbwEffect.Type1D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.LayeredRgbwEffect.Type2D);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.LayeredRgbwEffect.Type3D);

			// Span effects
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.Span1DTo2DColorEffect.Type);
			// Span effects carry one Type each, one per value kind for 1D-to-2D and again for
			// 2D-to-3D.
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.Span1DTo2DIntensityEffect.Type);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.Span1DTo2DRgbwEffect.Type);

			kj.Register(Torverex.Content.Model.ColorEffects.Effects.Span2DTo3DColorEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.Span2DTo3DIntensityEffect.Type);
			kj.Register(Torverex.Content.Model.RgbwEffects.Effects.Span2DTo3DRgbwEffect.Type);


			// Transform effects
			kj.Register(Torverex.Content.Model.ColorEffects.Effects.ClippingColorEffect.Type);
			// Transform effects (clipping, flip, rotate, tiling) are registered for colour and
			// intensity only, with no RGBW variant.
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.ClippingIntensityEffect.Type);

			kj.Register(Torverex.Content.Model.ColorEffects.Effects.FlipColorEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.FlipIntensityEffect.Type);

			kj.Register(Torverex.Content.Model.ColorEffects.Effects.RotateColorEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.RotateIntensityEffect.Type);

			kj.Register(Torverex.Content.Model.ColorEffects.Effects.TilingColorEffect.Type);
			kj.Register(Torverex.Content.Model.IntensityEffects.Effects.TilingIntensityEffect.Type);
		}

		/// <summary>
		/// Fills the shared canvas configuration. It shares the layout layer manager first, hooks
		/// settings events, creates a new ContentGame, assigns editors and then copies saved
		/// settings in. It ends by handing the finished configuration back to both selection
		/// managers.
		/// </summary>
		private void SetupWaveCanvasConfiguration()
		{
			// Every following line dereferences this configuration, so a missing resource binding
			// fails here with the key name instead of a null reference later.
			if (WaveCanvasConfiguration == null)
			{
				throw new ResourceReferenceKeyNotFoundException(
					"Resource key for configuration must be bound to MainWindow.",
					"WaveCanvasConfiguration");
			}

			// Bind preconstructed model to configuration
			_selectionManager.LayoutLayerManager = _layoutLayerManager;
			// One _layoutLayerManager instance goes to both selection managers, the address
			// editor, the wire model and (further down) the configuration, so they all work on the
			// same layer state.
			_tablevSelectionManager.LayoutLayerManager = _layoutLayerManager;
		    _addressEditor.LayoutLayerManager = _layoutLayerManager;
            WireModel.LayoutLayerManager = _layoutLayerManager;

			// These subscriptions come before the settings are assigned below, so any change event
			// raised by those assignments already reaches the handlers.
			WaveCanvasConfiguration.Settings.GridCellSizeChanged += HandleSettingsGridCellSizeChanged;

			// The lambdas only re-raise PropertyChanged for the window's own properties. Because
			// they are anonymous, they cannot be removed individually later.
			WaveCanvasConfiguration.Settings.SceneToolChanged += (o, args) => OnPropertyChanged("IsSceneToolEditorEnabled");
			WaveCanvasConfiguration.Settings.MatrixOffsetXChanged += (o, args) => OnPropertyChanged("MatrixOffsetX");
			WaveCanvasConfiguration.Settings.MatrixOffsetYChanged += (o, args) => OnPropertyChanged("MatrixOffsetY");
			// Core.Game is read when the event fires, not when the lambda is created, so the scene
			// that gets rebuilt is whichever game is current at that time, including the
			// ContentGame set just below.
			WaveCanvasConfiguration.Settings.SmoothLedChanged += (o, args) => WaveCanvasConfiguration.Core.Game.ReCreateScene();

			// Create new default content for the wave3d canvas
			WaveCanvasConfiguration.Core.Game = new ContentGame();

			// The same _commandManager is later given to the clipboard, the alignment editor and
			// the show and scene trees, so all of them use one command history object.
			WaveCanvasConfiguration.Editors.CommandManager = _commandManager;
			WaveCanvasConfiguration.Editors.LayoutManager = Frontend.Backend.Core.LayoutManager;

			// The starting layout is whatever ControlLayoutLibrary has selected at this moment,
			// and smooth-LED comes from saved settings.
			WaveCanvasConfiguration.Settings.ControlLayout = ControlLayoutLibrary.SelectedLayout;
			WaveCanvasConfiguration.Settings.SmoothLed     = Properties.Settings.Default.SmoothLed;

			WaveCanvasConfiguration.Editors.SelectionManager = _selectionManager;
			WaveCanvasConfiguration.Editors.ContentSelectionManager = _tablevSelectionManager;

			WaveCanvasConfiguration.Settings.DeviceLibraryTree = DeviceLibrary;
			WaveCanvasConfiguration.Editors.AddressEditor = _addressEditor;
			WaveCanvasConfiguration.Editors.LayoutEditor = _layoutEditor;

			// Vsync and the FPS divider come straight from saved settings into the graphics
			// section.
			WaveCanvasConfiguration.Graphics.Vsync        = Properties.Settings.Default.Vsync;
			WaveCanvasConfiguration.Graphics.ClockDivider = Properties.Settings.Default.FpsDivider;

			// scale all to the right magnitude when using these tools
			WaveCanvasConfiguration.Settings.GridSize = new WaveEngine.Common.Math.Vector3(
				Properties.Settings.Default.GridSizeX, Properties.Settings.Default.GridSizeY, Properties.Settings.Default.GridSizeZ) / 1000f;
			// Saved values are divided by 1000 for the canvas. For example, a saved GridCellSizeX
			// of 250 becomes 0.25 here, and HandleSettingsGridCellSizeChanged multiplies by 1000
			// to write 250 back.
			WaveCanvasConfiguration.Settings.GridCellSize = new WaveEngine.Common.Math.Vector3(
				Properties.Settings.Default.GridCellSizeX, Properties.Settings.Default.GridCellSizeY, Properties.Settings.Default.GridCellSizeZ) / 1000f;
			WaveCanvasConfiguration.Settings.GridPosition = new WaveEngine.Common.Math.Vector3(
				Properties.Settings.Default.GridPositionX, Properties.Settings.Default.GridPositionY, Properties.Settings.Default.GridPositionZ) / 1000f;

            WaveCanvasConfiguration.Settings.BorderVisible      = Properties.Settings.Default.ElementBorders;
			// Colours from saved settings are copied channel by channel into WaveEngine colours.
			// Border, add-fixture and selected colours are fixed values instead.
			WaveCanvasConfiguration.Colors.BackgroundColor      = new WaveEngine.Common.Graphics.Color(Properties.Settings.Default.GridColorBackground.R, Properties.Settings.Default.GridColorBackground.G, Properties.Settings.Default.GridColorBackground.B, Properties.Settings.Default.GridColorSmall.A);
			WaveCanvasConfiguration.Colors.GridColor            = new WaveEngine.Common.Graphics.Color(Properties.Settings.Default.GridColorSmall.R, Properties.Settings.Default.GridColorSmall.G, Properties.Settings.Default.GridColorSmall.B, Properties.Settings.Default.GridColorSmall.A);
			WaveCanvasConfiguration.Colors.GridHighlightColor   = new WaveEngine.Common.Graphics.Color(Properties.Settings.Default.GridColorLarge.R, Properties.Settings.Default.GridColorLarge.G, Properties.Settings.Default.GridColorLarge.B, Properties.Settings.Default.GridColorLarge.A);
			// Mid grey with alpha 192 of 255, about three quarters opaque.
			WaveCanvasConfiguration.Colors.BorderColor          = new WaveEngine.Common.Graphics.Color(128, 128, 128, 192);
		    WaveCanvasConfiguration.Colors.AddFixtureColor      = WaveEngine.Common.Graphics.Color.Green;
		    WaveCanvasConfiguration.Colors.SelectedColor        = WaveEngine.Common.Graphics.Color.Cyan;

		    // The configuration receives the same layer manager and wire model that were wired up
		    // at the top of this method.
		    WaveCanvasConfiguration.Editors.LayoutLayerManager = _layoutLayerManager;
			WaveCanvasConfiguration.Models.WireModel = WireModel;

			// This is done last, when the configuration is fully populated. The configuration and
			// the selection managers now reference each other: it holds them as editors, and they
			// hold it as their default.
			_selectionManager.DefaultWaveCanvasConfiguration = WaveCanvasConfiguration;
			_tablevSelectionManager.DefaultWaveCanvasConfiguration = WaveCanvasConfiguration;
		}

		/// <summary>
		/// Re-raises change notices for the two cell size properties. It then writes the canvas
		/// cell size back into the current layout, multiplied by 1000: 0.25 becomes 250. Only X and
		/// Y are copied. With no current layout, only the notifications happen.
		/// </summary>
		private void HandleSettingsGridCellSizeChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("GridCellSizeX");
			OnPropertyChanged("GridCellSizeY");

			Layout selectedLayout = _layoutEditor.CurrentLayout;
			if (selectedLayout != null)
			{
				selectedLayout.GridCellSizeX = WaveCanvasConfiguration.Settings.GridCellSize.X * 1000f;
				selectedLayout.GridCellSizeY = WaveCanvasConfiguration.Settings.GridCellSize.Y * 1000f;
			}
		}

		/// <summary>
		/// Finishes the canvas setup after the base configuration. It adds the remaining editors
		/// and models, then creates the manager, viewports, pipelines, frame buffer and clipboard,
		/// and starts rendering only after all of these are attached.
		/// </summary>
		private void SetupWaveCanvasManager()
		{
			// Must come first: every line below assumes WaveCanvasConfiguration is non-null and
			// already populated.
			SetupWaveCanvasConfiguration();

			WaveCanvasConfiguration.Editors.ShowFileManager = Frontend.Backend.Core.ShowFileManager;
            WaveCanvasConfiguration.Settings.IsSequenceEffectRectangleVisible = Properties.Settings.Default.ColorEffectRectStayVisible;
            WaveCanvasConfiguration.Settings.GroupEffectRectangleState = Properties.Settings.Default.GroupEffectRectVisibility;

            WaveCanvasConfiguration.Settings.MatrixOffsetBorder = Properties.Settings.Default.DrawMatrixOffsetRectangles;

		    WaveCanvasConfiguration.Editors.TimeLineEditor = _timelineCloneEditor;
			WaveCanvasConfiguration.Models.ModelLifetimeManager = Frontend.Backend.Models;
			WaveCanvasConfiguration.Models.CoreLifetimeManager = Frontend.Backend.Core;
			WaveCanvasConfiguration.Settings.TestingTool = _testingTool;

			WaveCanvasConfiguration.Settings.GroupEffectRectangleStateChanged += HandleSettingsGroupEffectRectangleStateChanged;

			// The manager is stored both in the field and in the configuration, so code that only
			// holds the configuration can reach it. SetupShowTreeEditor reads
			// _waveCanvasManager.DefaultConfiguration and therefore must run after this line.
			_waveCanvasManager = new WaveCanvasManager(WaveCanvasConfiguration, _layoutEditor);
			WaveCanvasConfiguration.Core.WaveCanvasManager = _waveCanvasManager;

			// One manager serves the setup, content and output viewports.
			_waveCanvasManager.RegisterWaveCanvas(Wave3DViewport);
			_waveCanvasManager.RegisterWaveCanvas(ContentWave3DViewport);
			_waveCanvasManager.RegisterWaveCanvas(OutputWave3DViewport);

			
			// Pipelines are added in order.
			_waveCanvasManager.AddPipeline(Frontend.Backend.Core.SetupPipeline);
			_waveCanvasManager.AddPipeline(Frontend.Backend.Core.OutputPipeline);
            
			// IsActive only turns the buffer on or off, so the setting can change without making
			// it again.
			FrameQueueBuffer frameQueueBuffer = new FrameQueueBuffer(WaveCanvasConfiguration);
			// The buffer is created in every case; the saved setting only decides whether it
			// starts active.
			frameQueueBuffer.IsActive = Properties.Settings.Default.FrameQueueBuffering;

			// The buffer is attached through the configuration rather than passed to the manager
			// directly.
			WaveCanvasConfiguration.Core.FrameQueueBuffer = frameQueueBuffer;

			// The clipboard is built after the configuration is complete. It receives the shared
			// command manager, editors, selection manager, system model, wire model and
			// configuration.
			_wave3DClipboard = new Wave3DClipboard(_commandManager, _layoutEditor, _addressEditor, Frontend.Backend.Core.LayoutManager, _selectionManager, Frontend.Backend.Models.SystemModel, WireModel, WaveCanvasConfiguration);
			WaveCanvasConfiguration.Editors.Wave3DClipboard = _wave3DClipboard;
            
			// Rendering starts last, so the first frame already sees the pipelines, the frame
			// buffer and the clipboard.
			_waveCanvasManager.StartRendering();
		    
		}

		private void HandleSettingsGroupEffectRectangleStateChanged(object sender, EventArgs e)
		{
		}

        /// <summary>
        /// The alignment editor works on the same selection manager, layout editor and command
        /// manager as the rest of the window.
        /// </summary>
        private void SetupLayoutElementAlignmentEditor()
        {
            LayoutElementAlignmentEditor = new LayoutElementAlignmentEditor(_selectionManager, _layoutEditor, _commandManager);
        }

		/// <summary>
		/// Builds the show device tree in stages. It creates the data model and tree data, finishes
		/// configuring ShowDeviceList, builds the view model, and finally links the element tree
		/// back to that view model.
		/// </summary>
		private void SetupShowTreeEditor()
		{
			// The data model takes the canvas manager's DefaultConfiguration, which exists only
			// after SetupWaveCanvasManager has run.
			ShowTreeDataModel treeDataModel = new ShowTreeDataModel(
				Frontend.Backend.Models.DesignTimeContent,
				Frontend.Backend.Core.PersistentLayoutModelReader,
				_layoutEditor,
				Frontend.Backend.Models.SystemModel,
				_commandManager,
				_waveCanvasManager.DefaultConfiguration,
				_selectionManager,
                Frontend.Backend.Core.SympholightDaliManager);

			ShowDeviceList.CommandManager = _commandManager;
			ShowDeviceList.WaveCanvasConfiguration = WaveCanvasConfiguration;

			// The final argument is true only when the available DirectX capabilities equal V11
			// exactly; any other value passes false.
			_showTreeData = new ShowTreeData(
				Frontend.Backend.Models.SystemModel,
				_layoutEditor,
				Frontend.Backend.Core.DevicesManager,
				_selectionManager,
				Frontend.Backend.Core.SympholightDaliManager,
				_waveCanvasManager.DefaultConfiguration.Editors.LayoutLayerManager,
				Frontend.Backend.Core.LayoutManager,
				ShowDeviceList,
				Frontend.Backend.Core.DirectXCapsUi.AvailableCaps == Torverex.License.Contracts.Internal.DirectXCapabilities.V11);

			// These assignments come after ShowTreeData is built, and the command view model is
			// created only after ShowDeviceList is fully configured.
			ShowDeviceList.ShowModelEditor = treeDataModel;
			ShowDeviceList.LayoutLayerManager = _layoutLayerManager;
			ShowDeviceList.SelectionManager = _selectionManager;
			ShowDeviceList.LayoutEditor = _layoutEditor;
            // These events route the show tree's group selection into the canvas configuration
            // through the two handlers below.
            ShowDeviceList.BindGroupEffectRect += DeviceLayoutBindGroupEffectRect;
            ShowDeviceList.UnbindGroupEffectRect += DeviceLayoutUnbindGroupEffectRect;

			// The tree's view model makes itself the tree's data context.
			ShowDeviceTreeData viewModel = new ShowDeviceTreeData(
				treeDataModel,
				_showTreeData,
				ShowDeviceList,
				_commandManager,
				_selectionManager,
				A.RibbonTabSwitcher.FocusSetup);

			// The back reference can be set only now, because the view model is created just
			// above.
			_showTreeData.LayoutElementTree.ParentTreeModel = viewModel;
		}

		/// <summary>
		/// The show tree's single selected group is the group whose effect frame the 3D views show.
		/// </summary>
		private void DeviceLayoutBindGroupEffectRect(LayoutGroup group)
		{
			WaveCanvasConfiguration.Settings.LayoutGroup = group;
		}

		/// <summary>
		/// Clearing LayoutGroup to null leaves the 3D views with no bound group frame.
		/// </summary>
		private void DeviceLayoutUnbindGroupEffectRect()
		{
			WaveCanvasConfiguration.Settings.LayoutGroup = null;
		}

		/// <summary>
		/// Builds the instance control view model from the devices manager, the remote instance
		/// manager, the configuration and the selection manager, gives it an uploader, and makes it
		/// the control's data context.
		/// </summary>
		private void SetupControllerTree()
		{
			SympholightInstanceControlViewModel remoteInstanceViewModel =
				new SympholightInstanceControlViewModel(
					Frontend.Backend.Core.DevicesManager,
					Frontend.Backend.Core.RemoteInstanceManager,
					Frontend.Backend.Configuration,
					_selectionManager);
			// The uploader wraps one upload command built from the device, show file and media
			// managers and the synchronization target.
			remoteInstanceViewModel.ShowUploader = new FileUploaderControlViewModel(new ShowUploadCommandBase(
				Frontend.Backend.Core.DevicesManager,
				Frontend.Backend.Core.ShowFileManager,
				Frontend.Backend.Core.MediaManager,
				Frontend.Backend.Core.SynchronizationTarget));
			InstanceControl.DataContext = remoteInstanceViewModel;
		}

		/// <summary>
		/// The as-cast means that if _treeController's DataContext is null or of another type,
		/// nothing is assigned and no error is raised, so that DataContext must be set before this
		/// method runs.
		/// </summary>
		private void SetupControllerTabView()
		{
			ControllersInProjectTreeVm viewModel = _treeController.DataContext as ControllersInProjectTreeVm;
			if (viewModel != null)
			{
				viewModel.DevicesManager = Frontend.Backend.Core.DevicesManager;
				viewModel.DaliManager = Frontend.Backend.Core.SympholightDaliManager;
				viewModel.ModbusManager = Frontend.Backend.Core.SympholightModbusManager;
				viewModel.UndoRedoManager = _commandManager;
				viewModel.LayoutEditor = _layoutEditor;
				viewModel.SystemModel = Frontend.Backend.Models.SystemModel;
				viewModel.SelectionManager = _selectionManager;
				viewModel.SympholightConfiguration = Frontend.Backend.Configuration;
				viewModel.PathHelper = Frontend.Backend.PathHelper;
				viewModel.ShowFileManager = Frontend.Backend.Core.ShowFileManager;
				viewModel.VideoSourceCaptureDeviceBusInterface = Frontend.Backend.Core.VideoSourceCaptureDeviceBusInterface;
			}

		}

		/// <summary>
		/// One SceneTreeData instance is shared by the list and by the data provider set as its
		/// DataContext, so both see the same tree state.
		/// </summary>
		private void SetupSceneTree()
		{
			_sceneTreeData = new SceneTreeData(_sceneModelManager, Frontend.Backend.Models.LayoutModel, Frontend.Backend.Models.SceneModel, _commandManager);
			SceneTreeList.SceneTreeData = _sceneTreeData;
			SceneTreeList.SceneEditor = _sceneModelManager;
			SceneTreeList.SceneModel = Frontend.Backend.Models.SceneModel;
			SceneTreeList.DataContext = new SceneTreeDataProvider(_sceneTreeData);
		}

        /// <summary>
        /// Restores window placement from saved settings. A location of (int.MinValue,
        /// int.MinValue) means no saved location and Size.Empty means no saved size. Position and
        /// size are applied only when both are present.
        /// </summary>
        private void HandleMainWindowInitialized(object sender, EventArgs e)
        {
			// Left, Top, Width and Height are set together, so a saved location without a size
			// leaves the window at its default placement.
			if (new Point(int.MinValue, int.MinValue).Equals(Properties.Settings.Default.MainWindowLocation) == false) 
			{ 
				if (Size.Empty.Equals(Properties.Settings.Default.MainWindowSize) == false) 
				{ 
					this.Left   = Properties.Settings.Default.MainWindowLocation.X; 
					this.Top    = Properties.Settings.Default.MainWindowLocation.Y; 
					this.Width  = Properties.Settings.Default.MainWindowSize.Width; 
					this.Height = Properties.Settings.Default.MainWindowSize.Height;
				} 
			} 

			// A saved Minimized state is never restored, so the window does not reopen minimized;
			// Normal or Maximized is applied as saved.
			if (Properties.Settings.Default.MainWindowState != WindowState.Minimized) 
			{
				this.WindowState = Properties.Settings.Default.MainWindowState;
			}
	    }
		
	}
}
