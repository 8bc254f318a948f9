/*
 * Code-behind for a scene editor window that links a scene model manager, a preview player and a
 * selection manager. Initialize stores these collaborators and subscribes to the manager's scene
 * changes and to the 3D selection collection. The selection, color and command handlers and
 * Dispose use those fields without null checks, so Initialize must run first. Selection flows both
 * ways between the 3D view and the scene view model, and the _restoreSelections flag keeps each
 * update from echoing back to its source. Routed commands pass revert, apply, create and offline
 * playback to the manager and copy and paste to the copy helper, while color changes and focus
 * start preview playback when nothing is playing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.ColorSelection;
using Torverex.Base.Collections;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.Common.Utils;
using Sympholight.ContentTab.Scenes.SceneEditorControl;
using SympholightCore.Arrangement;

namespace Sympholight.ContentTab.Scenes
{
	/// <summary>
	/// Interaction logic for SceneEditorWindow.xaml
	/// </summary>
	public partial class SceneEditorWindow : IDisposable
	{
		/// <summary>
		/// Bindable scene name that defaults to an empty string; only this class can set it,
		/// through the private setter of SceneName.
		/// </summary>
		public static readonly DependencyProperty SceneNameProperty = DependencyProperty.Register(
			"SceneName", typeof(string), typeof(SceneEditorWindow), new FrameworkPropertyMetadata(String.Empty));

		/// <summary>
		/// Scene model taken from the manager in Initialize; color changes and focus play its Scene
		/// through the preview player.
		/// </summary>
		private SceneModelBase _scene;
		private PreviewPlayer _previewPlayer;
		/// <summary>
		/// Manager passed to Initialize; it supplies the current scene model and receives revert,
		/// apply, create and offline playback requests.
		/// </summary>
		private SceneModelManager _sceneEditor;
		private SceneViewModel _sceneViewModel;
		private SceneCopyPaste _sceneValuesCopier;
		/// <summary>
		/// Reentrancy guard that is true while this class pushes a selection into one side, so the
		/// collection-changed event this raises on the other side is ignored instead of bouncing
		/// back.
		/// </summary>
		private Boolean _restoreSelections;
		/// <summary>
		/// Function class shared by all selected 3D layout items, recomputed on each 3D selection
		/// change; null when the selection is empty, mixed or not addable, which disables scene
		/// creation.
		/// </summary>
		private IDeviceFunctionClass _selectedFunctionClass;
		private bool _isDisposed;
		private readonly ObservableRangeCollection<Guid> _highlightDevices = new ObservableRangeCollection<Guid>();

		/// <summary>
		/// Initializes a new instance of the <see cref="SceneEditorWindow"/> class.
		/// </summary>
		public SceneEditorWindow()
		{
			this.InitializeComponent();
			// handledEventsToo is true, so focus events that child controls already handled still
			// reach SceneWindowGotFocus and can start preview playback.
			AddHandler(
				GotFocusEvent,
				new RoutedEventHandler(SceneWindowGotFocus), true
				);
			IsVisibleChanged += OnIsVisibleChanged;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion

		/// <summary>
		/// The unsubscribe steps run at most once, because _isDisposed is set on the first call
		/// even when disposing is false.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_isDisposed)
			{
				if (disposing)
				{
					_sceneValuesCopier.Dispose();
					// Detaching both event sources stops the manager and the selection manager
					// from calling into this window after disposal.
					_sceneEditor.SceneChanged -= this.SelectedSceneChanged;
					SelectionManager.Control3DSelection.CollectionChanged -= Control3DSelectionOnCollectionChanged;
					IsVisibleChanged -= OnIsVisibleChanged;
				}

				_isDisposed = true;
			}
		}

		public ObservableRangeCollection<Guid> HighlightDevices
		{
			get { return _highlightDevices; }
		}

		public string SceneName
		{
			get { return (string)GetValue(SceneNameProperty); }
			private set { SetValue(SceneNameProperty, value); }
		}

		internal SelectionManager SelectionManager { get; private set; }

		#region Global UI Events

		/// <summary>
		/// Call once before the window is used: it stores the collaborators, subscribes to their
		/// events and builds the copy helper from the same manager.
		/// </summary>
		internal void Initialize(SceneModelManager sceneEditorViewModel,
								 PreviewPlayer previewPlayer,
								 SelectionManager selectionManager,
								 ICommandManager commandManager,
								 ISystemModel systemModel)
		{
			_sceneEditor = sceneEditorViewModel;
			_sceneEditor.SceneChanged += this.SelectedSceneChanged;
			SelectionManager = selectionManager;
			SelectionManager.Control3DSelection.CollectionChanged += Control3DSelectionOnCollectionChanged;
			_previewPlayer = previewPlayer;

			_sceneValuesCopier = new SceneCopyPaste(_sceneEditor, commandManager, systemModel);
			_commandManager = commandManager;

			// If the manager has no scene model yet, _scene keeps its previous value.
			if (_sceneEditor.SceneModel != null)
			{
				_scene = _sceneEditor.SceneModel;
			}
		}

		/// <summary>
		/// When the window becomes visible, the manager re-selects the layout group of the current
		/// scene; hiding the window, or a scene without a group, does nothing.
		/// </summary>
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			bool? visible = e.NewValue as bool?;
			LayoutGroup selectedGroup = _sceneEditor?.SceneModel?.Group;

			if (visible.HasValue && visible.Value && selectedGroup != null)
			{
				_sceneEditor.LayoutGroupSelected(selectedGroup);
			}
		}

		/// <summary>
		/// Pushes the view model's device selection into the 3D view: a system device is selected
		/// directly, and a device function through the device that owns its bus interface. The
		/// HashSet drops duplicates, so two functions of one device give one entry.
		/// </summary>
		private void SceneSelectedDevicesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_restoreSelections == false)
			{
				HashSet<object> itemsToSelect = new HashSet<object>();
				foreach (var selectedDevice in _sceneViewModel.SelectedDevices)
				{
					if (selectedDevice.Key is SystemDevice)
					{
						itemsToSelect.Add(selectedDevice.Key);
					}

					IDeviceFunction function = selectedDevice.Key as IDeviceFunction;
					if (function != null)
					{
						itemsToSelect.Add(function.BusInterface.Device);
					}
				}

				// Set around UpdateSelection so that Control3DSelectionOnCollectionChanged, raised
				// by this update, does not write the selection back to the view model.
				_restoreSelections = true;
				SelectionManager.UpdateSelection(new List<object>(itemsToSelect));
				_restoreSelections = false;
			}
		}

		private void HandleSceneVMPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SelectedScene")
			{
				SceneName = _sceneViewModel.Name;
			}
		}


		/// <summary>
		/// Reverse direction: copies the 3D selection into the view model, then recomputes the
		/// single function class that decides whether a scene can be created.
		/// </summary>
		private void Control3DSelectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_restoreSelections == false)
			{
				_restoreSelections = true;
				_sceneViewModel?.SelectDevices(SelectionManager.Control3DSelection);

				_selectedFunctionClass = GetSelectedSingleFunctionClass();
				_restoreSelections = false;
			}
		}

		/// <summary>
		/// Returns the "LightSource" function class only when every selected layout item shares the
		/// same instance, compared by reference, and the manager accepts it. Example: two items of
		/// class A give A; A and B give null; a selection without any LayoutItem gives null.
		/// </summary>
		private IDeviceFunctionClass GetSelectedSingleFunctionClass()
		{
			ObservableCollection<Tuple<int, LayoutElement>> current3DSelections = SelectionManager.Control3DSelection;

			if (current3DSelections.Count == 0)
			{
				return null;
			}

			IDeviceFunctionClass selectedFunctionClass = null;
			foreach (Tuple<int, LayoutElement> selection in current3DSelections)
			{
				LayoutItem item = selection.Item2 as LayoutItem;

				if (item != null)
				{
					var candidate = item.Device.Type.ConnectedFunctionClasses["LightSource"];

					if (selectedFunctionClass == null)
					{
						selectedFunctionClass = candidate;

						// Addability is checked only for the first candidate, because every later
						// item must match that one by reference.
						if (_sceneEditor.IsGroupAddableToScene(selectedFunctionClass) == false)
						{
							return null;
						}

						continue;
					}

					if (!ReferenceEquals(selectedFunctionClass, candidate))
					{
						return null;
					}
				}
			}

			return selectedFunctionClass;
		}

		#endregion

		/// <summary>
		/// The picker is 420 wide when expand is true and 390 otherwise.
		/// </summary>
		private void ToggleEditSceneControls(bool expand)
		{

			ColorPicker.Width = expand ? 420 : 390;
		}

		/// <summary>
		/// Converts the picked color, hands it to the view model and, if nothing is playing, starts
		/// the current scene so the change is output at once.
		/// </summary>
		private void ColorPickerSelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
		{
			ProPhotoColor updatedColor = ProPhotoHelper.FromColor(e.NewValue);

			_sceneViewModel?.SetColor(updatedColor);

			//Force output when valid scene to play is present
			if (!_previewPlayer.IsScenePlaying && _scene?.Scene != null)
			{
				_previewPlayer.PlayScene(_scene.Scene);
			}
		}

		//#######################################
		//## Handle Commands Executed from View #
		//#######################################
		#region UI Command Handling

		private void ExecutedResetScene(object sender, ExecutedRoutedEventArgs e)
		{
			_sceneEditor.RevertSceneChanges();
		}

		private void ExecutedSaveScene(object sender, ExecutedRoutedEventArgs e)
		{
			_sceneEditor.ApplySceneChanges();
		}

		private void ExecutedShowColorPicker(object sender, ExecutedRoutedEventArgs e)
		{
			// A checkbox in the undetermined (null) state counts as checked.
			bool editColor = _showColorPicker.IsChecked.GetValueOrDefault(true);
			ToggleEditSceneControls(editColor);
		}

		private void ExecutedChangeSceneName(object sender, ExecutedRoutedEventArgs e)
		{
			_sceneViewModel.Name = (string)e.Parameter;
		}

		private void ShowAllButtonClick(object sender, RoutedEventArgs e)
		{
			_sceneViewModel?.ShowAll();
		}

		// Create Scene
		private void CanExecuteCreateScene(object sender, CanExecuteRoutedEventArgs e)
		{
			// A group scene model blocks creation even when the selection has a valid function
			// class.
			e.CanExecute = _selectedFunctionClass != null && _sceneEditor.IsGroupAddableToScene(_selectedFunctionClass) && !(_sceneEditor.SceneModel is GroupSceneModel);
		}

		private void ExecutedCreateScene(object sender, ExecutedRoutedEventArgs e)
		{
			// Repeats the CanExecute test because the command can be executed without it being
			// checked first.
			if (_selectedFunctionClass != null && _sceneEditor.IsGroupAddableToScene(_selectedFunctionClass) && !(_sceneEditor.SceneModel is GroupSceneModel))
			{
				List<LayoutItem> layoutItems = new List<LayoutItem>();

				// Only LayoutItem elements are passed on; other layout elements in the selection
				// are skipped.
				foreach (Tuple<int, LayoutElement> item in SelectionManager.Control3DSelection)
				{
					LayoutItem layout = item.Item2 as LayoutItem;

					if (layout != null)
					{
						layoutItems.Add(layout);
					}
				}

				_sceneEditor.AddSceneForLayoutItems(layoutItems.ToArray());
			}
		}

		#endregion

		private void HandleSceneNameTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Commits the typed name on focus loss by going through the ChangeSceneName command,
			// so its CanExecute rules apply.
			if (SceneEditorCommands.ChangeSceneName.CanExecute(_sceneNameTextBox.Text, sender as IInputElement))
			{
				SceneEditorCommands.ChangeSceneName.Execute(_sceneNameTextBox.Text, _sceneNameTextBox);
			}
		}

		private void ExecuteCopyValuesCommand(object sender, ExecutedRoutedEventArgs e)
		{
			_sceneValuesCopier.Copy();
		}

		private void ExecutePasteCommand(object sender, ExecutedRoutedEventArgs e)
		{
			_sceneValuesCopier.Paste();
		}

		//Forward LivePreview Scene changes to model
		private void SceneEditorViewLivePreviewSceneChanged(object sender, ValueEventArgs<Int32> sceneNo)
		{
			//Forward valid DMX Scene
			if (sceneNo.Value >= 0 && sceneNo.Value <= 255)
			{
				// Only 0 to 255 fit the byte cast; values such as -1 or 256 are dropped instead of
				// wrapping.
				_sceneEditor.PlayOfflineScene((Byte)sceneNo.Value);
			}
		}

		private void SceneWindowGotFocus(object sender, RoutedEventArgs e)
		{
			if (_previewPlayer != null && !_previewPlayer.IsScenePlaying)
			{
				// If no scene was captured, null is passed as the scene.
				_previewPlayer.PlayScene(_scene?.Scene);
			}
		}
	}
}
