using System.Windows.Controls;
using System.Windows.Threading;
using Sympholight.Commands;

namespace A
{
	/// <summary>
	/// A class that takes care of setting the focus to the correct ribbon tab
	/// </summary>
	sealed class RibbonTabSwitcher
	{
		#region Member Variables
		private static RibbonTabSwitcher instance;
		private readonly Dispatcher dispatcher;

		private readonly TabItem setupTab;
		private readonly TabItem contentTab;
		private readonly TabItem workflowTab;
		private readonly TabItem workflowSimulationTab;
		private readonly TabItem effectsTab;

		/// <summary>
		/// Held in static fields so callers always receive the same delegate instances, which stay
		/// valid even before a switcher is constructed.
		/// </summary>
		private static readonly CommandManager.FocusDelegate focusSetupDelegate = SelectSetupTab;
		private static readonly CommandManager.FocusDelegate focusContentDelegate = SelectContentTab;
		private static readonly CommandManager.FocusDelegate focusWorkflowDesignerDelegate = SelectWorkflowDesignerTab;
		private static readonly CommandManager.FocusDelegate focusGuiEditorDelegate = SelectGuiEditorTab;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// Pass the child of each ribbon tab
		/// </summary>
		/// <param name="rSetupTab">Ribbon tab item for device setup</param>
		/// <param name="rContentTab">Ribbon tab item for content</param>
		/// <param name="rWorkflowTab">Ribbon tab item for worflow</param>
		/// <param name="rWorkflowSimulationTab">Ribbon tab item for the worflow simulator</param>
		/// <param name="rEffectsTab">Ribbon tab item for the GUI Editor</param>
		public RibbonTabSwitcher(TabItem rSetupTab, TabItem rContentTab, TabItem rWorkflowTab, TabItem rWorkflowSimulationTab, TabItem rEffectsTab)
		{
			setupTab = rSetupTab;
			contentTab = rContentTab;
			workflowTab = rWorkflowTab;
			workflowSimulationTab = rWorkflowSimulationTab;
			effectsTab = rEffectsTab;
			// Captured at construction, so the switcher must be created on the UI thread that owns
			// the tabs.
			dispatcher = Dispatcher.CurrentDispatcher;
			// The last constructed switcher replaces any earlier one; the static focus delegates
			// always act on this instance and do nothing before any switcher exists.
			instance = this;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Get the delegate for switching to the setup tab
		/// </summary>
		public static CommandManager.FocusDelegate FocusSetup
		{
			get
			{
				return focusSetupDelegate;
			}
		}

		/// <summary>
		/// Get the delegate for switching to the content tab
		/// </summary>
		public static CommandManager.FocusDelegate FocusContent
		{
			get
			{
				return focusContentDelegate;
			}
		}

		/// <summary>
		/// Get the delegate for switching to the workflow tab
		/// </summary>
		public static CommandManager.FocusDelegate FocusWorkflowDesigner
		{
			get
			{
				return focusWorkflowDesignerDelegate;
			}
		}

		/// <summary>
		/// Get the delegate for switching to the gui editor tab
		/// </summary>
		public static CommandManager.FocusDelegate FocusGuiEditor
		{
			get
			{
				return focusGuiEditorDelegate;
			}
		}
		#endregion

		#region Implements
		/// <summary>
		/// Switch ribbon tabs
		/// </summary>
		private static void SelectSetupTab()
		{
			if (instance != null)
			{
				// Selecting a tab item touches UI state, which only the dispatcher's thread may
				// change.
				if (instance.dispatcher.CheckAccess())
				{
					instance.setupTab.IsSelected = OF.IQ(6126) != 0;
				}
				else
				{
					// Called from another thread, this re-enters the same method synchronously on
					// the UI thread, where CheckAccess then succeeds; the caller blocks until the
					// tab is selected.
					instance.dispatcher.Invoke(FocusSetup);
				}
			}
		}

		/// <summary>
		/// Switch ribbon tabs
		/// </summary>
		private static void SelectContentTab()
		{
			if (instance != null)
			{
				if (instance.dispatcher.CheckAccess())
				{
					instance.contentTab.IsSelected = OF.IQ(6130) != 0;
				}
				else
				{
					instance.dispatcher.Invoke(FocusContent);
				}
			}
		}

		/// <summary>
		/// Switch ribbon tabs
		/// </summary>
		private static void SelectWorkflowDesignerTab()
		{
			if (instance != null)
			{
				if (instance.dispatcher.CheckAccess())
				{
					// Both the workflow tab and its simulation child tab are set, so the designer
					// opens on the simulation page.
					instance.workflowTab.IsSelected = OF.IQ(6134) != 0;
					instance.workflowSimulationTab.IsSelected = OF.IQ(6138) != 0;
				}
				else
				{
					instance.dispatcher.Invoke(FocusWorkflowDesigner);
				}
			}
		}

		/// <summary>
		/// Switch ribbon tabs
		/// </summary>
		private static void SelectGuiEditorTab()
		{
			if (instance != null)
			{
				if (instance.dispatcher.CheckAccess())
				{
					// The editor lives under the workflow tab, so the parent is selected before
					// its effects child.
					instance.workflowTab.IsSelected = OF.IQ(6142) != 0;
					instance.effectsTab.IsSelected = OF.IQ(6146) != 0;
				}
				else
				{
					instance.dispatcher.Invoke(FocusGuiEditor);
				}
			}
		}
		#endregion
	}
}
