/*
 * Places the editor's scene tools (move, rotate, resize, wire drawing and deleting, fixture
 * adding, matrix creation) and two effect cubes into the 3D scene, and keeps the active tool and
 * its selected entity in step with the shared configuration. The constructor builds every tool
 * through Init, syncs once with the current selection, then subscribes to selection, settings,
 * restart and camera events; Dispose detaches those handlers and removes the tool entities.
 * Selection changes flow through UpdateEntityHighlighting into SelectedTool.SelectEntity and then
 * into IsAllowedToolToggled. IsAllowedToolToggled rewrites the per-tool "allowed" flags on the
 * canvas manager and can force the SceneTool setting back to Move. Changing the SceneTool setting
 * swaps SelectedTool, whose change event rescales the tool by camera distance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Autofac;
using Torverex.Base.Data.Arrangement;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using Sympholight.Commands.Timeline;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;
using Sympholight.Wave3D.Camera;
using Sympholight.Wave3D.Geometrie;
using Sympholight.Wave3D.Updater;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Managers;

namespace Sympholight.Wave3D.Tools
{
	public class SceneToolManager : ISceneToolManager
	{
		private readonly IWaveCanvasConfiguration configuration;
		/// <summary>
		/// Read once from the layout editor at construction; every bounding-box and dimension query
		/// below uses this same layout instance.
		/// </summary>
		private readonly Layout currentLayout;
		private readonly ISelection3DManager selection3DManager;
		private readonly ControlGizmo controlGizmo;
		private readonly WaveCanvasManager waveCanvasManager;
		/// <summary>
		/// Set by Init from the layout's dimensions: Z for 2D, XZ for 3D; passed to MoveTool.
		/// </summary>
		private Axes xZAxes;
		/// <summary>
		/// Set by Init: XY for 2D, XYZ for 3D; passed to RotateTool.
		/// </summary>
		private Axes xYZAxes;
		/// <summary>
		/// Last entity handed to a tool or recomputed by IsAllowedToolToggled; read by the
		/// Content-tab allow rules and reselected in MoveTool after a forced tool reset.
		/// </summary>
		private Entity highlightedEntity;
		/// <summary>
		/// When false, IsAllowedToolToggled marks every tool allowed and skips the final reset to
		/// Move.
		/// </summary>
		private bool isEnabled = true;
		private ITool selectedTool;
		private bool disposed;
		private SequenceEffectCube sequenceEffectCube;
		private GroupEffectCube groupEffectCube;
		private Vector3 rotationCenter;
		private MoveTool moveTool;
		private RotateTool rotateTool;
		private ResizeTool resizeTool;
		private DrawWireTool drawWireTool;
		private DeleteWireTool deleteWireTool;
		private AddFixtureTool addFixtureTool;
		private MatrixCreateTool matrixCreateTool;

		/// <summary>
		/// Raised only by the SelectedTool setter, and only when the tool actually changes; this
		/// class subscribes to it to rescale the newly selected tool.
		/// </summary>
		public event EventHandler SelectedToolChanged;

		public SceneToolManager(IWaveCanvasConfiguration configuration, EntityManager entityManager, Grid grid, SympholightCamera camera, ISelection3DManager selection3DManager, ControlGizmo controlGizmo)
		{
			if (entityManager == null)
			{
				throw new ArgumentNullException("entityManager");
			}

			if (grid == null)
			{
				throw new ArgumentNullException("grid");
			}

			if (camera == null)
			{
				throw new ArgumentNullException("camera");
			}

			RotationCenter = Vector3.Zero;

			// Configuration and selection3DManager are null-checked here, but controlGizmo is
			// passed on to the move and rotate tools without a check.
			this.configuration = configuration ?? throw new ArgumentNullException("configuration");
			currentLayout = this.configuration.Editors.LayoutEditor.CurrentLayout;
			this.selection3DManager = selection3DManager ?? throw new ArgumentNullException("selection3DManager");
			this.controlGizmo = controlGizmo;
			waveCanvasManager = this.configuration.Core.WaveCanvasManager;

			// Registration happens before Init, so the configuration already points at this
			// instance while the tools are being constructed and resolved.
			this.configuration.Editors.SceneToolManager = this;

			// Adding fixtures and creating matrices start out allowed only when the current system
			// device type has a layout descriptor; the five other tools start allowed.
			bool globalToolsAllowed = this.configuration.Settings.DeviceLibraryTree.CurrentSystemDeviceType?.LayoutDescriptor != null;

			waveCanvasManager.MoveToolAllowed = true;
			waveCanvasManager.RotateToolAllowed = true;
			waveCanvasManager.ResizeToolAllowed = true;
			waveCanvasManager.DrawWireToolAllowed = true;
			waveCanvasManager.DeleteWireToolAllowed = true;

			waveCanvasManager.AddFixtureToolAllowed = globalToolsAllowed;
			waveCanvasManager.MatrixCreateToolAllowed = globalToolsAllowed;

			// Set before Init so Init's switch takes its default branch and picks MoveTool;
			// ConfigurationSettings_SceneToolChanged is not subscribed yet, so it does not run for
			// this assignment.
			this.configuration.Settings.SceneTool = SceneTools.Move;

			Init(entityManager, grid, camera);

			// A synthetic Reset syncs the freshly built tools with whatever is already selected;
			// if nothing is selected and the tool holds no entity, the handler returns without
			// doing anything.
			FixtureSelectionObject_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

			selection3DManager.MouseEnter += SelectionManager_MouseEnter;
			// Enter and leave share one handler, so the selected tool's HighlightEntity receives
			// the event arguments of both.
			selection3DManager.MouseLeave += SelectionManager_MouseEnter;

			this.configuration.Editors.SelectionManager.Control3DSelection.CollectionChanged += FixtureSelectionObject_CollectionChanged;

			this.configuration.Settings.SequenceItemChanged += ConfigurationEditorsSequenceEditorCurrentPictureChanged;
			this.configuration.Settings.LayoutGroupChanged += EffectCubeChanged;

			this.configuration.Settings.LayoutGroupIsEffectFrameAutoSizeChanged += Configuration_Settings_LayoutGroupIsEffectFrameAutoSizeChanged;
			this.configuration.Settings.SceneTabChanged += ConfigurationEditorsCurrentTabChanged;
			this.configuration.Settings.SceneToolChanged += ConfigurationSettings_SceneToolChanged;

			this.configuration.Settings.SetupModeChanged += Configuration_Settings_SetupModeChanged;
			this.configuration.Core.App.ManualRestart += WorkspaceManager_Restart;
			this.configuration.Core.App.AutomaticRestart += WorkspaceManager_Restart;
			this.configuration.Settings.DeviceLibraryTree.CurrentSystemDeviceTypeChanged += EbooLibraryTree_Settings_CurrentLayoutSetupChanged;

			// Camera movement changes the distance to the tool, so ControlBehavior_Moved
			// recomputes the tool's size.
			SympholightCamera.Instance.ControlBehavior.Moved += ControlBehavior_Moved;
			// Subscribed after Init, so the SelectedTool assignment made inside Init does not
			// trigger this rescale.
			SelectedToolChanged += SceneToolManager_SelectedToolChanged;

			// Repeats the assignment from before Init, now with
			// ConfigurationSettings_SceneToolChanged subscribed.
			this.configuration.Settings.SceneTool = SceneTools.Move;
		}

		public void Dispose()
		{
			// The flag makes a second call a no-op; every handler the constructor attached is
			// detached below.
			if (!disposed)
			{
				disposed = true;

				selection3DManager.MouseEnter -= SelectionManager_MouseEnter;
				selection3DManager.MouseLeave -= SelectionManager_MouseEnter;

				configuration.Editors.SelectionManager.Control3DSelection.CollectionChanged -= FixtureSelectionObject_CollectionChanged;

				configuration.Settings.SequenceItemChanged -= ConfigurationEditorsSequenceEditorCurrentPictureChanged;
				configuration.Settings.LayoutGroupIsEffectFrameAutoSizeChanged -= Configuration_Settings_LayoutGroupIsEffectFrameAutoSizeChanged;
				configuration.Settings.LayoutGroupChanged -= EffectCubeChanged;
				configuration.Settings.SceneTabChanged -= ConfigurationEditorsCurrentTabChanged;
				configuration.Settings.SceneToolChanged -= ConfigurationSettings_SceneToolChanged;

				configuration.Settings.SetupModeChanged -= Configuration_Settings_SetupModeChanged;
				configuration.Core.App.ManualRestart -= WorkspaceManager_Restart;
				configuration.Core.App.AutomaticRestart -= WorkspaceManager_Restart;
				configuration.Settings.DeviceLibraryTree.CurrentSystemDeviceTypeChanged -= EbooLibraryTree_Settings_CurrentLayoutSetupChanged;

				SympholightCamera.Instance.ControlBehavior.Moved -= ControlBehavior_Moved;
				SelectedToolChanged -= SceneToolManager_SelectedToolChanged;

				// Tool entities are removed from the core entity manager; the two wire tools come
				// from the layout scope and are disposed instead.
				EntityManager entityManager = configuration.Core.EntityManager;
				entityManager.Remove(MoveTool.ToolEntity);
				entityManager.Remove(RotateTool.ToolEntity);
				entityManager.Remove(AddFixtureTool.ToolEntity);
				entityManager.Remove(MatrixCreateTool.Entity);
				entityManager.Remove(ResizeTool.ToolEntity);
				entityManager.Remove(SequenceEffectCube.ToolEntity);

				DrawWireTool.Dispose();
				DeleteWireTool.Dispose();
			}
		}

		/// <summary>
		/// Each assignment recomputes the allowed flags; turning it off marks every tool allowed
		/// and never forces a switch to Move.
		/// </summary>
		public bool IsEnabled
		{
			get => isEnabled;
			set
			{
				isEnabled = value;
				IsAllowedToolToggled();
			}
		}

		/// <summary>
		/// The Content tab maps to the sequence cube and the Setup and Output tabs map to the group
		/// cube; the result is null if that cube does not exist.
		/// </summary>
		public Entity EffectCubeEntity
		{
			get
			{
				if (configuration.Settings.SceneTab != SceneTab.Content)
				{
					return GroupEffectCube?.ToolEntity;
				}

				return SequenceEffectCube?.ToolEntity;
			}
		}

		public SequenceEffectCube SequenceEffectCube
		{
			get => sequenceEffectCube;
			private set => sequenceEffectCube = value;
		}

		public GroupEffectCube GroupEffectCube
		{
			get => groupEffectCube;
			private set => groupEffectCube = value;
		}

		public Vector3 RotationCenter
		{
			get => rotationCenter;
			private set => rotationCenter = value;
		}

		public MoveTool MoveTool
		{
			get => moveTool;
			private set => moveTool = value;
		}

		public RotateTool RotateTool
		{
			get => rotateTool;
			private set => rotateTool = value;
		}

		public ResizeTool ResizeTool
		{
			get => resizeTool;
			private set => resizeTool = value;
		}

		public DrawWireTool DrawWireTool
		{
			get => drawWireTool;
			private set => drawWireTool = value;
		}

		public DeleteWireTool DeleteWireTool
		{
			get => deleteWireTool;
			private set => deleteWireTool = value;
		}

		public AddFixtureTool AddFixtureTool
		{
			get => addFixtureTool;
			private set => addFixtureTool = value;
		}

		public MatrixCreateTool MatrixCreateTool
		{
			get => matrixCreateTool;
			private set => matrixCreateTool = value;
		}

		/// <summary>
		/// The setter compares with Equals and raises SelectedToolChanged only on a real change.
		/// While the current tool is null, any assignment raises the event, including assigning
		/// null again.
		/// </summary>
		public ITool SelectedTool
		{
			get => selectedTool;
			private set
			{
				if (selectedTool == null || !selectedTool.Equals(value))
				{
					selectedTool = value;
					SelectedToolChanged?.Invoke(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// SelectedTool must be non-null here, otherwise the member access throws.
		/// </summary>
		public Entity SelectedEntity => SelectedTool.SelectedEntity;

		#region Public Methods

		/// <summary>
		/// Moves the active tool to the centre of the affected layout items, converting layout
		/// coordinates to scene coordinates by dividing by 1000, and refreshes the resize tool when
		/// Scale is active.
		/// </summary>
		public void UpdateToolPosition(LayoutElementsChangedEventArgs e)
		{
			Vector3 vector3;

			switch (currentLayout.Dimensions)
			{
				case 2:
					{
						// The group's Z rotation is stored in degrees and is converted to radians
						// so that an unrotated rectangle can be measured around the group.
						double rotationZ = 0d;
						if (configuration.Editors.SelectionManager.FixtureSelectionObject != null)
						{
							rotationZ = MathEx.DegreeToRadiant((float)configuration.Editors.SelectionManager.FixtureSelectionObject.RotateGroupZ);
						}
						Rect2D rectangleArea2DRotationFree = currentLayout.GetRectangleArea2DRotationFree(new ReadOnlyCollection<int>(e.AffectedItems), rotationZ);

						// Example: Left 2000, Width 1000, Top 3000, Height 500 gives X = (2000 +
						// 500) / 1000 = 2.5 and Y = (3000 - 250) / 1000 = 2.75. Y subtracts half
						// the height, so Top is the upper edge.
						vector3 = new Vector3
						{
							X = (float)((rectangleArea2DRotationFree.Left + (rectangleArea2DRotationFree.Width / 2.0)) / 1000.0),
							Y = (float)((rectangleArea2DRotationFree.Top - (rectangleArea2DRotationFree.Height / 2.0)) / 1000.0),
							Z = 0f
						};
						break;
					}

				case 3:
					{
						// In 3D the tool goes to the centre of the full bounding box on all three
						// axes.
						Cube3D cube3DRotation0Only = currentLayout.GetFullBoundingBox3D(new ReadOnlyCollection<int>(e.AffectedItems));

						vector3 = new Vector3
						{
							X = (float)cube3DRotation0Only.CenterX / 1000f,
							Y = (float)cube3DRotation0Only.CenterY / 1000f,
							Z = (float)cube3DRotation0Only.CenterZ / 1000f
						};
						break;
					}

				default:
					throw new NotSupportedException($"Not supported Dimensions of {currentLayout.Dimensions}");
			}

			if (SelectedTool != null)
			{
				// The rotate tool keeps its position while any of the four rotate commands is the
				// current command; every other tool and command follows the new centre.
				if (!(SelectedTool.Equals(RotateTool) && (configuration.Editors.CommandManager.CurrentCommand is RotateLayoutElementsAbsCommand || configuration.Editors.CommandManager.CurrentCommand is RotateLayoutElementsCommand ||
					configuration.Editors.CommandManager.CurrentCommand is RotateSequenceItemCommand2D || configuration.Editors.CommandManager.CurrentCommand is RotateSequenceItemCommand3D)))
				{
					UpdateToolScale(vector3);
					SelectedTool.Transform.Position = vector3;

					// With several items selected, the shared selection entity is moved as well
					// and its centre becomes the rotation centre.
					if (selection3DManager.SelectedCount > 1)
					{
						if (SelectedTool.SelectedEntity != null)
						{
							SelectedTool.SelectedEntity.FindComponent<WaveEngine.Framework.Graphics.Transform3D>(false).Position = vector3;
						}

						RotationCenter = vector3;
					}
				}
			}

			if (configuration.Settings.SceneTool.Equals(SceneTools.Scale))
			{
				if (SelectedTool?.SelectedEntity != null)
				{
					// Update the size of the resize tool.
					LayoutElementUpdater updater = SelectedTool.SelectedEntity.FindComponent<LayoutElementUpdater>(false);

					// A single element is measured without its rotation; several elements use
					// their combined 2D bounding box.
					var rectArea = updater.Indices.Length == 1 ? currentLayout.GetFullBoundingBox2DRotationFree(new ReadOnlyCollection<int>(updater.Indices)) : currentLayout.GetFullBoundingBox2D(new ReadOnlyCollection<int>(updater.Indices));

					// Width and height are scaled down by 1000 like the position; Z stays 1.
					var scale = new Vector3
					{
						X = (float)rectArea.Width / 1000f,
						Y = (float)rectArea.Height / 1000f,
						Z = 1f
					};

					// Multiple elements only reposition the combined tool. A single element
					// updates scale, then handles, then handle positions, in that order.
					if (updater.Indices.Length > 1)
					{
						resizeTool.UpdateCombineToolPosition(e.AffectedItems, vector3);
					}
					else
					{
						resizeTool.UpdateToolScale(vector3, scale, updater.Transform3D.Orientation);
						resizeTool.UpdateHandles();
						resizeTool.UpdatePositionAtHandles(vector3, scale, updater.Transform3D.Orientation);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when there is no tool, the tool has no transform, or the tool has a fixed
		/// size; otherwise scales around the tool's own position.
		/// </summary>
		public void UpdateToolScale()
		{
			Vector3? toolPosition = SelectedTool?.Transform?.Position;

			if (toolPosition != null)
			{
				if (!SelectedTool.FixedToolSize)
				{
					UpdateToolScale(toolPosition.Value);
				}
			}
		}

		/// <summary>
		/// The flag is inverted into toolsChanged, so leaving resize mode forces the SceneTool back
		/// to Move when the manager is enabled.
		/// </summary>
		public void UpdateIsEffectFrameEditable(bool isResize)
		{
			IsAllowedToolToggled(!isResize);
		}

		/// <summary>
		/// Changes the ToolSize To Distance depending between the virtual Camera and the Tool.
		/// </summary>
		public void UpdateToolScale(Vector3 toolPosition)
		{
			// The tool scales linearly with camera distance so it keeps roughly the same size on
			// screen. Example: distance 35 gives toolSize 0.5.
			Vector3 camera = ((WaveEngine.Framework.Graphics.Camera)SympholightCamera.CameraScene).Position;
			Vector3 vectorToCamera = toolPosition - camera;
			float toolSize = vectorToCamera.Length() / 70;
			Vector3 scale = new Vector3(toolSize);

			// Wire tools are never scaled. SelectedTool must be non-null past this point.
			if (SelectedTool == drawWireTool || SelectedTool == deleteWireTool)
			{
				return;
			}

			// The add-fixture tool keeps its own scale, but the resize branch below can still run
			// for other tools.
			if (SelectedTool != addFixtureTool)
			{
				SelectedTool.Transform.Scale = scale;
			}

			// The resize tool shares its scale with its handles and the move tool. The rotate tool
			// falls back to unit scale below 0.3: at distance 14, toolSize is 0.2, so the rotate
			// tool gets scale 1.
			if (SelectedTool == resizeTool)
			{
				resizeTool.ResizeHandleProvider.UpdateToolScale(scale);
				moveTool.Transform.Scale = scale;
				var otherToolsScale = scale;
				if (toolSize < .3f)
				{
					otherToolsScale = Vector3.One;
				}
				rotateTool.Transform.Scale = otherToolsScale;
			}
		}
		#endregion Public Methods

		#region PrivateMethods

		private void EffectCubeChanged(object sender, EventArgs e)
		{
			// Assigns the group to the cube before highlighting, so IsAllowedToolToggled, which
			// runs inside UpdateEntityHighlighting, sees the new group.
			var eventArgs = configuration.Settings.LayoutGroup == null ? new EntitySelectionEventArgs(null, Vector3.One, 10000d) : new EntitySelectionEventArgs(GroupEffectCube.ToolEntity, Vector3.One, 10000d);
			GroupEffectCube.LayoutGroup = configuration.Settings.LayoutGroup;
			UpdateEntityHighlighting(eventArgs);
		}

		private void Configuration_Settings_LayoutGroupIsEffectFrameAutoSizeChanged(object sender, EventArgs e)
		{
			// Only the IsResizeTool state avoids a forced reset to Move.
			UpdateIsEffectFrameEditable(configuration.Settings.GroupEffectRectangleState == GroupEffectRectangleState.IsResizeTool);
		}

		private void SceneToolManager_SelectedToolChanged(object sender, EventArgs e)
		{
			UpdateToolScale();
		}

		private void ControlBehavior_Moved(object sender, EventArgs e)
		{
			// Unlike the parameterless UpdateToolScale, this measures from the selected entity's
			// position, so the tool is left alone when it holds no entity.
			Vector3? toolPosition = SelectedTool?.SelectedEntity?.FindComponent<WaveEngine.Framework.Graphics.Transform3D>(false)?.Position;

			if (toolPosition != null)
			{
				if (!SelectedTool.FixedToolSize)
				{
					UpdateToolScale(toolPosition.Value);
				}
			}
		}

		private void Configuration_Settings_SetupModeChanged(object sender, EventArgs e)
		{
			// Each mode permits a set of tools; if the current tool is outside that set, the
			// SceneTool setting falls back to Move. Build leaves GroupEffectRectangleState
			// unchanged, while the other three modes set it.
			switch (configuration.Settings.SetupMode)
			{
				case SetupMode.Build:
					if (!(SelectedTool == moveTool || SelectedTool == rotateTool || SelectedTool == resizeTool ||
						SelectedTool == addFixtureTool || SelectedTool == matrixCreateTool))
					{
						configuration.Settings.SceneTool = SceneTools.Move;
					}
					break;

				case SetupMode.Patch:
					configuration.Settings.GroupEffectRectangleState = GroupEffectRectangleState.Editable;
					if (!(SelectedTool == moveTool || SelectedTool == rotateTool || SelectedTool == resizeTool ||
						SelectedTool == drawWireTool || SelectedTool == deleteWireTool))
					{
						configuration.Settings.SceneTool = SceneTools.Move;
					}
					break;

				case SetupMode.Background:
					configuration.Settings.GroupEffectRectangleState = GroupEffectRectangleState.SequenceTools;
					// Background mode permits only moving and rotating; Test mode below permits
					// only moving.
					if (!(SelectedTool == moveTool || SelectedTool == rotateTool))
					{
						configuration.Settings.SceneTool = SceneTools.Move;
					}
					break;

				case SetupMode.Test:
					configuration.Settings.GroupEffectRectangleState = GroupEffectRectangleState.IsMoveTool;
					if (SelectedTool != moveTool)
					{
						configuration.Settings.SceneTool = SceneTools.Move;
					}
					break;
			}
		}

		private void WorkspaceManager_Restart(object sender, EventArgs e)
		{
			// Clears the selection in the active tool on either kind of restart.
			SelectedTool?.SelectEntity(new EntitySelectionEventArgs(null, Vector3.Zero, 10000d));
		}

		private void EbooLibraryTree_Settings_CurrentLayoutSetupChanged(object sender, EventArgs e)
		{
			// A device type change alters whether fixture adding and matrix creation are allowed,
			// and it also forces the SceneTool back to Move when the manager is enabled.
			IsAllowedToolToggled(true);
		}

		#region Event selector methods

		/// <summary>
		/// Occurs if the selection is changed from the SelectionsManager. Fetches the currently selected SystemComponents
		/// from the SelectionsManager and tells the sceneTools what to do.
		/// Gets called if a new xElement was added to the scene or something else changed the selection of the object;
		/// </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e"><see cref="NotifyCollectionChangedEventArgs" /> that determine the EventArgs.</param>
		private void FixtureSelectionObject_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The early return happens only for a Reset with nothing selected while the tool holds
			// no entity either; every other case falls through to the switch.
			if (e.Action == NotifyCollectionChangedAction.Reset && configuration.Editors.Selection3DManager.SelectedCount == 0)
			{
				if (SelectedTool?.SelectedEntity == null)
				{
					return;
				}
			}

			switch (e.Action)

			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
					// Add and Remove reuse the selection manager's last selection arguments
					// instead of recomputing them.
					UpdateEntityHighlighting(configuration.Editors.Selection3DManager.LastEntitySelectionEventArgs);

					break;

				case NotifyCollectionChangedAction.Reset:
					EntitySelectionEventArgs eventArgs = null;

					switch (configuration.Settings.SceneTab)
					{
						// In Setup, an editable group effect frame takes priority. It passes the
						// group cube when a group exists, or a null entity when none does, and it
						// ignores fixture selections.
						case SceneTab.Setup:
							if (configuration.Settings.GroupEffectRectangleState == GroupEffectRectangleState.Editable)
							{
								eventArgs = configuration.Settings.LayoutGroup != null
									? new EntitySelectionEventArgs(GroupEffectCube.ToolEntity, Vector3.One, 10000d)
									: new EntitySelectionEventArgs(null, Vector3.One, 10000d);
								break;
							}

							if (selection3DManager.SelectedCount > 0)
							{
								// One selected fixture is passed directly; several are passed
								// through the shared selection entity.
								eventArgs = selection3DManager.SelectedCount == 1
									? new EntitySelectionEventArgs(selection3DManager.SelectedEntities[0], Vector3.One, 10000d)
									: new EntitySelectionEventArgs(selection3DManager.FixtureSelectionEntity, Vector3.One, 10000d);
							}
							else
							{
								eventArgs = new EntitySelectionEventArgs(null, Vector3.One, 10000d);
							}

							break;

						case SceneTab.Content:
						case SceneTab.Output:
							// Content and Output return here, before the rescale at the end of the
							// method.
							return;
					}

					UpdateEntityHighlighting(eventArgs);

					break;
			}

			// Replace and Move actions reach this line without changing the selection.
			UpdateToolScale();
		}

		private void SelectionManager_MouseEnter(object sender, EntitySelectionEventArgs e)
		{
			SelectedTool?.HighlightEntity(e);
		}

		/// <summary>
		/// Filters the requested selection, hands it to the active tool, records it in
		/// highlightedEntity, and then recomputes the allowed flags even when there is no tool.
		/// </summary>
		private void UpdateEntityHighlighting(EntitySelectionEventArgs eventArgs)
		{
			if (SelectedTool != null)
			{
				// Return if the Selected SequenceEffectCube is not visible
				if (eventArgs?.Entity?.FindComponent<SequenceEffectCubeUpdater>(false) != null)
				{
					if (!configuration.Settings.IsSequenceEffectRectangleVisible)
					{
						eventArgs = new EntitySelectionEventArgs(null, Vector3.One, 10000d);
					}
				}
				else if (eventArgs?.Entity?.FindComponent<GroupEffectCubeUpdater>(false) != null &&
					configuration.Settings.GroupEffectRectangleState == GroupEffectRectangleState.IsResizeTool)
				{
					eventArgs = new EntitySelectionEventArgs(null, Vector3.One, 10000d);
				}

				SelectedTool.SelectEntity(eventArgs);
				highlightedEntity = eventArgs?.Entity;
			}

			IsAllowedToolToggled();
		}

		/// <summary>
		/// Occurs if the sequence item has changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ConfigurationEditorsSequenceEditorCurrentPictureChanged(object sender, EventArgs e)
		{
			// Assigns the item to the cube before highlighting, so the allowed-flag pass sees the
			// new item.
			var eventArgs = configuration.Settings.SequenceItem == null
				? new EntitySelectionEventArgs(null, Vector3.One, 10000d)
				: new EntitySelectionEventArgs(SequenceEffectCube.ToolEntity, Vector3.One, 10000d);

			SequenceEffectCube.SequenceItem = configuration.Settings.SequenceItem;

			UpdateEntityHighlighting(eventArgs);
		}

		/// <summary>
		/// Occurs if the scene tab has changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void ConfigurationEditorsCurrentTabChanged(object sender, EventArgs e)
		{
			// Runs first with toolsChanged set to true, which recomputes the flags for the new tab
			// and, when enabled, resets the SceneTool setting to Move.
			IsAllowedToolToggled(true);

			ISelection3DContext selectionManagerContext = configuration.Editors.Selection3DManager.Context;

			if (configuration.Settings.SceneTab.Equals(SceneTab.Setup))
			{
				// Points the selection manager's context at the context of the tool the setting
				// names; this happens only when a context is already set.
				if (selectionManagerContext != null)
				{
					switch (configuration.Settings.SceneTool)
					{
						case SceneTools.Move:
							if (selectionManagerContext != moveTool.Context)
							{
								configuration.Editors.Selection3DManager.Context = moveTool.Context;
							}
							break;

						case SceneTools.Rotate:
							if (selectionManagerContext != rotateTool.Context)
							{
								configuration.Editors.Selection3DManager.Context = rotateTool.Context;
							}
							break;

						case SceneTools.Scale:
							if (selectionManagerContext != resizeTool.Context)
							{
								configuration.Editors.Selection3DManager.Context = resizeTool.Context;
							}
							break;

						case SceneTools.AddFixture:
							if (selectionManagerContext != addFixtureTool.Context)
							{
								configuration.Editors.Selection3DManager.Context = addFixtureTool.Context;
							}
							break;

						case SceneTools.DeleteWire:
							if (selectionManagerContext != deleteWireTool.Context)
							{
								configuration.Editors.Selection3DManager.Context = deleteWireTool.Context;
							}
							break;

						case SceneTools.DrawWire:
							if (selectionManagerContext != drawWireTool.Context)
							{
								configuration.Editors.Selection3DManager.Context = drawWireTool.Context;
							}
							break;

						case SceneTools.MatrixCreate:
							if (selectionManagerContext != matrixCreateTool.Context)
							{
								configuration.Editors.Selection3DManager.Context = matrixCreateTool.Context;
							}
							break;

						default:
							break;
					}
				}

				// Reselects the current fixture selection in the tool, except when the group
				// effect frame is in move-tool state.
				if (selection3DManager.SelectedCount > 0 && configuration.Settings.GroupEffectRectangleState != GroupEffectRectangleState.IsMoveTool)
				{
					SelectedTool?.SelectEntity(selection3DManager.SelectedCount == 1
						? new EntitySelectionEventArgs(selection3DManager.SelectedEntities[0], Vector3.One, 10000d)
						: new EntitySelectionEventArgs(selection3DManager.FixtureSelectionEntity, Vector3.One, 10000d));
				}
			}
			else if (configuration.Settings.SceneTab.Equals(SceneTab.Content))
			{
				// Switching to Content drops the tool's fixture selection.
				if (SelectedTool?.SelectedEntity != null)
				{
					SelectedTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.Zero, 10000d));
				}
			}
		}

		#endregion Event selector methods

		#region Initmethods

		private void Init(EntityManager entityManager, Grid grid, SympholightCamera camera)
		{
			// Only 2D and 3D layouts are supported; any other dimension count throws before any
			// tool is created.
			switch (currentLayout.Dimensions)
			{
				case 2:
					xZAxes = Axes.Z;
					xYZAxes = Axes.XY;

					break;

				case 3:
					xZAxes = Axes.XZ;
					xYZAxes = Axes.XYZ;

					break;

				default:
					throw new NotSupportedException();
			}
			// Create Tools.
			MoveTool = new MoveTool(xZAxes, SympholightCamera.Instance.ControlBehavior, configuration, controlGizmo)
			{
				Camera3D = camera.Camera3D,
				Grid = grid
			};

			// The move and rotate tools are built here and their entities added; only their axis
			// child entities are registered with the selection manager, so those can be picked.
			entityManager.Add(MoveTool.CreateEntity());

			selection3DManager.AddToolAxes(MoveTool.ToolEntity.ChildEntities);

			RotateTool = new RotateTool(currentLayout, xYZAxes, SympholightCamera.Instance.ControlBehavior, configuration, controlGizmo)
			{
				Camera3D = camera.Camera3D,
				Grid = grid
			};
			entityManager.Add(RotateTool.CreateEntity());

			selection3DManager.AddToolAxes(RotateTool.ToolEntity.ChildEntities);

			// The resize tool needs the move and rotate tools, so it must be created after them.
			ResizeTool = new ResizeTool(currentLayout, configuration, MoveTool, RotateTool);
			entityManager.Add(ResizeTool.CreateToolEntity());

			// The wire, matrix and add-fixture tools come from the layout's Autofac scope, and no
			// entities are added for them here.
			DrawWireTool = configuration.Core.LayoutScope.Resolve<DrawWireTool>();

			DeleteWireTool = configuration.Core.LayoutScope.Resolve<DeleteWireTool>();

			MatrixCreateTool = configuration.Core.LayoutScope.Resolve<MatrixCreateTool>();

			AddFixtureTool = configuration.Core.LayoutScope.Resolve<AddFixtureTool>();

			// AddFixture and MatrixCreate fall through to the default, so the first selected tool
			// is MoveTool in those cases.
			switch (configuration.Settings.SceneTool)
			{
				case SceneTools.Rotate: SelectedTool = RotateTool; break;
				case SceneTools.Scale: SelectedTool = ResizeTool; break;
				case SceneTools.DrawWire: SelectedTool = DrawWireTool; break;
				case SceneTools.DeleteWire: SelectedTool = DeleteWireTool; break;
				default: SelectedTool = MoveTool; break;
			}

			// The cubes are created after SelectedTool is set because they may be selected in that
			// tool right away; each cube receives this manager.
			SequenceEffectCube = new SequenceEffectCube(configuration, this, currentLayout);
			entityManager.Add(SequenceEffectCube.CreateEntity());

			if (configuration.Settings.SequenceItem != null)
			{
				SequenceEffectCube.SequenceItem = configuration.Settings.SequenceItem;
				SelectedTool.SelectEntity(new EntitySelectionEventArgs(SequenceEffectCube.ToolEntity, Vector3.One, 10000d));
			}

			GroupEffectCube = new GroupEffectCube(configuration, this, currentLayout);
			entityManager.Add(GroupEffectCube.CreateEntity());

			// The group cube is selected only when the frame is editable and a group exists. When
			// a sequence item also exists, this selection replaces the one above.
			if (configuration.Settings.GroupEffectRectangleState == GroupEffectRectangleState.Editable && configuration.Settings.LayoutGroup != null)
			{
				GroupEffectCube.LayoutGroup = configuration.Settings.LayoutGroup;
				SelectedTool.SelectEntity(new EntitySelectionEventArgs(GroupEffectCube.ToolEntity, Vector3.One, 10000d));
			}
		}
		#endregion Init

		private void ConfigurationSettings_SceneToolChanged(object sender, EventArgs e)
		{
			// Keeps the old tool's selection arguments so the same entity can be handed to the new
			// tool.
			EntitySelectionEventArgs args = null;
			if (SelectedTool?.SelectedEntity != null)
			{
				args = SelectedTool.EntitySelectionEventArgs;

				// Release Tool in the SelectedTool so the Model won't be highlighted in the new tool
				SelectedTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.Zero, 10000d));
			}

			switch (configuration.Settings.SceneTool)
			{
				case SceneTools.Move:
					SelectedTool = MoveTool;
					break;

				case SceneTools.Rotate:
					SelectedTool = RotateTool;
					break;

				case SceneTools.Scale:
					SelectedTool = ResizeTool;
					break;

				case SceneTools.DrawWire:
					SelectedTool = DrawWireTool;
					break;

				case SceneTools.DeleteWire:
					SelectedTool = DeleteWireTool;
					break;

				case SceneTools.AddFixture:
					SelectedTool = AddFixtureTool;
					break;

				case SceneTools.MatrixCreate:
					SelectedTool = MatrixCreateTool;
					break;

				default:
					// An unrecognised tool value leaves no selected tool.
					SelectedTool = null;
					break;
			}

			// Select Model and Show Tool
			if (args != null)
			{
				// The saved entity may have been disposed while the tool was switching; in that
				// case it is not reselected.
				if (!args.Entity.IsDisposed)
				{
					SelectedTool?.SelectEntity(args);
				}
			}
		}

		#region Update Selections

		/// <summary>
		/// Recomputes which tools the canvas may offer from the tab, the selected element and the
		/// device type. Any current tool that becomes disallowed, or any call with toolsChanged,
		/// then switches the setting to Move.
		/// </summary>
		private void IsAllowedToolToggled(bool toolsChanged = false)
		{
			bool selectedToolReset = toolsChanged;

			// When disabled, every flag is set to true, so none of the checks further down can
			// trigger a reset.
			if (!isEnabled)
			{
				waveCanvasManager.MoveToolAllowed = true;
				waveCanvasManager.RotateToolAllowed = true;
				waveCanvasManager.ResizeToolAllowed = true;
				waveCanvasManager.DrawWireToolAllowed = true;
				waveCanvasManager.DeleteWireToolAllowed = true;

				waveCanvasManager.AddFixtureToolAllowed = true;
				waveCanvasManager.MatrixCreateToolAllowed = true;
			}
			else
			{
				bool isSequenceTool = false;
				bool MoveToolAllowed = true;
				bool resizeToolAllowed = true;
				bool rotateToolAllowed = true;

				Entity el = null;

				// Picks the element the tools act on. In Setup the order is an editable group
				// frame with a group, then one fixture, then the multi-selection entity. In
				// Content it is the sequence cube when it has an item.
				switch (configuration.Settings.SceneTab)
				{
					case SceneTab.Setup:
						if (configuration.Settings.GroupEffectRectangleState == GroupEffectRectangleState.Editable && GroupEffectCube.LayoutGroup != null)
						{
							el = GroupEffectCube.ToolEntity;
						}
						else if (selection3DManager.SelectedCount == 1)
						{
							el = selection3DManager.SelectedEntities[0];
						}
						else if (selection3DManager.SelectedCount > 1)
						{
							el = selection3DManager.FixtureSelectionEntity;
						}

						break;

					case SceneTab.Content:
						if (SequenceEffectCube.SequenceItem != null)
						{
							el = SequenceEffectCube.ToolEntity;
						}

						break;

					case SceneTab.Output:
						break;
				}

				if (el != null)
				{
					// A disposed element is treated the same as no element.
					if (el.IsDisposed)
					{
						el = null;
					}
				}

				highlightedEntity = el;

				if (el != null)
				{
					// Updaters are searched in order: layout element, then sequence cube, then
					// group cube. The first one found decides the rules below and sets the
					// rotation centre.
					SystemModelUpdater updater = el.FindComponent<LayoutElementUpdater>(false);

					if (updater == null)
					{
						updater = el.FindComponent<SequenceEffectCubeUpdater>(false);
					}

					if (updater == null)
					{
						updater = el.FindComponent<GroupEffectCubeUpdater>(false);
					}

					if (updater != null)
					{
						isSequenceTool = updater is SequenceEffectCubeUpdater;

						if (updater is GroupEffectCubeUpdater cube)
						{
							if (cube.LayoutGroup != null)
							{
								// An auto-sized group frame cannot be moved, rotated or resized.
								if (cube.LayoutGroup.IsEffectFrameAutoSize)
								{
									resizeToolAllowed = false;
									MoveToolAllowed = false;
									rotateToolAllowed = false;
								}
							}
						}
						RotationCenter = updater.Transform3D.Position;
					}
				}

				switch (configuration.Settings.SceneTab)
				{
					case SceneTab.Setup:
						// Same device-type rule as in the constructor.
						bool globalToolsAllowed = configuration.Settings.DeviceLibraryTree?.CurrentSystemDeviceType?.LayoutDescriptor != null;

						waveCanvasManager.MoveToolAllowed = MoveToolAllowed;
						waveCanvasManager.RotateToolAllowed = rotateToolAllowed;
						waveCanvasManager.ResizeToolAllowed = resizeToolAllowed;
						waveCanvasManager.DrawWireToolAllowed = true;
						waveCanvasManager.DeleteWireToolAllowed = true;

						waveCanvasManager.AddFixtureToolAllowed = globalToolsAllowed;
						waveCanvasManager.MatrixCreateToolAllowed = globalToolsAllowed;

						break;

					case SceneTab.Content:

						// Move, rotate and resize stay allowed when there is no element or the
						// element carries a sequence cube updater. An element without that updater
						// makes them disallowed, because highlightedEntity was just set to el.
						waveCanvasManager.MoveToolAllowed = isSequenceTool ? el != null : highlightedEntity == null;
						waveCanvasManager.RotateToolAllowed = isSequenceTool ? el != null : highlightedEntity == null;
						waveCanvasManager.ResizeToolAllowed = isSequenceTool ? el != null : highlightedEntity == null;
						waveCanvasManager.DrawWireToolAllowed = false;
						waveCanvasManager.DeleteWireToolAllowed = false;
						waveCanvasManager.AddFixtureToolAllowed = false;
						waveCanvasManager.MatrixCreateToolAllowed = false;
						break;

					case SceneTab.Output:
						waveCanvasManager.MoveToolAllowed = false;
						waveCanvasManager.RotateToolAllowed = false;
						waveCanvasManager.ResizeToolAllowed = false;
						waveCanvasManager.DrawWireToolAllowed = false;
						waveCanvasManager.DeleteWireToolAllowed = false;
						waveCanvasManager.AddFixtureToolAllowed = false;
						waveCanvasManager.MatrixCreateToolAllowed = false;
						break;
				}
			}

			// Each disallowed tool that the setting currently names clears its own selection and
			// requests a reset.
			if (!waveCanvasManager.MoveToolAllowed)
			{
				if (configuration.Settings.SceneTool.Equals(SceneTools.Move))
				{
					selectedToolReset = true;
					MoveTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.One, 10000d));
				}
			}

			if (!waveCanvasManager.RotateToolAllowed)
			{
				if (configuration.Settings.SceneTool.Equals(SceneTools.Rotate))
				{
					selectedToolReset = true;
					RotateTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.One, 10000d));
				}
			}

			if (!waveCanvasManager.ResizeToolAllowed)
			{
				if (configuration.Settings.SceneTool.Equals(SceneTools.Scale))
				{
					selectedToolReset = true;
					ResizeTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.One, 10000d));
				}
			}

			if (!waveCanvasManager.DrawWireToolAllowed)
			{
				if (configuration.Settings.SceneTool.Equals(SceneTools.DrawWire))
				{
					selectedToolReset = true;
					DrawWireTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.One, 10000d));
				}
			}

			if (!waveCanvasManager.DeleteWireToolAllowed)
			{
				if (configuration.Settings.SceneTool.Equals(SceneTools.DeleteWire))
				{
					selectedToolReset = true;
					DeleteWireTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.One, 10000d));
				}
			}

			if (!waveCanvasManager.AddFixtureToolAllowed)
			{
				if (configuration.Settings.SceneTool.Equals(SceneTools.AddFixture))
				{
					selectedToolReset = true;
					// Disallowed fixture adding and matrix creation clear the move tool's
					// selection, not their own.
					MoveTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.One, 10000d));
				}
			}

			if (!waveCanvasManager.MatrixCreateToolAllowed)
			{
				if (configuration.Settings.SceneTool.Equals(SceneTools.MatrixCreate))
				{
					selectedToolReset = true;
					MoveTool.SelectEntity(new EntitySelectionEventArgs(null, Vector3.One, 10000d));
				}
			}

			// Example: in the Output tab with Rotate set, RotateToolAllowed is false, so the
			// rotate tool is cleared, the setting becomes Move, and MoveTool receives
			// highlightedEntity, which is null there.
			if (selectedToolReset && isEnabled)
			{
				configuration.Settings.SceneTool = SceneTools.Move;
				MoveTool.SelectEntity(new EntitySelectionEventArgs(highlightedEntity, Vector3.One, 10000d));
			}
		}
		#endregion
		#endregion PrivateMethods
	}
}
