/*
 * Sorts a mixed list of selected objects into separate observable selections for the controller
 * tree, the show tree, the 3D layout view, the DALI live devices and the property grid. Callers on
 * any thread go through UpdateSelectionThreadSafe, which marshals onto the dispatcher captured at
 * construction, and then ApplySelection distributes the items. For layout elements,
 * CreateFixtureSelectionObject builds one property-grid object whose concrete type is chosen from
 * the first selected element. The DALI selection's live devices have their device notification
 * switched to match IdentifyControllersMode whenever that mode or the selection changes. After
 * Dispose, selection updates are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Torverex.Base;
using Torverex.Base.Collections;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Sympholight.EDmx;
using Torverex.VideoInput.Contracts;
using Sympholight.Commands;
using Sympholight.Editor;
using Sympholight.Interfaces;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.PropertyEditor.LayoutModel;
using MelleVio;
using Sympholight.Wave3D.LayoutLayers;
using SympholightCore.DaliSL;
using WaveEngine.Components.Graphics3D;
namespace Sympholight
{
	public sealed partial class SelectionManager : ISelectionManager, IDisposable
	{
		/// <summary>
		/// Delegate type used to pass UpdateSelection, with its list argument, to Dispatcher.Invoke
		/// and BeginInvoke.
		/// </summary>
		private delegate void UpdateSelectionDelegate(IList<object> newSelectionList);
		private delegate void SimpleDelegate();

		private readonly ICommandManager m_commandManager;
		private readonly CommandManager.FocusDelegate m_focus;
		private readonly LayoutEditor m_layoutEditor;

		private readonly ObservableRangeCollection<object> m_propertyGridSelection = new ObservableRangeCollection<object>();
		private readonly ObservableRangeCollection<object> m_showTreeSelection = new ObservableRangeCollection<object>();
		private readonly ObservableRangeCollection<object> m_controllerTreeSelection = new ObservableRangeCollection<object>();
		/// <summary>
		/// Each entry pairs an element with its index in the current layout's Elements list;
		/// m_control3DSelectionIndices holds the same indices in the same order, and ApplySelection
		/// replaces both together.
		/// </summary>
		private readonly ObservableRangeCollection<Tuple<int, LayoutElement>> m_control3DSelection = new ObservableRangeCollection<Tuple<int, LayoutElement>>();
		private readonly ObservableRangeCollection<int> m_control3DSelectionIndices = new ObservableRangeCollection<int>();
		private readonly ObservableRangeCollection<RdmModelElementId> m_rdmSelection = new ObservableRangeCollection<RdmModelElementId>();
		private readonly ObservableRangeCollection<object> m_daliSelection = new ObservableRangeCollection<object>();

		/// <summary>
		/// Captured from the constructing thread, so UpdateSelectionThreadSafe marshals onto the
		/// thread that created this manager.
		/// </summary>
		private readonly Dispatcher m_dispatcher;

		/// <summary>
		/// Read on every selection-object build; if it or its Editors is null, the selection object
		/// receives a null scene tool manager.
		/// </summary>
		public IWaveCanvasConfiguration DefaultWaveCanvasConfiguration;
		/// <summary>
		/// Desired IsDeviceNotificationEnabled value for every live device in the DALI selection.
		/// </summary>
		private bool m_identifyControllersMode;
		private readonly RdmModelManager m_rdmModelManager;


		/// <summary>
		/// Once set, AddSelection and ApplySelection return without touching any collection.
		/// </summary>
		private bool m_wasDisposed;
		private bool m_isNewManager;
		/// <summary>
		/// Replaced only by CreateFixtureSelectionObject, which disposes the previous object first.
		/// </summary>
		private FixtureSelectionObject m_currentFixtureSelectionObject;
		private readonly ExternalDaliManager m_daliManager;
		private ILayoutLayerManager m_layoutLayerManager;

		public SelectionManager(ICommandManager commandManager, CommandManager.FocusDelegate focus, LayoutEditor layoutEditor, ExternalDaliManager daliManager, RdmModelManager rdmModelManager)
		{
			m_commandManager = commandManager;
			m_focus = focus;
			m_layoutEditor = layoutEditor;
			m_daliManager = daliManager;
			m_rdmModelManager = rdmModelManager;
			m_dispatcher = Dispatcher.CurrentDispatcher;
		}


		public void Dispose()
		{
			Dispose(disposeFromDisposeMethod: true);
		}

		/// <summary>
		/// Only marks the manager as disposed; later calls find the flag set and do nothing.
		/// </summary>
		private void Dispose(bool disposeFromDisposeMethod)
		{
			if (!m_wasDisposed)
			{
				m_wasDisposed = true;
			}
		}

		public FixtureSelectionObject FixtureSelectionObject
		{
			get
			{
				return m_currentFixtureSelectionObject;
			}

			private set
			{
				m_currentFixtureSelectionObject = value;
			}
		}

		public ILayoutLayerManager LayoutLayerManager
		{
			get
			{
				return m_layoutLayerManager;
			}

			set
			{
				m_layoutLayerManager = value;
			}
		}

		public ObservableCollection<object> PropertyGridSelection => m_propertyGridSelection;

		public ObservableCollection<object> ShowTreeSelection => m_showTreeSelection;

		public ObservableCollection<object> ControllerTreeSelection => m_controllerTreeSelection;

		public ObservableCollection<Tuple<int, LayoutElement>> Control3DSelection => m_control3DSelection;

		/// <summary>
		/// Shows the given objects in the property grid in place of the current selection; null
		/// clears the property grid.
		/// </summary>
		public void SetPropertyGridProvider(object[] data)
		{
			// A null argument becomes an empty array, so ReplaceRange empties the grid instead of
			// receiving null.
			m_propertyGridSelection.ReplaceRange(data ?? new object[0]);
		}

		public void RefreshControl3DSelection()
		{
			m_control3DSelection.BeginUpdate();
			m_control3DSelection.EndUpdate();
		}

		public ObservableCollection<int> Control3DSelectionIndices => m_control3DSelectionIndices;

		public ObservableCollection<object> DaliSelection => m_daliSelection;

		public ObservableCollection<RdmModelElementId> RdmSelection => m_rdmSelection;

		/// <summary>
		/// Adds the RDM elements among the items (their model element ids) to the RDM selection;
		/// ids already selected are not added twice, other items are ignored.
		/// </summary>
		public void AddSelection(IList<object> newSelectionItems)
		{
			if (m_wasDisposed)
			{
				return;
			}
			// ToList runs the Contains filter before AddRange changes the collection. Example:
			// input [a, b, a, "x"] with a already selected gives Distinct [a, b], and the filter
			// leaves [b].
			m_rdmSelection.AddRange(newSelectionItems.OfType<RdmModelElementId>().Distinct().Where(id => !m_rdmSelection.Contains(id)).ToList());
		}

		public bool IdentifyControllersMode
		{
			get
			{
				return m_identifyControllersMode;
			}
			set
			{
				// The new mode is pushed immediately to the current DALI selection; items that are
				// not ILiveDevice are skipped, and a device is written only if its value differs.
				m_identifyControllersMode = value;
				for (int i = 0; i < m_daliSelection.Count; i++)
				{
					if (m_daliSelection[i] is ILiveDevice id && id.IsDeviceNotificationEnabled != m_identifyControllersMode)
					{
						id.IsDeviceNotificationEnabled = m_identifyControllersMode;
					}
				}
            }
		}

		public Layout SelectedLayout => m_layoutEditor.CurrentLayout;

		public void UpdateSelectionThreadSafe(IList<object> newSelectionList, bool updateSynchronous = false)
		{
			// Runs directly only when the caller is already on the dispatcher thread and asks for
			// a synchronous update; an asynchronous request is always queued, even from that
			// thread, so the selection changes after the caller returns.
			if (m_dispatcher.CheckAccess() && updateSynchronous)
			{
				UpdateSelection(newSelectionList);
			}
			else
			{
				if (updateSynchronous)
				{
					// Invoke blocks the calling thread until UpdateSelection has finished on the
					// dispatcher thread.
					m_dispatcher.Invoke(new UpdateSelectionDelegate(UpdateSelection), newSelectionList);
				}
				else
				{
					m_dispatcher.BeginInvoke(new UpdateSelectionDelegate(UpdateSelection), newSelectionList);
				}
			}
		}


		public void UpdateSelection(IList<object> newSelectionList)
		{
			ApplySelection(newSelectionList);
		}

		/// <summary>
		/// Sorts the new selection into the editors' selections: managed devices go to the
		/// controller tree (their live devices to the DALI selection, which follows the identify
		/// mode), layout elements of the current layout to the 3D selection, whose fixture object
		/// the property grid then shows; anything else goes to the show tree and the property grid.
		/// </summary>
		private void ApplySelection(IList<object> newSelectionList)
		{
			if (m_wasDisposed)
			{
				return;
			}
			Layout layout = SelectedLayout;
			var controllers = new List<object>();
			var liveDevices = new List<object>();
			var elements = new List<Tuple<int, LayoutElement>>();
			var others = new List<object>();
			foreach (object item in newSelectionList ?? new object[0])
			{
				// Index is -1 for a non-element, when there is no current layout, or for an
				// element not found in this layout; such an element then falls through the later
				// checks and, unless it is a managed device, lands in the show tree.
				int index = item is LayoutElement element && layout != null ? layout.Elements.IndexOf(element) : -1;
				if (index >= 0)
				{
					elements.Add(Tuple.Create(index, (LayoutElement)item));
				}
				else if (item is IManagedDevice device)
				{
					controllers.Add(device);
					// A managed device without a live device still goes to the controller tree but
					// not to the DALI selection.
					if (device.LiveDevice != null)
					{
						liveDevices.Add(device.LiveDevice);
					}
				}
				else if (item != null)
				{
					// Null items are dropped from every selection.
					others.Add(item);
				}
			}
			// Notifications are first switched off on the outgoing DALI selection, then switched
			// on again per the mode for the incoming one; without the first step, a device that
			// leaves the selection would keep its notification on.
			DisableDeviceNotifications();
			m_daliSelection.ReplaceRange(liveDevices);
			foreach (object item in liveDevices)
			{
				UpdateDeviceNotification(item);
			}
			m_controllerTreeSelection.ReplaceRange(controllers);
			m_showTreeSelection.ReplaceRange(others);
			// The index list is replaced while the 3D selection's update is still open, so both
			// hold the same elements by the time EndUpdate runs.
			m_control3DSelection.BeginUpdate();
			m_control3DSelection.ReplaceRange(elements);
			m_control3DSelectionIndices.ReplaceRange(elements.Select(e => e.Item1));
			m_control3DSelection.EndUpdate();
			// With no current layout, CreateFixtureSelectionObject is not called, so the previous
			// FixtureSelectionObject is neither disposed nor replaced.
			FixtureSelectionObject fixtureObject = layout != null ? CreateFixtureSelectionObject(elements.Select(e => e.Item1).ToList(), layout, null, false) : null;
			// Example: one layout item plus a managed device gives a grid showing only the fixture
			// object; a managed device plus a string, with no elements, gives the grid [device,
			// string].
			SetPropertyGridProvider(fixtureObject != null ? new object[] { fixtureObject } : controllers.Concat(others).ToArray());
		}

		/// <summary>
		/// The concrete type is chosen from the first index only, and every index is passed on to
		/// the new object. ApplySelection always passes a null group and false.
		/// </summary>
		private FixtureSelectionObject CreateFixtureSelectionObject(List<int> listOfSelectedIndices, Layout currentLayout, LayoutGroup selectedGroup, bool newSelectionList)
		{
			// The old object is disposed before the empty check. On an empty selection the
			// property is cleared before returning.
			FixtureSelectionObject?.Dispose();
			FixtureSelectionObject newObject = null;
			if (listOfSelectedIndices.Count == 0)
			{
				FixtureSelectionObject = null;
				return null;
			}
			// Precondition: every index must be valid in currentLayout.Elements.
			LayoutElement selectedLayoutElement = currentLayout.Elements[listOfSelectedIndices[0]];

			if (selectedLayoutElement is LayoutItem item)
            {
				// The type tests run in this order and the first match wins; only the DALI
				// variants receive the DALI manager.
				if (DaliBallastType.IsDaliBallastDeviceType(item.Device.Type))
				{
					newObject = new DaliBallastSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliOsmInputTypes.IsDaliOsmInputButtonDeviceType(item.Device.Type))
				{
					newObject = new DaliOsmInputButtonSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliOsmInputTypes.IsDaliOsmInputLightSensorDeviceType(item.Device.Type))
				{
					newObject = new DaliOsmInputLightSensorSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliOsmInputTypes.IsDaliOsmInputPirDeviceType(item.Device.Type))
				{
					newObject = new DaliOsmInputPirSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliStdInputTypes.IsDaliStdInputDeviceDeviceType(item.Device.Type))
				{
					newObject = new DaliStdInputDeviceSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliStdInputTypes.IsDaliStdInputGenericDeviceType(item.Device.Type))
				{
					newObject = new DaliStdInputGenericSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliStdInputTypes.IsDaliStdInputLightSensorDeviceType(item.Device.Type))
				{
					newObject = new DaliStdInputLightSensorSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliStdInputTypes.IsDaliStdInputOccupancySensorDeviceType(item.Device.Type))
				{
					newObject = new DaliStdInputOccupancySensorSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliStdInputTypes.IsDaliStdInputPushButtonDeviceType(item.Device.Type))
				{
					newObject = new DaliStdInputPushButtonSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else if (DaliStdInputTypes.IsDaliStdInputAbsoluteDeviceType(item.Device.Type))
				{
					newObject = new DaliStdInputAbsoluteSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, m_daliManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
				else
				{
					// Any layout item whose device type matches none of the DALI tests gets the
					// plain fixture object.
					newObject = new FixtureSelectionObject(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, selectedGroup);
                }
			}
			else if (selectedLayoutElement is LayoutLabel label)
			{
				// Label and image objects receive the element itself in place of the selected
				// group.
				newObject = new FixtureSelectionObjectLabel(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, label);
			}
			else if (selectedLayoutElement is LayoutImage image)
			{
				newObject = new FixtureSelectionObjectImage(currentLayout, listOfSelectedIndices, newSelectionList, m_commandManager, DefaultWaveCanvasConfiguration?.Editors?.SceneToolManager, m_focus, image);
			}
			// For an element that is none of item, label or image, newObject is still null, so the
			// property is cleared and null is returned.
			FixtureSelectionObject = newObject;
			return newObject;
		}

		/// <summary>
		/// Switches the notification off on every live device in the current DALI selection,
		/// regardless of the identify mode.
		/// </summary>
		private void DisableDeviceNotifications()
		{
			for (int i = 0; i < m_daliSelection.Count; i++)
			{
				if (m_daliSelection[i] is ILiveDevice id)
				{
					id.IsDeviceNotificationEnabled = false;
				}
			}
		}

		/// <summary>
		/// Writes only when the value differs from the mode, so unchanged devices get no
		/// assignment.
		/// </summary>
		private void UpdateDeviceNotification(object item)
		{
			if (item is ILiveDevice id && id.IsDeviceNotificationEnabled != m_identifyControllersMode)
			{
				id.IsDeviceNotificationEnabled = m_identifyControllersMode;
			}
		}
	}
}
