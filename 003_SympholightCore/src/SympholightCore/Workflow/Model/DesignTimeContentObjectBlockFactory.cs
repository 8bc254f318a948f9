using System;
using Torverex.Base;
using Torverex.Base.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;
namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Serves as a base class for all workflow block factories that create blocks based on
    /// a <see cref="DesignTimeContentObject" />. A subclass can be use to create various blocks
    /// for different content classes and adjust the factory to the needs of the content class
    /// without requiring to re-implement all the core functionality.
    /// 
    /// The factory itself is just that: a factory. Its subclasses must ensure they actually
    /// find their assigned content classes and create blocks out of them.
    /// </summary>
    internal abstract class DesignTimeContentObjectBlockFactory : DesignTimeBlockFactory, IDisposable
    {
        #region Properties

        /// <summary>
        /// Indicates that the blocks created by this factory are instance blocks.
        /// </summary>
        public override Boolean CreatesInstanceBasedBlocks { get { return true; } }

        #endregion

        #region Fields

        /// <summary>
        /// Kept for subclasses; this class itself never reads it, and the constructor stores it
        /// without a null check.
        /// </summary>
        protected readonly DesignTimeContent designTimeContent;
		private readonly DesignTimeObjectModelTracker designTimeContentChangeMonitor;
		#endregion Fields

        #region Methods

        /// <summary>
        /// Instantiates the factory, hooks up to content change monitoring and
        /// creates <see cref="IDesignTimeBlock">workflow blocks</see> for content
        /// objects that match a given content class.
        /// </summary>
        /// <param name="cbBlock">The content block that was created with this factory.</param>
        /// <param name="contentClass">
        /// The content class of content objects to create blocks for.
        /// </param>
        /// <param name="designTimeContent">
        /// The design time content model that provides or will provide content objects
        /// of the content class given in <paramref name="contentClass" />.
        /// </param>
        /// <param name="blueprint">The current workflow.</param>
        /// <param name="visualHierarchy">The hierarchy element of the factory.</param>
        protected DesignTimeContentObjectBlockFactory(IBlockType cbBlock, ContentClass contentClass,
            DesignTimeContent designTimeContent, IDesignTimeWorkflowModel blueprint, HierarchyElement visualHierarchy)
            : base(cbBlock, visualHierarchy)
        {   
            // Both checks run before the tracker is built, so a null argument never leaves a
            // half-subscribed tracker behind.
            if (contentClass == null)
            {
                throw new ArgumentNullException("contentClass");
            }
            if (blueprint == null)
            {
                throw new ArgumentNullException("blueprint");
            }

			// The tracker builds target instances through the virtual CreateTargetInstance, so a
			// subclass override runs while the subclass constructor has not yet run.
			designTimeContentChangeMonitor = new DesignTimeObjectModelTracker(cbBlock, contentClass, designTimeContent, blueprint, CreateTargetInstance);
			// Must follow tracker creation; the handler is removed again in Dispose(bool).
			designTimeContentChangeMonitor.InstancesChanged += designTimeContentChangeMonitor_InstancesChanged;
			// Assigned after the tracker is created, so a CreateTargetInstance override invoked
			// during tracker construction would still see this field as null.
			this.designTimeContent = designTimeContent;
		}

		/// <summary>
		/// Creates the target instance for given content object with the provided properties
		/// </summary>
		protected virtual TargetInstance CreateTargetInstance(DesignTimeContentObject contentObject, String id, String treeDisplayName,
			 String designTimeDisplayName, IBlockType blocktype)
		{
			// The tree element is a child of the factory's hierarchy, so each instance shows up
			// under the factory node.
			var hierarchyElement = new HierarchyElement(VisualHierarchy) { DisplayName = treeDisplayName };
			var targetInstance = new TargetInstance(id, treeDisplayName, designTimeDisplayName, blocktype, hierarchyElement);
			// The handler keeps the tree name in sync with the visual block's name;
			// InstancesChanged detaches it again.
			targetInstance.DisplayNameChanged += IDesignTimeBlock_DisplayNameChanged;
			return targetInstance;
		}
        /// <summary>
        /// Hook for subclasses to refresh an instance after its content object changed; the base
        /// does nothing.
        /// </summary>
        protected virtual void UpdateTargetInstanceData(TargetInstance targetInstance, DesignTimeContentObject contentObject) { }
        /// <summary>
        /// React to a change of name in the visual blueprint block, and propagate that change to the
        /// tree block
        /// </summary>
        /// <param name="sender">Rendering block</param>
        /// <param name="e">Parameters for the event</param>
        protected void IDesignTimeBlock_DisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // The cast throws if the handler is attached to anything other than a TargetInstance.
            TargetInstance targetInstance = (TargetInstance)sender;
            // A new element derived from the current one replaces it, rather than editing its name
            // in place.
            var hierarchyElement = new HierarchyElement(targetInstance.TreeHierarchy) { DisplayName = e.NewValue};
			targetInstance.TreeHierarchy = hierarchyElement;
        }

        private void designTimeContentChangeMonitor_InstancesChanged(object sender, InstancesChangedEventArgs e)
        {
            // The handler is detached before subclass data is updated; it is not reattached here.
            e.TargetInstance.DisplayNameChanged -= IDesignTimeBlock_DisplayNameChanged;
            UpdateTargetInstanceData(e.TargetInstance, e.ContentObject);
        }

        /// <summary>
        /// Releases the content change monitor when <paramref name="disposing"/> is true.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup exists, so the finalizer path (disposing false) does nothing.
            if (disposing)
            {
				designTimeContentChangeMonitor.InstancesChanged -= designTimeContentChangeMonitor_InstancesChanged;
				designTimeContentChangeMonitor.Dispose();
            }
        }

        /// <summary>
        /// Disposes the design time content watcher.
        /// </summary>
        public void Dispose()
        {
            Dispose(true); 
            // No finalizer is declared here; this stops finalization for any subclass that adds
            // one.
            GC.SuppressFinalize(this); 
        }


        #endregion
	}
}
