/*
 * Wraps a runtime content object as a typed ActionPad for scripts. The constructor looks up each
 * named property once and keeps the handle. Each accessor then reads or writes that property's
 * Value, casting it to the declared type. The wrapper stores no values of its own: every read and
 * write goes to the underlying object. Items is the one accessor that converts. Its getter turns
 * the stored list of content objects into wrapper instances by reflection, and its setter unwraps
 * them back into an array of content objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Scripting
{
    public class ActionPad : IActionPad, IRuntimeContentObject
    {
        /// <summary>
        /// The wrapped content object. Every property handle below comes from it, and
        /// GetRuntimeContentObject returns it unchanged.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        /// <summary>
        /// Property handles resolved once in the constructor. Here each field name matches its
        /// identifier string, so adding a property needs both a field and a lookup line.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyHtml;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyItems;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyActive;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyShowTab;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyTabBarBackgroundColor;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyTabBarBackgroundImage;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyTabBarImageHorizontalAlignment;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyTabBarImageVerticalAlignment;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyTabBarImageArrangement;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyPageId;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNumber;
        private readonly Torverex.Content.Model.RuntimeProperty _propertySettings;

        /// <summary>
        /// Resolves every property by identifier up front, so accessors don't search on each use.
        /// The argument is used immediately, so a null object fails here with
        /// NullReferenceException rather than on first access.
        /// </summary>
        public ActionPad(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyHtml = _runtimeContentObject.FindPropertyByIdentifier("Html");
            _propertyItems = _runtimeContentObject.FindPropertyByIdentifier("Items");
            _propertyActive = _runtimeContentObject.FindPropertyByIdentifier("Active");
            _propertyShowTab = _runtimeContentObject.FindPropertyByIdentifier("ShowTab");
            _propertyTabBarBackgroundColor = _runtimeContentObject.FindPropertyByIdentifier("TabBarBackgroundColor");
            _propertyTabBarBackgroundImage = _runtimeContentObject.FindPropertyByIdentifier("TabBarBackgroundImage");
            _propertyTabBarImageHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TabBarImageHorizontalAlignment");
            _propertyTabBarImageVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TabBarImageVerticalAlignment");
            _propertyTabBarImageArrangement = _runtimeContentObject.FindPropertyByIdentifier("TabBarImageArrangement");
            _propertyPageId = _runtimeContentObject.FindPropertyByIdentifier("PageId");
            _propertyPageNumber = _runtimeContentObject.FindPropertyByIdentifier("PageNumber");
            _propertySettings = _runtimeContentObject.FindPropertyByIdentifier("Settings");
        }

        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // Read-only through this wrapper. This is a reference cast: a null Value gives null,
            // and a non-string Value throws InvalidCastException.
            get { return ((string) (_propertyIdentifier.Value)); }
        }

        public string DisplayName
        {
            get { return ((string) (_propertyDisplayName.Value)); }
        }

        public string Html
        {
            get { return ((string) (_propertyHtml.Value)); }
            set { _propertyHtml.Value = value; }
        }

        /// <summary>
        /// Converts between the stored list of content objects and script wrappers, matching them
        /// position by position.
        /// </summary>
        public IApItems[] Items
        {
            get 
            {
                // When no list is stored, the getter returns null rather than an empty array, so
                // callers must check for null before reading Length.
                if (_propertyItems.Value == null)
                {
                    return null;
                }
                // Casts the stored value to a list of content objects. A stored value of any other
                // type throws InvalidCastException here.
                IList<Torverex.Content.Model.RuntimeContentObject> list = (IList<Torverex.Content.Model.RuntimeContentObject>)(_propertyItems.Value);
                if (list == null)
                {
                    return null;
                }
                // The result has the list's length, and slot i always corresponds to list[i], even
                // when that slot is left null.
                var returnValue = new IApItems[list.Count];
                // Only items whose content class identifier is in ScriptClassesInfo.BaseClasses
                // get a wrapper. Every other slot stays null.
                for (int i = 0; i < list.Count; i++)
                    if (ScriptClassesInfo.BaseClasses.Contains(list[i].Type.ContentClass.Identifier))
                    {
                        // Finds the wrapper type by convention: this class's namespace plus the
                        // item type's own identifier, not its content class's. For example, an
                        // item whose type identifier is ActionPadColorPickerControl resolves to
                        // Scripting.ActionPadColorPickerControl.
                        String itemClassName = typeof(ActionPad).Namespace + "." + list[i].Type.Identifier;
                        // Passing false makes an unknown name return null instead of throwing, so
                        // an unmatched item leaves a null slot. Because the name has no assembly
                        // part, the search covers only the calling assembly and the core library.
                        Type itemClassType = Type.GetType(itemClassName, false);
                        if (itemClassType != null)
                        {
                            // Calls the wrapper's constructor that takes the content object. The
                            // as-cast yields null if the created type doesn't implement IApItems.
                            returnValue[i] = Activator.CreateInstance(
                                itemClassType,
                                new object[] { list[i] }) as IApItems;
                        };
                    };
                // Each get builds a fresh array and fresh wrappers, so assigning into the returned
                // array changes nothing stored. To change the items, write the whole array back
                // through the setter.
                return returnValue;                       
            }
            set 
            {
                // Null clears the stored value instead of storing an empty array.
                if (value == null)
                {
                    _propertyItems.Value = null;
                }
                else
                {
                    // Builds a new array and stores it in place of the previous value. The
                    // caller's array itself is not kept.
                    var items = new Torverex.Content.Model.RuntimeContentObject[value.Length];
                    for (int i = 0; i < items.Length; i++)
                    {
                        // Null entries stay null in place, so positions survive a get/set round
                        // trip. Other entries are unwrapped to their content object.
                        items[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
                    }
                    _propertyItems.Value = items;
                }
            }
        }

        /// <summary>
        /// Read-only. Unboxing a null Value to bool throws NullReferenceException.
        /// </summary>
        public bool Active
        {
            get { return ((bool) (_propertyActive.Value)); }
        }

        public bool ShowTab
        {
            get { return ((bool) (_propertyShowTab.Value)); }
            set { _propertyShowTab.Value = value; }
        }

        /// <summary>
        /// The getter casts the stored value back to the gradient type with no conversion.
        /// </summary>
        public Torverex.Scripting.Compatibility.ProPhotoGradient TabBarBackgroundColor
        {
            get { return ((Torverex.Scripting.Compatibility.ProPhotoGradient) (_propertyTabBarBackgroundColor.Value)); }
            set { _propertyTabBarBackgroundColor.Value = value; }
        }

        /// <summary>
        /// The setter stores the enum value, and the getter unboxes it to the same enum type. The
        /// vertical alignment and arrangement properties below follow the same pattern.
        /// </summary>
        public Torverex.Content.ActionPad.Controls.ContentModel.ApHorizontalAlignmentMode TabBarImageHorizontalAlignment
        {
            get { return ((Torverex.Content.ActionPad.Controls.ContentModel.ApHorizontalAlignmentMode) (_propertyTabBarImageHorizontalAlignment.Value)); }
            set { _propertyTabBarImageHorizontalAlignment.Value = value; }
        }

        public Torverex.Content.ActionPad.Controls.ContentModel.ApVerticalAlignmentMode TabBarImageVerticalAlignment
        {
            get { return ((Torverex.Content.ActionPad.Controls.ContentModel.ApVerticalAlignmentMode) (_propertyTabBarImageVerticalAlignment.Value)); }
            set { _propertyTabBarImageVerticalAlignment.Value = value; }
        }

        public Torverex.Content.ActionPad.Controls.ContentModel.ApArrangementMode TabBarImageArrangement
        {
            get { return ((Torverex.Content.ActionPad.Controls.ContentModel.ApArrangementMode) (_propertyTabBarImageArrangement.Value)); }
            set { _propertyTabBarImageArrangement.Value = value; }
        }

        public string PageId
        {
            get { return ((string) (_propertyPageId.Value)); }
            set { _propertyPageId.Value = value; }
        }

        /// <summary>
        /// Unboxing to int throws on a null Value, so the property must hold a number before it is
        /// first read.
        /// </summary>
        public int PageNumber
        {
            get { return ((int) (_propertyPageNumber.Value)); }
            set { _propertyPageNumber.Value = value; }
        }

        /// <summary>
        /// The one member IActionPad declares, passed through as a plain string.
        /// </summary>
        public string Settings
        {
            get { return ((string) (_propertySettings.Value)); }
            set { _propertySettings.Value = value; }
        }

        /// <summary>
        /// Returns the exact object the constructor received. The Items setter calls this on each
        /// wrapper to unwrap it.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
