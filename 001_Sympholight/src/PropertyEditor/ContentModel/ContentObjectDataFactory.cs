/*
 * Builds the property-grid accessors for one content object, or for each element of a
 * ProPhotoColor collection, and orders them for display. GetProperties picks the path by the
 * runtime type of the value. For a content object, the gather methods keep only visible,
 * inspectable properties that pass the filter text, CreateDataAccessor picks an accessor class
 * from each property's type or description, and PropertyComparer sorts the result. Filter text,
 * identifier mode and the main subject are shared state that can change between calls, so each
 * GetProperties call reads their current values. SetMainSubject should come before GetProperties
 * when child properties are hidden, because only the main subject is then inspected, and it also
 * moves the hidden-property subscription that triggers refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using A;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Attributes;
using Torverex.VideoInput.Contracts.Providers;
using Sympholight.Commands;
using Sympholight.PropertyEditor.ContentModel.DataAccessors;
using Sympholight.Timeline.Control;
using Sympholight.Common.Converters;
using Torverex.Content.ActionPad.Controls;
using ProPhotoColorCollectionDesignTimeProperty = Torverex.Content.Model.CollectionDesignTimePropertyBase<Torverex.Scripting.Compatibility.ProPhotoColor>;

namespace Sympholight.PropertyEditor.ContentModel
{
    /// <summary>
    /// Represents a PropertyEditorDataFactory that produces the property accessors of a content object,
    /// choosing an accessor for each type of property.
    /// </summary>        
    public class ContentObjectDataFactory : SpecificTypeDataFactory
    {        
        /// <summary>
        /// Read once in the constructor for the starting identifier and filter settings, and later
        /// handed to each TypeLimitedContentObjectPropertyDataAccesssor.
        /// </summary>
        private readonly ContentObjectPropertyEditor _gridControl;
        /// <summary>
        /// When null, collection accessors are built for any owning object; otherwise only for
        /// objects whose content class is a kind of this class.
        /// </summary>
        private readonly ContentClass _objectContentClassFilter;
        private readonly RuntimeContent _runtimeContent;
        /// <summary>
        /// Supplies the timeline Editor for the mute, start and length accessors, OriginalContent
        /// for the identifier accessor, and is itself handed to the mutex group accessors.
        /// </summary>
        private readonly TimelineCloneEditor _cloneEditor;
        private readonly bool _showAutomationInfo;
        /// <summary>
        /// When false, GetProperties returns null for every content object except the main subject.
        /// </summary>
        private readonly bool _showChildProperties;
        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _focus;
        /// <summary>
        /// Walked with foreach in CreateObjectPropertyDataAccessor, so it must be non-null (it may
        /// be empty) once an object-reference property is reached.
        /// </summary>
        private readonly ContentClass[] _classesLimitedToExistingObjects;

        private bool _showIdentifier;
        /// <summary>
        /// Matched without regard to case as a substring of display names; null or empty turns
        /// filtering off. SetFilter replaces it, and the next gather uses the new text.
        /// </summary>
        private string _filter;
        private readonly bool _objectSelectorUsesDisplayNames;
        /// <summary>ビデオソース</summary>
        private readonly IVideoSourcesInShowProvider _videoSourcesInShowProvider;

        /// <summary>このプロパティエディタの対象オブジェクト</summary>
        private object _mainSubject;

        /// <summary>
        /// Initializes a new instance of the ContentObjectDataFactory class
        /// </summary>
        /// <param name="gridControl">The property editor using this data factory</param>
        /// <param name="runtimeContent">The content the editor reflects off of</param>
        /// <param name="cloneEditor">Timelineコントロール群参照インスタンス</param>
        /// <param name="objectContentClassFilter">ContentClass accepted by embeded object selectors</param>
        /// <param name="showAutomationInfo">Whether to include automation info in property display names</param>
        /// <param name="showChildProperties">Whether to inspect properties of child Content Objects</param>
        /// <param name="undoRedoManager">ICommandManager for registering any modification made in the view</param>
        /// <param name="focus">Delegate to activate the source of this data factory's view</param>
        /// <param name="classesLimitedToExistingObjects">ContentClasses to limit the available object to show as options</param>
        /// <param name="objectSelectorUsesDisplayNames">Whether to display object names using DisplayName instead of Name.</param>
        /// <param name="videoSourcesInShowProvider">The shows's video source provider</param>
        public ContentObjectDataFactory(
            ContentObjectPropertyEditor gridControl,
            RuntimeContent runtimeContent,
            TimelineCloneEditor cloneEditor,
            ContentClass objectContentClassFilter,
            bool showAutomationInfo,
            bool showChildProperties,
            ICommandManager undoRedoManager,
            CommandManager.FocusDelegate focus,
            ContentClass[] classesLimitedToExistingObjects,
            bool objectSelectorUsesDisplayNames,
            IVideoSourcesInShowProvider videoSourcesInShowProvider)
        {
            // gridControl is read right away, so it must not be null; its identifier and filter
            // values are copied here and not read again.
            _gridControl = gridControl;
            _showIdentifier = gridControl.ShowIdentifier;
            _filter = gridControl.FilterText;
            _runtimeContent = runtimeContent;
            _cloneEditor = cloneEditor;
            _objectContentClassFilter = objectContentClassFilter;
            _showAutomationInfo = showAutomationInfo;
            _showChildProperties = showChildProperties;
            _undoRedoManager = undoRedoManager;
            _focus = focus;
            _classesLimitedToExistingObjects = classesLimitedToExistingObjects;
            _objectSelectorUsesDisplayNames = objectSelectorUsesDisplayNames;
            _videoSourcesInShowProvider = videoSourcesInShowProvider;
        }

        #region Public Members

        /// <summary>
        /// Returns an enumerable list of object types for which this data factory should be used
        /// </summary>
        /// <returns>An enumerable list of object types for which this data factory should be used</returns>
        public override IEnumerable<Type> GetViableTypes()
        {
            // Both types are matched by GetProperties below; any other value makes it return null.
            return new[]
            {
                typeof(DataAccessors.InspectableProPhotoColorCollectionProperty),
                typeof(DesignTimeContentObject),
            };
        }

        /// <summary>
        /// Update the DataFactory with the current ShowIdentifier/Property Name setting
        /// </summary>
        /// <param name="showIdentifier">True to display identifiers instead of property names in this data factory's views</param>
        public override void SetShowIdentifier(bool showIdentifier)
        {
            // Takes effect on the next GetProperties call; accessors that already exist keep what
            // they were built with.
            _showIdentifier = showIdentifier;
        }

        /// <summary>
        /// Update the Datafactory with the current filter text
        /// </summary>
        /// <param name="filter">Search criteria to filter out properties that do not match</param>
        public override void SetFilter(string filter)
        {
            // Only accessors gathered after this call are filtered with the new text; the grid has
            // to ask for properties again to see the change.
            _filter = filter;
        }

        /// <summary>
        /// Set the Subject of this Property Editor.
        /// </summary>
        /// <param name="subject">The subject to set.</param>
        public override void SetMainSubject(object subject)
        {
            // A reference comparison, so setting the same subject again leaves the single
            // subscription in place instead of adding a second one.
            if (subject != this._mainSubject)
            {
                var oldDesignTimeCO = this._mainSubject as DesignTimeContentObject;
                if (oldDesignTimeCO != null)
                {
                    // Detaching from the previous owner first means hidden-state changes there no
                    // longer trigger refreshes of this editor.
                    oldDesignTimeCO.Owner.IsPropertyHiddenChanged -= OnIsPropertyHiddenChanged;
                }

                this._mainSubject = subject;

                var newDesignTimeCO = this._mainSubject as DesignTimeContentObject;
                if (newDesignTimeCO != null)
                {
                    // The handler is attached to the subject's Owner, not to the object, so any
                    // IsPropertyHiddenChanged raised by that owner leads to a refresh.
                    newDesignTimeCO.Owner.IsPropertyHiddenChanged += OnIsPropertyHiddenChanged;
                }
            }
        }

        /// <summary>
        /// Inspect an object value without using the DataFactory options and populate the inspector list
        /// </summary>
        /// <param name="value">The object value to be inspected</param>
        /// <param name="options">The current DataFactoryOptions</param>
        /// <returns>A populated list of inspectors</returns>
        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            // A null value skips this check and ends at the final return null, so only a real
            // inspection needs the undo manager.
            if (value != null && _undoRedoManager == null)
            {
                throw new InvalidOperationException("ContentObjectDataFactory has not be initialized before being called");
            }

            // 子プロパティを表示しないときは、メインの対象以外のオブジェクトは表示しない
            if (!_showChildProperties && value is DesignTimeContentObject && value != _mainSubject)
            {
                // Callers that use GatherContentObjectPropertyAccessors directly, such as the
                // multi-selection factory, go around this check.
                return null;
            }

            var infoCollection = value as DataAccessors.InspectableProPhotoColorCollectionProperty;
            if (infoCollection != null)
            {
                // options is passed by ref, but the helper reads only its ParentAccessor.
                return CreateProPhotoColorCollectionAccessors(infoCollection, ref options);
            }

            var contentObject = value as DesignTimeContentObject;
            if (contentObject != null)
            {
                // This path uses the default category, which is the object's type name.
                return GatherContentObjectPropertyAccessors(contentObject);
            }

            return null;
        }

        /// <summary>
        /// コンテンツオブジェクトのプロパティ用のアクセサーを作る。
        /// </summary>
        /// <param name="contentObject">The content object to inspect</param>
        /// <param name="namespaceName">The category used for properties without a category; the type name when null</param>
        /// <returns>The accessors of the content object's properties</returns>
        internal IList<ActiproSoftware.Windows.Controls.PropertyGrid.Primitives.IPropertyDataAccessor> GatherContentObjectPropertyAccessors(
            DesignTimeContentObject contentObject, string namespaceName = null)
        {
            // A null object counts as filtered out and the || stops before contentObject.Type is
            // read. PropertyKeyframing objects always give an empty list, and a filtered-out
            // object gives an empty list, not null.
            if (IsContentObjectFilteredOut(contentObject) || contentObject.Type == PropertyKeyframing.Type)
            {
                return new List<IPropertyDataAccessor>();
            }

            // The fallback category for properties without their own Category. An object whose
            // type is named Foo puts such properties under "Foo".
            if (namespaceName == null)
                namespaceName = contentObject.Type.Name;

            return GatherObjectPropertyAccessors(contentObject, namespaceName);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// コンテンツオブジェクトの表示対象プロパティのアクセサーを作る．
        /// </summary>
        private IList<IPropertyDataAccessor> GatherObjectPropertyAccessors(
            DesignTimeContentObject contentObject,
            string namespaceName)
        {
            // Despite its name, this list holds accessors, one for each kept property.
            var contentObjects = new List<IPropertyDataAccessor>();

            foreach (var contentObjectProperty in contentObject.Properties)
            {
                // Hidden properties are left out here; when that state changes, the owner raises
                // IsPropertyHiddenChanged and OnIsPropertyHiddenChanged asks for a refresh.
                if (contentObjectProperty.IsHidden)
                {
                    continue;
                }

                // A property stays when the filter is empty, when its display name contains the
                // filter, or when it is an object reference whose target content object has a
                // matching inspectable property somewhere inside it. With filter "col", "Color"
                // stays, and so does a reference to an object that has a "Color" property.
                if (!string.IsNullOrEmpty(_filter) &&
                    !contentObjectProperty.Description.DisplayName.ToLowerInvariant().Contains(_filter.ToLowerInvariant())
                    && !((contentObjectProperty.Description.Type is ObjectRefPropertyType) && contentObjectProperty.Value is DesignTimeContentObject &&
                    !IsContentObjectFilteredOut((DesignTimeContentObject)contentObjectProperty.Value)))
                {
                    continue;
                }

                // Only properties carrying the inspectable attribute get an accessor;
                // CreateDataAccessor can still return null, for example for a collection refused
                // by the class filter, and then nothing is added.
                if (contentObjectProperty.Description.HasAttribute(ContentObjectPropertyInspectableAttribute.AttributeID))
                {
                    var accessor = CreateDataAccessor(contentObjectProperty,namespaceName, contentObject);
                    if (accessor != null)
                    {
                        contentObjects.Add(accessor);
                    }
                }
            }

            //表示名の順に並び替える。
            contentObjects.Sort(PropertyComparer.Instance.Compare);

            // Sorted with PropertyComparer, so type-limited object selectors come first and the
            // rest follow in ordinal order of display name.
            return contentObjects;
        }

        /// <summary>
        /// プロパティの型ごとにアクセサーを用意している。
        /// </summary>
        private IPropertyDataAccessor CreateDataAccessor(
            DesignTimeProperty property,
            string namespaceName, DesignTimeContentObject contentObject)
        {
            IPropertyDataAccessor result = null;
            var type = property.Description.Type;

            // The property's own Category wins; namespaceName is used only when Category is null.
            string category = property.Description.Category ?? namespaceName;

            // The branches are tested in order and the first match wins, so an angle property gets
            // the angle accessor even if a value-type test below would also match it.
            if (type == AngleProperty.Type)
            {
                result = new AnglePropertyDataAccessor(property, _showAutomationInfo, _runtimeContent,
                    _undoRedoManager, _focus, category);
            }
            else if (type.DesignTimeValueType == typeof(double))
            {
                result = new DoublePropertyDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
            }
            //浮動点数
            else if (type.DesignTimeValueType == typeof(float))
            {
                result = new FloatPropertyDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
            }
            else if (type.DesignTimeValueType == typeof(bool))
            {
                //シーケンスアイテムやエフェクトレイヤーの「有効」プロパティであれば、ミュートのアクセサーを作成する
                if (property.Description == SequenceItem.PropertyIsEnabled
                    || property.Description == EffectLayer.PropertyIsEnabled)
                {
                    // Only the IsEnabled properties of SequenceItem and EffectLayer get the mute
                    // accessor, which needs _cloneEditor.Editor; other bool properties get the
                    // generic accessor.
                    result = new MutePropertyDataAccessor(property, _cloneEditor.Editor, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category, null);
                }
                else
                {
                    result = new ContentObjectPropertyDataAccesssor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager,
                        _focus, category, null);
                }

            }
            else if (type == TimeProperty.Type)
            {
                //シーケンスアイテムやエフェクトレイヤーの「開始」プロパティであれば、開始時刻のアクセサーを作成する
                if (property.Description == SequenceItem.PropertyStart
                    || property.Description == EffectLayer.PropertyStart)
                {
                    // The start accessor also receives the end of the previous item, which the
                    // timeline editor works out from the property's owner object.
                    result = new SequenceItemStartPropertyDataAccessor(
                                property, _cloneEditor.Editor.GetPreviousItemEnd(property.OwnerObject),
                                _cloneEditor.Editor, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);

                }
                else if (property.Description == SequenceItem.PropertyLength
                    || property.Description == EffectLayer.PropertyLength)
                {
                    // Length properties reuse the start accessor class but pass -1 where start
                    // passes the previous item's end.
                    result = new SequenceItemStartPropertyDataAccessor(
                                property, -1,
                                _cloneEditor.Editor, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
                }
                else
                {
                    result = new TimePropertyDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
                }
            }
            else if (type == Vector2DProperty.Type)
            {
                result = new Vector2DPropertyDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
            }
            else if (type == Vector3DProperty.Type)
            {
                result = new Vector3DPropertyDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
            }
            else if (type is ObjectRefCollectionPropertyType)
            {
                // The check is on the class of the owning object, not on the collection's element
                // class; when it fails, result stays null and the property is dropped.
                if (_objectContentClassFilter == null || contentObject.Type.ContentClass.IsKindOf(_objectContentClassFilter))
                {
                    result = CreateCollectionPropertyDataAccessor(property, category);
                }
            }
            else if (property is ProPhotoColorCollectionDesignTimeProperty)
            {
                // This branch is chosen by the runtime class of the property object rather than by
                // its description type, and only after the object-reference collection test has
                // failed.
                result = new ProPhotoColorCollectionAccessor((ProPhotoColorCollectionDesignTimeProperty)property);
            }
            else if (type == ProPhotoColorProperty.Type)
            {
                result = new ProPhotoColorDesignTimePropertyDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
            }
            else if (type is ObjectRefPropertyType)
            {
                // Object references are tested after the collection and color types, so those more
                // specific types never reach this branch.
                result = CreateObjectPropertyDataAccessor(property, _showAutomationInfo, category);
            }
            else if (type is IEnumPropertyTypeBase)
            {
                // Every enum property type that implements IEnumPropertyTypeBase gets the same
                // enum accessor.
                result = new EnumPropertyDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
            }
            else if (type == HdrIntensityProperty.Type)
            {
                result = new HDRIntensityPropertyDataAccessor(property, _showAutomationInfo, _runtimeContent,
                    _undoRedoManager, _focus, category);
            }
            else if (type == ApFontFamilyStringProperty.Type)
            {
                result = new FontFamilyPropertyDataAccessor(property, _showAutomationInfo,
                                                            _runtimeContent, category,
                                                            new FontFamilyStringToFontFamilyConverter(),
                                                            _undoRedoManager, _focus);
            }
            else if (property.Description.HasAttribute(ContentObjectPropertyMultiLineAttribute.AttributeID))
            {
                // The multi-line attribute is checked only after every type-based branch, so a
                // property whose type matched earlier never gets the multi-line editor.
                result = new MultiLineTextDataAccessor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category);
            }
            else if (property.Description == BaseContentClass.PropertyIdentifier)
            {
                // The identifier accessor gets the clone editor's OriginalContent along with the
                // property.
                result = new UniqueContentObjectPropertyDataAccesssor(property, _cloneEditor.OriginalContent,
                    _showAutomationInfo, _runtimeContent,
                    _undoRedoManager, _focus, category, null);
            }
            else if (property.Description == Sequence.PropertyExcludeCollection)
            {
                // The boolean argument tells the two mutex group properties apart: true for the
                // exclude collection, false for the mutex position.
                result = new MutexGroupAccessor(property, _cloneEditor, true, _undoRedoManager, _focus);
            }
            else if (property.Description == Sequence.PropertyMutexPosition)
            {
                result = new MutexGroupAccessor(property, _cloneEditor, false, _undoRedoManager, _focus);
            }
            else if (type == MediaVideoSourceProperty.Type)
            {
                // MediaVideoSourceプロパティにはビデオソースセレクターを使用する。
                result = new VideoSourcePropertyDataAccessor(
                    property, _runtimeContent, _undoRedoManager, _focus, _videoSourcesInShowProvider, category);
            }
            // 以上のいずれでもなければ、テキストで表示します。
            else
            {
                // Any property not caught above is edited as text through the generic accessor.
                result = new ContentObjectPropertyDataAccesssor(property, _showAutomationInfo, _runtimeContent, _undoRedoManager,
                    _focus, category, null);
            }
            return result;
        }

        /// <summary>
        /// ProPhotoColorコレクションの各要素のアクセサーを作る。
        /// </summary>
        private IList<IPropertyDataAccessor> CreateProPhotoColorCollectionAccessors(DataAccessors.InspectableProPhotoColorCollectionProperty accessor, ref
            DataFactoryOptions options)
        {
            // One accessor per collection element; a null collection value gives an empty list.
            var result = new List<IPropertyDataAccessor>();
            var property = accessor.Property;
            var propertyValue = property.Value;

            if (propertyValue != null)
            {
                for (int i = 0; i < propertyValue.Elements.Count; i += 1)
                {
                    var inspectableElement = new ProPhotoColorCollectionElementInspectionAdapter(property, i);
                    // Looks up the adapter's "Value" property through TypeDescriptor without
                    // regard to case, to use as the accessor's value descriptor.
                    var valueProperty = TypeDescriptor.GetProperties(inspectableElement).Find("Value", true);

                    // Names are numbered from 1, so element 0 shows as "Color 1", and the filter
                    // text is matched against this generated name.
                    var displayName = String.Format("Color {0}", i + 1);
                    if (string.IsNullOrEmpty(_filter) || displayName.ToLowerInvariant().Contains(_filter.ToLowerInvariant()))
                        result.Add(new ProPhotoColorDataAccessor(options.ParentAccessor as IPropertyDataAccessor, inspectableElement,
                            valueProperty, displayName, true));
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true for null. Otherwise it returns false when the filter is empty, or when some
        /// inspectable property matches the filter by name or points to a content object that is
        /// not filtered out itself. Hidden state is not checked here.
        /// </summary>
        private bool IsContentObjectFilteredOut(DesignTimeContentObject filterForObject)
        {
            if (filterForObject == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(_filter))
            {
                return false;
            }

            foreach (var contentObjectProperty in filterForObject.Properties)
            {
                if(contentObjectProperty.Description.HasAttribute
                           (ContentObjectPropertyInspectableAttribute.AttributeID))
                {
                    // Recurses into referenced content objects, so a match nested at any depth
                    // keeps the outer object visible.
                    if ((contentObjectProperty.Description.Type is ObjectRefPropertyType)
                        && contentObjectProperty.Value is DesignTimeContentObject && !IsContentObjectFilteredOut((DesignTimeContentObject)contentObjectProperty.Value))
                    {
                        return false;
                    }

                    if (contentObjectProperty.Description.DisplayName.ToLowerInvariant().Contains(_filter.ToLowerInvariant()))
                    {
                        return false;
                    }
                }
            }
            // Reached only when a filter is set and no inspectable property matched, directly or
            // through a reference.
            return true;
        }

        /// <summary>
        /// オブジェクトコレクションのアクセサーを作る。
        /// </summary>
        private IPropertyDataAccessor CreateCollectionPropertyDataAccessor(DesignTimeProperty property, string category)
        {
            // Only values of type CollectionPropertyValue<DesignTimeContentObject> get an
            // accessor; anything else returns null and the property is dropped.
            CollectionPropertyValue<DesignTimeContentObject> collection = property.Value as CollectionPropertyValue<DesignTimeContentObject>;
            if (collection != null)
            {
                // The collection's DisplayText property, found through TypeDescriptor without
                // regard to case, supplies the text shown for the collection.
                PropertyDescriptor collectionDescriptor = TypeDescriptor.GetProperties(collection).Find("DisplayText", true);

                return new ContentObjectCollectionPropertyDataAccessor(collection, collectionDescriptor, category, property.Description.DisplayName);
            }
            return null;

        }

        /// <summary>
        /// Chooses between a selector of existing objects and a selector of types for an
        /// object-reference property.
        /// </summary>
        private IPropertyDataAccessor CreateObjectPropertyDataAccessor(DesignTimeProperty property, bool showAutomationInfo, string category)
        {
            ObjectRefPropertyType objectRefPropertyType = property.Description.Type as ObjectRefPropertyType;

            if (objectRefPropertyType == null)
            {
                return null;
            }
            // If the referenced class is a kind of any listed class, the user picks from existing
            // objects instead of from types.
            foreach (ContentClass classFilter in _classesLimitedToExistingObjects)
            {
                if (objectRefPropertyType.ContentClass.IsKindOf(classFilter))
                {
                    return new ObjectRefPropertyDataAccessor(property, showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category, _objectSelectorUsesDisplayNames);
                }
            }

            // Every content type of the referenced class known to the runtime content, sorted by
            // name for the choice list.
            List<ContentObjectType> types = _runtimeContent.FindAll(objectRefPropertyType.ContentClass)
                .OrderBy(t => t.Name).ToList();

            // This allows us to differenciate a null input from an empty input.
            if (!property.Description.Type.DesignTimeValueType.IsValueType)
            {
                // For reference-type values a null entry goes first, so "no object" is a separate
                // choice from an empty object.
                types.Insert(0, null);
            }

            return new TypeLimitedContentObjectPropertyDataAccesssor(property, showAutomationInfo, _runtimeContent, _undoRedoManager, _focus, category, types, _gridControl);

        }

        /// <summary>
        /// Refreshes only while a WPF Application exists; without one the change is ignored.
        /// </summary>
        private void OnIsPropertyHiddenChanged(object sender, DesignTimePropertyEventArgs e)
        {
            if (System.Windows.Application.Current != null)
            {
                // On the UI thread the refresh runs at once; from any other thread it is queued to
                // the dispatcher and runs later.
                if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                {
                    OnRefreshNeeded();
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(OnRefreshNeeded));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Orders PropertyAccessors.
    /// </summary>
    public class PropertyComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static PropertyComparer _instance;

        /// <summary>
        /// PropertyComparerのインスタンスへの参照を取得する。
        /// </summary>
        public static PropertyComparer Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PropertyComparer();

                return _instance;
            }
        }

        /// <summary>
        /// IDataAccessorオブジェクトを比較します。
        /// </summary>
        /// <param name="x">比較対象の最初のオブジェクト</param>
        /// <param name="y">比較対象の 2 番目のオブジェクト</param>
        /// <remarks>
        /// TypeLimitedContentObjectPropertyDataAccesssorを先に並べ、同じ種類のアクセサ同士は表示名の順に並べる。
        /// </remarks>
        public int Compare(object x, object y)
        {
            // Values that are not IDataAccessor fall through to return 0 and compare as equal.
            var accessorX = x as IDataAccessor;
            var accessorY = y as IDataAccessor;

            // When both accessors are of the same kind,
            // TypeLimitedContentObjectPropertyDataAccesssor or not, they are compared by display
            // name; when the kinds differ, the type-limited one sorts first.
            if (accessorX != null && accessorY != null)
            {
                //両方のアクセサが同じ種類であれば、表示名で比較する
                if ((accessorX is TypeLimitedContentObjectPropertyDataAccesssor && accessorY is TypeLimitedContentObjectPropertyDataAccesssor)
                ||(!(accessorX is TypeLimitedContentObjectPropertyDataAccesssor) && !(accessorY is TypeLimitedContentObjectPropertyDataAccesssor)))
                {
                    var idX = accessorX.DisplayName;
                    var idY = accessorY.DisplayName;

                    // Ordinal comparison is case-sensitive, so "Zoom" sorts before "alpha"; a null
                    // display name on either side gives 0.
                    if (idX != null && idY != null)
                        return string.Compare(idX, idY, StringComparison.Ordinal);
                }
                else
                {
                    // A mixed pair puts the type-limited accessor first: -1 when x is
                    // type-limited, 1 when y is.
                    if (accessorX is TypeLimitedContentObjectPropertyDataAccesssor)
                        return -1;
                    else
                        return 1;
                }

            }

            return 0;
        }
    }
}
