namespace Scripting
{
    using System;
    using System.Collections.Generic;

    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ActionPad runtime objects.
    /// </summary>
    /// <remarks>
    /// Used to create new ActionPad instances for triggering/control animation in Sympheither (while in Tap Mode).
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPad : IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets a settings parameter associated with the ActionPad instance, which accepts a string.
        /// </summary>
        /// <remarks>
        /// The settings parameter could be used to configure a setting on the ActionPad (e.g. save the name of the video being played by the pad when needed) or triggering a preset.
        /// </remarks>
        string Settings { get; set; }
    }

    /// <summary>
    /// Script-facing wrapper for an ActionPad page. Like the control wrappers, it passes every
    /// value straight through to the live content object.
    /// </summary>
    public class ActionPad : IActionPad
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyHtml;
        private readonly RuntimeProperty _propertyItems;
        private readonly RuntimeProperty _propertyActive;
        private readonly RuntimeProperty _propertyShowTab;
        private readonly RuntimeProperty _propertyTabBarBackgroundColor;
        private readonly RuntimeProperty _propertyTabBarBackgroundImage;
        private readonly RuntimeProperty _propertyTabBarImageHorizontalAlignment;
        private readonly RuntimeProperty _propertyTabBarImageVerticalAlignment;
        private readonly RuntimeProperty _propertyTabBarImageArrangement;
        private readonly RuntimeProperty _propertyPageId;
        private readonly RuntimeProperty _propertyPageNumber;
        private readonly RuntimeProperty _propertyIndex;
        private readonly RuntimeProperty _propertySettings;

        /// <summary>
        /// Property handles are resolved once here; each accessor then reuses its cached handle.
        /// </summary>
        public ActionPad(RuntimeContentObject runtimeContentObject)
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
            _propertyIndex = _runtimeContentObject.FindPropertyByIdentifier("Index");
            _propertySettings = _runtimeContentObject.FindPropertyByIdentifier("Settings");
        }

        /// <summary>
        /// Gets the associated runtime content object.
        /// </summary>
        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        /// <summary>
        /// Gets the Identifier of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        /// <summary>
        /// Gets the DisplayName of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        /// <summary>
        /// Gets or sets the Html of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string Html
        {
            get { return (string)_propertyHtml.Value; }
            set { _propertyHtml.Value = value; }
        }
        /// <summary>
        /// Gets or sets the Items of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public IApItems[] Items
        {
            get
            {
                // An unset list yields null rather than an empty array, so callers must check for
                // null before using Count or Length.
                if(_propertyItems.Value == null)
                    return null;

                var listObject = (IList<RuntimeContentObject>)_propertyItems.Value;
                if(listObject == null) 
                    return null;

                // The result has one slot per child, in the same order. Children that are skipped
                // or cannot be wrapped leave a null slot instead of shortening the array: for 3
                // children where the middle one is skipped, the result is [item, null, item].
                var loaded = new IApItems[listObject.Count];

                for(int i=0; i < listObject.Count; i++)
                {
                    var child = listObject[i];

                    // Only children whose content class is listed as a base scripting class are
                    // wrapped; any other child stays null in the result.
                    if(!ScriptClassesInfo.BaseClasses.Contains(ScriptClassesInfo.GetWrapperName(child.Type.ContentClass.Identifier)))
                        continue;

                    // The wrapper type is found by name, as the wrappers' namespace plus the wrapper name of the child's
                    // type identifier. The false argument makes a missing type return null instead
                    // of throwing, which also leaves a null slot.
                    var type = Type.GetType("Scripting." + ScriptClassesInfo.GetWrapperName(child.Type.Identifier), false);
                    
                    if(type != null)
                        loaded[i] = Activator.CreateInstance(type, child) as IApItems;
                }

                // A new array is built on every read, so changing its slots does not write back;
                // assign the array to Items to store changes.
                return loaded;
            }
            set 
            {
                // Assigning null clears the whole list rather than storing an empty one.
                if(value == null)
                {
                    _propertyItems.Value = null;
                    return;
                }

                // Length and order match the input, so a null slot read from the getter writes
                // back as a null entry.
                var items = new RuntimeContentObject[value.Length];

                for(var i=0; i < items.Length; i++)
                    items[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;

                // Replaces the whole stored list in one assignment; there is no per-item add or
                // remove.
                _propertyItems.Value = items;
            }
        }
        /// <summary>
        /// Gets the Active of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public bool Active
        {
            // Read-only; it reflects state kept by the content object. Unboxing throws if the
            // value is unset.
            get { return (bool)_propertyActive.Value; }
        }
        /// <summary>
        /// Gets or sets the ShowTab of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public bool ShowTab
        {
            get { return (bool)_propertyShowTab.Value; }
            set { _propertyShowTab.Value = value; }
        }
        /// <summary>
        /// Gets or sets the TabBarBackgroundColor of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public ProPhotoGradient TabBarBackgroundColor
        {
            // Stored as a gradient object, passed through by reference.
            get { return (ProPhotoGradient)_propertyTabBarBackgroundColor.Value; }
            set { _propertyTabBarBackgroundColor.Value = value; }
        }

        /// <summary>
        /// Gets or sets the perform horizontal image arrangement of the tab action pad.
        /// </summary>
        /// <remarks>
        /// Concerns the image set in the TabBarBackgroundImage method.
        /// </remarks>
        public ApHorizontalAlignmentMode TabBarImageHorizontalAlignment
        {
            // Unboxed as an enum; the stored value must be of this exact enum type or the cast
            // throws.
            get { return (ApHorizontalAlignmentMode)_propertyTabBarImageHorizontalAlignment.Value; }
            set { _propertyTabBarImageHorizontalAlignment.Value = value; }
        }

        /// <summary>
        /// Gets or sets the perform vertical image arrangement of the tab action pad.
        /// </summary>
        /// <remarks>
        /// Concerns the image set in the TabBarBackgroundImage method.
        /// </remarks>
        public ApVerticalAlignmentMode TabBarImageVerticalAlignment
        {
            get { return (ApVerticalAlignmentMode)_propertyTabBarImageVerticalAlignment.Value; }
            set { _propertyTabBarImageVerticalAlignment.Value = value; }
        }

        /// <summary>
        /// Gets or sets the image arrangement mode of the tab action pad.
        /// </summary>
        /// <remarks>
        /// Concerns the image set in the TabBarBackgroundImage method.
        /// </remarks>
        public ApArrangementMode TabBarImageArrangement
        {
            get { return (ApArrangementMode)_propertyTabBarImageArrangement.Value; }
            set { _propertyTabBarImageArrangement.Value = value; }
        }
        /// <summary>
        /// Gets or sets the PageId of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string PageId
        {
            get { return (string)_propertyPageId.Value; }
            set { _propertyPageId.Value = value; }
        }
        /// <summary>
        /// Gets or sets the PageNumber of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public int PageNumber
        {
            // PageNumber and Index are separate int properties; nothing here keeps them in step.
            get { return (int)_propertyPageNumber.Value; }
            set { _propertyPageNumber.Value = value; }
        }
        /// <summary>
        /// Gets or sets the Index of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public int Index
        {
            get { return (int)_propertyIndex.Value; }
            set { _propertyIndex.Value = value; }
        }

        /// <summary>
        /// Gets or sets a settings parameter associated with the ActionPad instance, which accepts a string.
        /// </summary>
        /// <remarks>
        /// The settings parameter could be used to configure a setting on the ActionPad (e.g. save the name of the video being played by the pad when needed) or triggering a preset.
        /// </remarks>
        /// 
        public string Settings
        {
            get { return (string)_propertySettings.Value; }
            set { _propertySettings.Value = value; }
        }
        /// <summary>
        /// Lets this page be unwrapped back to its runtime object.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
