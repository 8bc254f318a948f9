/*
 * Edits many content objects at once on a deep-cloned working copy, then copies the edits back
 * into the real content. Init clones the content's elements into workingContent and records the
 * original-to-clone pairs in dict. It also starts a sequence name propagator on the copy and hands
 * the copy to MultiObjectsEditor. Apply and OK map each changed clone back to its original,
 * creating a real object when none exists. They then update properties, rebuild dict, clean up the
 * content and clear the change list. Init must run before use, since OnClosed and apply rely on
 * the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Content.Model;
using Torverex.Content;
using Sympholight.PropertyEditor.ContentModel;
using Sympholight.PropertyEditor;

namespace Sympholight
{
    /// <summary>
    /// Interaction logic for BulkChangeDialog.xaml
    /// </summary>
    public partial class BulkChangeDialog : RibbonWindow
    {
        #region Member

        private DesignTimeContent workingContent;
        /// <summary>
        /// Keys are the original objects and values their clones; ApplyChangesToInternalContent
        /// inverts this to find originals by clone.
        /// </summary>
        private Dictionary<DesignTimeContentObject, DesignTimeContentObject> dict;
        private DesignTimeContent content;
        private SequenceNamePropagator seqPropagator;

        #endregion

        public BulkChangeDialog()
        {
            InitializeComponent();
        }

        #region Properties

        public ContentObjectPropertyEditor PropGrid
        {
            get { return MultiObjectsEditor.PropGrid; }
        }

        #endregion

        #region Events

        public event Action ApplyChanges;

        #endregion

        #region public methods

        public void Init(IEnumerable<ContentObjectType> types, DesignTimeContent content, ContentObjectDataFactory factory)
        {
            this.content = content;
            this.workingContent = new DesignTimeContent("BulkChangeDialogWorkingContent");
            this.workingContent.CreateDeepClones(this.content.Elements, out dict, null, null);

            this.seqPropagator = new SequenceNamePropagator(this.workingContent);
            this.seqPropagator.Activate();
            MultiObjectsEditor.Init(types, this.workingContent, factory);
        }

        #endregion

        #region Overrides of RibbonWindow

        protected override void OnClosed(EventArgs e)
        {
            // This teardown relies on Init having run, because workingContent and seqPropagator
            // are assigned only there.
            this.workingContent.Clear();
            MultiObjectsEditor.Disconnect();
            this.seqPropagator.Deactivate();
            base.OnClosed(e);
        }

        #endregion

        private void ApplyChangesToInternalContent()
        {
            // The inverted map goes from clone to original, keyed by the objects the editor
            // reports as changed.
            Dictionary<DesignTimeContentObject, DesignTimeContentObject> actualContentObjectLookup = new Dictionary<DesignTimeContentObject, DesignTimeContentObject>();
            foreach (KeyValuePair<DesignTimeContentObject, DesignTimeContentObject> pair in dict)
            {
                actualContentObjectLookup[pair.Value] = pair.Key;
            }

            // The first pass adds real objects for changed clones that have no original, so the
            // loop below finds a counterpart for them too, unless CreateObject returned null.
            var newObjects = CreateActualContentObjectsForChangedObjects(ref actualContentObjectLookup);
            foreach (DesignTimeContentObject changedObject in MultiObjectsEditor.ChangedObjects)
            {
                DesignTimeContentObject actualObject;
                if (!actualContentObjectLookup.TryGetValue(changedObject, out actualObject))
                     continue;

                // The whole clone-to-original map is passed here, not only the matched
                // actualObject.
                DesignTimeContentHelper.UpdateObjectProperties(ref actualContentObjectLookup, changedObject);
            }

            foreach (var obj in newObjects)
            {
                // Each object created in the first pass is released once the properties have been
                // copied.
                obj.Release();
            }

            // dict is rebuilt in original-to-clone order, including newly created pairs. A later
            // Apply then maps those clones to the same real objects instead of creating
            // duplicates.
            dict.Clear();
            foreach (var pair in actualContentObjectLookup)
            {
                dict[pair.Value] = pair.Key;
            }
            this.content.Cleanup();
            // The change list is cleared so that a second Apply does not copy the same edits
            // again.
            MultiObjectsEditor.ChangedObjects.Clear();
        }

        private List<DesignTimeContentObject> CreateActualContentObjectsForChangedObjects(ref Dictionary<DesignTimeContentObject, DesignTimeContentObject> actualContentObjectLookup)
        {
            List<DesignTimeContentObject> newObjects = new List<DesignTimeContentObject>(); 
            foreach (DesignTimeContentObject changedObject in MultiObjectsEditor.ChangedObjects)
            {
                DesignTimeContentObject actualObject;
                if (actualContentObjectLookup.TryGetValue(changedObject, out actualObject))
                    continue;

                // A new real object is created with the same type as the clone.
                actualObject = this.content.CreateObject(changedObject.Type);
                if (actualObject == null)
                    continue;
             
                actualContentObjectLookup[changedObject] = actualObject;
                newObjects.Add(actualObject);
            }
            return newObjects;
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            ApplyChangesToInternalContent();
            Close();
        }

        private void BtnApplyClick(object sender, RoutedEventArgs e)
        {
            ApplyChangesToInternalContent();
            // Only Apply raises ApplyChanges; OK applies the changes and closes without notifying
            // subscribers.
            ApplyChanges?.Invoke();
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
