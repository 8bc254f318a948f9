/*
 * Builds the property-grid accessors for one action pad element item by walking the properties of
 * its design-time spec. A property is offered only if it is inspectable, is not the display-name
 * property, and matches the text filter directly or through a referenced object. It must also pass
 * the identifier and theme white-list checks, and it then gets an accessor class chosen by its
 * property type. The filter, identifier flag, white-list flag and Category are stored state read
 * on each build, so they must be set before GetProperties or GetActionPadAccessorList runs.
 * ActionPadListDataFactory reuses GetActionPadAccessorList for each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Sympholight.ActionPad.Controls;
using Sympholight.Commands;
using Sympholight.Common.Converters;
using Sympholight.PropertyEditor.ActionPad.DataAccessors;
using SympholightCore.ActionPad;

namespace Sympholight.PropertyEditor.ActionPad
{
    public class ActionPadDataFactory : SpecificTypeDataFactory
    {
        private readonly ActionPadLibrary actionPadLibrary;
        /// <summary>
        /// Case-insensitive substring matched against display names; null or empty disables
        /// filtering.
        /// </summary>
        private string filter;
        private bool showIdentifier;
        private Sympholight.Commands.ICommandManager undoRedoManager;
        private Sympholight.Commands.CommandManager.FocusDelegate focus;
        private string category;
        /// <summary>
        /// When true, only descriptors listed in the library's theme white-list are shown.
        /// </summary>
        private bool useThemeWhiteList;

        public ActionPadDataFactory(ActionPadLibrary actionPadLibrary, Sympholight.Commands.ICommandManager undoRedoManager, Sympholight.Commands.CommandManager.FocusDelegate focus)
        {
            this.actionPadLibrary = actionPadLibrary;
            this.undoRedoManager = undoRedoManager;
            this.focus = focus;
        }

        public string Category
        {
            get => this.category;
            set => this.category = value;
        }

        public override IEnumerable<Type> GetViableTypes()
        {
            return new Type[] { typeof(ActionPadElementItem) };
        }

        public override void SetShowIdentifier(bool showIdentifier)
        {
            this.showIdentifier = showIdentifier;
        }

        public override void SetFilter(string filter)
        {
            this.filter = filter;
        }

        public override void SetMainSubject(object subject)
        {
            // Only a bool subject changes the white-list flag; any other subject leaves the
            // previous setting in place.
            if (subject is bool)
            {
                this.useThemeWhiteList = (bool)subject;
            }
        }

        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            if (!(value is ActionPadElementItem apItem))
            {
                // Non-item values yield null, unlike the list factory, which returns an empty
                // list.
                return null;
            }

            return this.GetActionPadAccessorList(apItem);
        }

        public IList<IPropertyDataAccessor> GetActionPadAccessorList(ActionPadElementItem apItem)
        {
            DesignTimeContentObject localSpec = apItem.Spec;
            List<DesignTimeProperty> localProperties = localSpec.Properties.ToList();
            var localAccessorList = new List<IPropertyDataAccessor>();
            // The spec's type name is the default category; a non-empty Category overrides it for
            // every property of this item.
            string localCategoryName = localSpec.Type.Name;
            if (!string.IsNullOrEmpty(this.Category))
            {
                localCategoryName = this.Category;
            }
            // If no property of the object, and no object it references, matches the filter, the
            // item contributes no accessors at all.
            if (!this.IsFilteredOut(localSpec))
            {
                foreach (DesignTimeProperty localProperty in localProperties)
                {
                    if (localProperty.Description.HasAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyInspectableAttribute.AttributeID) && localProperty.Description != BaseContentClass.PropertyDisplayName)
                    {
                        // Passes when there is no filter, or when the display name contains the
                        // filter ignoring case (filter "col" matches "Background Color"). It also
                        // passes when the property references a content object that is itself not
                        // filtered out.
                        if (string.IsNullOrEmpty(this.filter) || localProperty.Description.DisplayName.ToLowerInvariant().Contains(this.filter.ToLowerInvariant()) || localProperty.Description.Type is ObjectRefPropertyType && localProperty.Value is DesignTimeContentObject && !this.IsFilteredOut((DesignTimeContentObject)localProperty.Value))
                        {
                            IPropertyDataAccessor localPropertyAccessor = this.CreatePropertyAccessor(localProperty, localCategoryName);
                            // Null means the property was rejected by the identifier or white-list
                            // checks.
                            if (localPropertyAccessor != null)
                            {
                                localAccessorList.Add(localPropertyAccessor);
                            }
                        }
                    }
                }
            }
            return localAccessorList;
        }

        protected IPropertyDataAccessor CreatePropertyAccessor(DesignTimeProperty property, string defaultCategory)
        {
            // Hides the identifier property unless SetShowIdentifier(true) was called.
            if (!this.showIdentifier && property.Description == BaseContentClass.PropertyIdentifier)
            {
                return null; // do not show identifier
            }

            if (!this.IsWhiteListed(property.Description))
            {
                return null; // ignore properties not on white-list
            }

            string categoryName = property.Description.Category;
            // A property's own category takes precedence over the default passed in.
            if (string.IsNullOrEmpty(categoryName))
            {
                categoryName = defaultCategory;
            }

            IPropertyDataAccessor resultPdA;
            // Size and thickness properties are checked first and get the proportional-value
            // template; everything else goes to CreateSpecialPropertyAccessor.
            if (property.Description.Type == Size2DProperty.Type)
            {
                resultPdA = new Size2DActionPadPropertyDataAccessor(property, categoryName, ContentActionPadTemplateNameCache.ProportionalValuePropertyTemplateKey, this.undoRedoManager, this.focus);
            }
            else if (property.Description.Type == Thickness2DProperty.Type)
            {
                resultPdA = new ThicknessActionPadPropertyDataAccessor(property, categoryName, ContentActionPadTemplateNameCache.ProportionalValuePropertyTemplateKey, this.undoRedoManager, this.focus);
            }
            else
            {
                resultPdA = this.CreateSpecialPropertyAccessor(property, categoryName);
            }
            return resultPdA;
        }

        protected IPropertyDataAccessor CreateSpecialPropertyAccessor(DesignTimeProperty property, string category)
        {
            // Checks run in order and the first match wins, so an enum property carrying the
            // multi-line attribute still gets the enum accessor.
            ContentObjectPropertyType propertyType = property.Description.Type;

            if (propertyType == ProPhotoColorProperty.Type)
            {
                return new ProPhotoColorActionPadPropertyDataAccessor(property, category, null, this.undoRedoManager, this.focus);
            }

            if (propertyType is IEnumPropertyTypeBase)
            {
                return new EnumActionPadPropertyDataAccessor(property, category, null, this.undoRedoManager, this.focus);
            }

            if (propertyType == ApFontFamilyStringProperty.Type)
            {
                return new FontFamilyActionPadPropertyDataAccessor(property, category, null, new FontFamilyStringToFontFamilyConverter(), this.undoRedoManager, this.focus);
            }

            if (propertyType == ColorActionObjectProperty.Type)
            {
                return new CollectionActionPadPropertyDataAccessor(property, category, null, new ApActionObjectToStringConverter(this.actionPadLibrary.ColorActionObjects), this.undoRedoManager, this.focus);
            }

            if (propertyType == StateActionObjectProperty.Type)
            {
                return new StateActionObjectActionPadPropertyDataAccessor(property, category, ContentActionPadTemplateNameCache.ProportionalValuePropertyTemplateKey, this.undoRedoManager, this.focus);
            }

            // When reached through CreatePropertyAccessor, this branch runs only if showIdentifier
            // is true, because the identifier is rejected earlier otherwise.
            if (property.Description == BaseContentClass.PropertyIdentifier)
            {
                return new UniqueActionPadPropertyDataAccessor(property, category, null, this.undoRedoManager, this.focus);
            }

            if (property.Description.HasAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyMultiLineAttribute.AttributeID))
            {
                return new MultiLineStringActionPadPropertyDataAccessor(property, category, null, this.undoRedoManager, this.focus);
            }

            // Any property not matched above gets the plain accessor with no template key.
            return new ActionPadPropertyDataAccessor(property, category, null, this.undoRedoManager, this.focus);
        }

        private bool IsFilteredOut(DesignTimeContentObject contentObject)
        {
            // A missing referenced object counts as filtered out, so a null object reference never
            // makes a property pass.
            if (contentObject == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.filter))
            {
                // With no filter, every non-null object is kept.
                return false;
            }

            DesignTimeProperty identifierProperty = contentObject.GetProperty(BaseContentClass.PropertyIdentifier);
            foreach (DesignTimeProperty property in contentObject.Properties)
            {
                // Keeps the object if any inspectable property, excluding the identifier unless it
                // is shown, matches. A property matches if it references an object that is not
                // filtered out (checked recursively) or if its display name contains the filter
                // ignoring case.
                if (property.Description.HasAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyInspectableAttribute.AttributeID) && (this.showIdentifier || identifierProperty != property) && (property.Description.Type is ObjectRefPropertyType && property.Value is DesignTimeContentObject && !this.IsFilteredOut((DesignTimeContentObject)property.Value) || property.Description.DisplayName.ToLowerInvariant().Contains(this.filter.ToLowerInvariant())))
                {
                    return false;
                }
            }
            // No property matched, so the object is filtered out.
            return true;
        }
        private bool IsWhiteListed(ContentObjectPropertyDescriptor propertyDescriptor)
        {
            if(this.useThemeWhiteList)
            {
                // Membership is tested with ==, so the descriptor must compare equal to one listed
                // in WhiteListForTheme.
                return this.actionPadLibrary.WhiteListForTheme.Any(descriptor => descriptor == propertyDescriptor);
            }
            // Without the theme white-list, every property passes.
            return !false;
        }
    }
}
