using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.PropertyEditor;
using Sympholight.PropertyEditor.ContentModel.DataAccessors;
using Sympholight.PropertyEditor.ContentModel;
using Sympholight.Commands;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using ActiproSoftware.Windows.Extensions;
using Torverex.Content.Model;
using System.ComponentModel;
using Torverex.Content.Model.Animation;

namespace A
{
    /// <summary>
    /// Represents a PropertyEditorDataFactory that merges the properties of several content objects
    /// into accessors shared by all of them.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///		Only properties that every selected content object has are shown. The properties of the
    ///		fade in and fade out configurations are added under their own category.
    ///     </para>
    /// </remarks>
    internal sealed class MultiContentObjectDataFactory : SpecificTypeDataFactory
    {
        /// <summary>
        /// Initializes a new instance of the MultiContentObjectDataFactory class
        /// </summary>
        /// <param name="factory">The ContentObjectDataFactory that should be used for underlying properties</param>
        /// <param name="undoRedoManager">ICommandManager for registering any modification made in the view</param>
        public MultiContentObjectDataFactory(ContentObjectDataFactory factory, ICommandManager undoRedoManager)
        {
            _undoRedoManager = undoRedoManager;
            _factory = factory;
        }

        #region Class Members

        private readonly ICommandManager _undoRedoManager;
        private readonly ContentObjectDataFactory _factory;
        /// <summary>
        /// Decides which accessors from different objects stand for the same property, so that they
        /// share one bucket in the merge dictionary.
        /// </summary>
        private readonly Sympholight.Sidebar.PatchObjects.Groups.Comparer _accessorComparer = new Sympholight.Sidebar.PatchObjects.Groups.Comparer();

        #endregion

        #region Public methods

        /// <summary>
        /// Returns an enumerable list of object types for which this data factory should be used
        /// </summary>
        /// <returns>An enumerable list of object types for which this data factory should be used</returns>
        public override IEnumerable<Type> GetViableTypes()
        {
            return new Type[]
            {
                typeof(ContentObjectSelection)
            };
        }

        /// <summary>
        /// Inspect a collection of content objects and populate the inspector list
        /// </summary>
        /// <param name="value">The object value to be inspected</param>
        /// <param name="options">The current DataFactoryOptions</param>
        /// <returns>A populated list of inspectors</returns>
        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            List<IPropertyDataAccessor> inspectors = new List<IPropertyDataAccessor>();

            // Cast the value
            ContentObjectSelection contentObjectCollection = value as ContentObjectSelection;
            // A missing or empty selection gives an empty list, never null.
            if (contentObjectCollection == null || contentObjectCollection.Items.Count == 0)
                return inspectors;

            // With a null namespace, each object's own type name becomes the category of
            // properties that have no category.
            inspectors = GatherContentObjectPropertyAccessors(contentObjectCollection.Items, null);

            // Fade in and fade out settings are gathered here rather than in the recursive walk,
            // and the property's display name becomes their category.
            var exposedContentObjectPropertyProperties = GatherExposedContentObjectPropertyAccessor(contentObjectCollection.Items, SequenceItem.PropertyFadeInConfiguration);
            inspectors.AddRange(exposedContentObjectPropertyProperties);

            var exposedContentObjectPropertyConfigs = GatherExposedContentObjectPropertyAccessor(contentObjectCollection.Items, SequenceItem.PropertyFadeOutConfiguration);
            inspectors.AddRange(exposedContentObjectPropertyConfigs);

            return inspectors;
        }

        #endregion

        #region Private methods

        private List<IPropertyDataAccessor> GatherExposedContentObjectPropertyAccessor(
            IList<DesignTimeContentObject> contentObjects,
            ObjectRefPropertyDescriptor property)
        {
            // Rows appear only when every selected object holds an object under this property;
            // with three objects of which two have one, nothing is added.
            List<DesignTimeContentObject> hiddenContentObjects = new List<DesignTimeContentObject>();
            foreach (var contentObject in contentObjects)
            {
                // A missing property, or a value that is not a content object, counts as absent.
                var hiddenContentObject = contentObject.FindPropertyByIdentifier(property.Identifier)?.Value as DesignTimeContentObject;
                if (hiddenContentObject != null)
                    hiddenContentObjects.Add(hiddenContentObject);
            }

            if (hiddenContentObjects.Count == contentObjects.Count)
            {
                return GatherContentObjectPropertyAccessors(hiddenContentObjects, property.DisplayName);
            }

            return new List<IPropertyDataAccessor>();
        }

        /// <summary>
        /// 選択されている全COが共有するプロパティのアクセサーを作成する．
        /// </summary>
        private List<IPropertyDataAccessor> GatherContentObjectPropertyAccessors(
            IList<DesignTimeContentObject> contentObjects, string namespaceName = null)
        {
            // The first accessor seen for a property becomes the key, and equal accessors from
            // later objects join its list.
            Dictionary<IPropertyDataAccessor, List<IPropertyDataAccessor>> mergeableAccessors =
                new Dictionary<IPropertyDataAccessor, List<IPropertyDataAccessor>>(_accessorComparer);

            int contentObjectCount = contentObjects.Count;

            //
            // プロパティリストから，現在選択されている各COの
            // 値リストを作り上げる．
            //
            foreach (var contentObject in contentObjects)
            {
                var contentObjectProperties = GatherContentObjectPropertyAccessors(contentObject, namespaceName);

                // An object with no accessors still counts in contentObjectCount, so no property
                // can reach that count and the result is empty.
                if (contentObjectProperties == null || contentObjectProperties.Count == 0)
                {
                    continue;
                }

                foreach (var contentObjectProperty in contentObjectProperties)
                {
                    // Accessors that cannot be merged never show when several objects are
                    // selected.
                    if (contentObjectProperty == null || !contentObjectProperty.IsMergable)
                    {
                        continue;
                    }

                    List<IPropertyDataAccessor> mergableProperties;
                    if (!mergeableAccessors.TryGetValue(contentObjectProperty, out mergableProperties))
                    {
                        // Sized for one accessor per selected object.
                        mergableProperties = new List<IPropertyDataAccessor>(contentObjectCount);
                        mergeableAccessors.Add(contentObjectProperty, mergableProperties);
                    }
                    mergableProperties.Add(contentObjectProperty);
                }
            }

            List<IPropertyDataAccessor> result = new List<IPropertyDataAccessor>(mergeableAccessors.Count);
            foreach (var mergeableAccessorList in mergeableAccessors)
            {
                //すべてのCOが共有しているプロパティだけを表示する
                if (mergeableAccessorList.Value.Count == contentObjectCount)
                {
                    // A property is shared when its list reaches contentObjectCount; with three
                    // objects it needs three entries.
                    result.Add(new MultipleObjectPropertyDataAccessor(mergeableAccessorList.Value, _undoRedoManager));
                }
            }

            return result;
        }

        private System.Collections.Generic.IList<ActiproSoftware.Windows.Controls.PropertyGrid.Primitives.IPropertyDataAccessor> GatherContentObjectPropertyAccessors(DesignTimeContentObject value, string namespaceName)
        {
            var accessors = _factory.GatherContentObjectPropertyAccessors(value, namespaceName);

            // Fade configurations are skipped in this walk because GetProperties adds them under
            // their own category, which keeps them from being listed twice. Child properties keep
            // the parent's namespace as their category.
            foreach (var valueProperty in value.Properties)
            {
                var valueObject = valueProperty.Value as DesignTimeContentObject;

                // fadeの設定オブジェクトは子オブジェクトとして展開しない
                if (valueObject != null && !valueObject.Type.ContentClass.IsKindOf(FadeConfiguration.Class))
                {
                    //子オブジェクトのプロパティも再帰的に集める
                    var childAccessors = GatherContentObjectPropertyAccessors(valueObject, namespaceName);
                    if (childAccessors != null)
                    {
                        accessors.AddRange(childAccessors);
                    }
                }
            }
            return accessors;
        }

        #endregion
    }
}
