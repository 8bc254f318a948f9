/*
 * Creates and runs the runtime object for an action-pad color picker. The factory builds
 * ApColorPickerImpl objects, and each one keeps an ApColorPickerData snapshot in step with its
 * content properties. OnInitializing fills the snapshot from the design-time specification and
 * raises one content-updated event. After that, OnPropertyChanged sends each recognized property
 * change to a private setter, which writes one field and raises the event again with the whole
 * snapshot serialized to JSON. UpdateColor and the RGB mapping connect the picker to another
 * object's Color property and to the ApTab instances that list it as a child.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.ActionPad
{
    class ApColorPickerFactory : ContentObjectFactory
    {
        /// <summary>
        /// A single static factory instance, created when the class is first used.
        /// </summary>
        public static ApColorPickerFactory K = new ApColorPickerFactory();

        /// <summary>
        /// Binds this factory to the color picker content type, and CreateInstance passes
        /// ManufacturedType on as the new object's type.
        /// </summary>
        public ApColorPickerFactory() : base(ApColorPicker.Type)
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new ApColorPickerImpl(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }
    }

    class ApColorPickerImpl : ApBaseImpl<ApColorPickerData>
    {
        /// <summary>
        /// The last color given to UpdateColor, used only to skip repeated updates. It starts as
        /// default(ProPhotoColor). It is not set by OnInitializing or by PropertyColor changes, so
        /// it can differ from the default stored in Data.
        /// </summary>
        private ProPhotoColor _DefaultColor;

        public ApColorPickerImpl(RuntimeContent owner, ContentObjectType type, Guid id, object designTimeObjectIdentificator) : base(owner, type, id, null, designTimeObjectIdentificator)
        {
        }

        /// <summary>
        /// Uses ProPhotoColor's != operator. For a new value, SetDefault stores it in Data and
        /// raises an update, then SetColor writes it into the mapped RGB object. Calling twice with
        /// the same color does nothing the second time.
        /// </summary>
        public void UpdateColor(ProPhotoColor value)
        {
            if (_DefaultColor != value)
            {
                _DefaultColor = value;
                SetDefault(value);
                SetColor(value);
            }
        }
        /// <summary>
        /// Goes through the runtime property rather than writing Data. Data.IsVisible follows only
        /// when the change reaches OnPropertyChanged and SetIsVisible.
        /// </summary>
        public void SetVisible(bool visible)
        {
            SetPropertyValue(ApRect.PropertyVisible, visible);
        }

        public bool IsMapped()
        {
            return Data.IsMappedToContentObject();
        }

        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            // The base initialization runs before Data is filled from the specification.
            base.OnInitializing(specification);
            Data.ID = specification.GetPropertyValue(ApBasic.PropertyId);
            Data.ParentID = specification.GetPropertyValue(ApBasic.PropertyParentId);
            Data.LeftTopPosition = specification.GetPropertyValue(ApRect.PropertyPosition);
            Data.WidthHeightSize = specification.GetPropertyValue(ApRect.PropertySize);
            Data.Tag = specification.Type.Identifier;
            Data.ZIndex = specification.GetPropertyValue(ApRect.PropertyZIndex);
            // Calls Data's own methods, not the private setters. Each field therefore raises no
            // event of its own, and no tab rebuild happens during initialization.
            Data.SetDefault(specification.GetPropertyValue(ApBasicColorPicker.PropertyColor));
            Data.SetBackground(specification.GetPropertyValue(ApBasicColorPicker.PropertyBackground));
            Data.ShapeMode = specification.GetPropertyValue(ApBasicColorPicker.PropertyShape);
            Data.SetMapToRgb(specification.GetPropertyValue(ApAdvanceColorPicker.PropertyMaptoRgb));
            Data.IsVisible = specification.GetPropertyValue(ApRect.PropertyVisible);
            Data.HsvColor = specification.GetPropertyValue(ApBasicColorPicker.PropertyHsv);
            // Each request key has the form "<display name>,<this object's ID>,<property
            // identifier>". The three keys differ only in the last part: color, last-updated and
            // HSV.
            Data.ColorRequest = ApColorPicker.Type.ContentClass.DisplayName + "," + ID.ToString() + "," +
                                ApBasicColorPicker.PropertyColor.Identifier;
            Data.SettingsRequest = ApColorPicker.Type.ContentClass.DisplayName + "," + ID.ToString() + "," +
                                ApBasic.PropertyLastUpdated.Identifier;
            Data.HsvRequest = ApColorPicker.Type.ContentClass.DisplayName + "," + ID.ToString() + "," +
                                ApBasicColorPicker.PropertyHsv.Identifier;
            // One event carries the fully initialized snapshot.
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            base.OnPropertyChanged(property);
            // Matches on the property's description object. Each cast must match that property's
            // value type, or an InvalidCastException is thrown. Properties not listed here get
            // only the base handling. A PropertyColor change updates Data's default but does not
            // reach the mapped RGB object or _DefaultColor, unlike UpdateColor.
            if (property.Description == ApBasic.PropertyId)
                SetID(((RuntimeProperty<String>) property).Value);
            else if (property.Description == ApBasic.PropertyParentId)
                SetParentId(((RuntimeProperty<String>)property).Value);
            else if (property.Description == ApBasic.PropertyTag)
                SetTag(((RuntimeProperty<String>)property).Value);
            else if (property.Description == ApRect.PropertyZIndex)
                SetZIndex(((RuntimeProperty<int>)property).Value);
            else if (property.Description == BaseContentClass.PropertyIdentifier)
                SetActionPadId(((RuntimeProperty<String>)property).Value);
            else if (property.Description == BaseContentClass.PropertyDisplayName)
                SetActionPadDisplayName(((RuntimeProperty<String>)property).Value);
            else if (property.Description == ApRect.PropertyPosition)
                SetPosition(((RuntimeProperty<Size2D>)property).Value);
            else if (property.Description == ApRect.PropertySize)
                SetSize(((RuntimeProperty<Size2D>)property).Value);
            else if (property.Description == ApBasicColorPicker.PropertyColor)
                SetDefault(((RuntimeProperty<ProPhotoColor>)property).Value);
            else if (property.Description == ApBasicColorPicker.PropertyHsv)
                SetHsv(((RuntimeProperty<String>)property).Value);
            else if (property.Description == ApAdvanceColorPicker.PropertyMaptoRgb)
                SetMapToRgb(((RuntimeProperty<ColorActionObject>)property).Value);
            else if (property.Description == ApBasicColorPicker.PropertyBackground)
                SetBackground(((RuntimeProperty<ProPhotoGradient>)property).Value);
            else if (property.Description == ApBasicColorPicker.PropertyShape)
                SetShapeMode(((RuntimeProperty<ApColorPickerShapeMode>)property).Value);
            else if (property.Description == ApRect.PropertyVisible)
                SetIsVisible(((RuntimeProperty<bool>)property).Value);
        }

        /// <summary>
        /// Every setter below except SetColor follows the same pattern. It writes one field, then
        /// serializes all of Data again, so listeners always receive a full snapshot and never a
        /// delta.
        /// </summary>
        private void SetID(string value)
        {
            Data.ID = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void SetParentId(string value)
        {
            Data.ParentID = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void SetZIndex(int value)
        {
            Data.ZIndex = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void SetIsVisible(bool value)
        {
            Data.IsVisible = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void SetTag(string value)
        {
            Data.Tag = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void SetActionPadId(string value)
        {
            Data.ActionPadID = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void SetActionPadDisplayName(string value)
        {
            Data.ActionPadDisplayName = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void SetPosition(Size2D value)
        {
            Data.LeftTopPosition = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void SetSize(Size2D value)
        {
            Data.WidthHeightSize = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void SetDefault(ProPhotoColor value)
        {
            Data.SetDefault(value);
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void SetHsv(string value)
        {
            Data.HsvColor = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        /// <summary>
        /// Both fields are cleared first, so a null value or one without a Spec removes the
        /// mapping. For a spec of type T with ID g, the result is ActionGuidRgb "g" and
        /// ActionKeyRgb "T,g,actionColor".
        /// </summary>
        private void SetMapToRgb(ApActionObject value)
        {
            Data.ActionGuidRgb = "";
            Data.ActionKeyRgb = "";
            if (value?.Spec != null)
            {
                Data.ActionGuidRgb = value.Spec.ID.ToString();
                Data.ActionKeyRgb = value.Spec.Type.Name + "," + Data.ActionGuidRgb + ",actionColor";
            }

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
            // Runs on every mapping change, including clearing, after the updated snapshot has
            // been sent.
            SubscribeChildOfApTab();
        }
        private void SetBackground(ProPhotoGradient value)
        {
            Data.SetBackground(value);
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void SetShapeMode(ApColorPickerShapeMode value)
        {
            Data.ShapeMode = value;
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        /// <summary>
        /// Does nothing unless both mapping fields are non-empty. It first looks the target up by
        /// identifier and then by GUID. Guid.Parse throws if ActionGuidRgb is not a GUID string. If
        /// the object or its Color property is not found, the color is silently dropped.
        /// </summary>
        private void SetColor(ProPhotoColor id)
        {
            if (!String.IsNullOrEmpty(Data.ActionGuidRgb) && !String.IsNullOrEmpty(Data.ActionKeyRgb))
            {
                var instance = Owner.GetObjectByIdentifier(Data.ActionGuidRgb);
                if (instance == null)
                {
                    instance = Owner.GetInstance(System.Guid.Parse(Data.ActionGuidRgb), true);
                }

                if (instance != null)
                {
                    RuntimeProperty color = instance.FindPropertyByIdentifier(ApColorData.Color);
                    if (color != null)
                    {
                        color.Value = id;
                    }
                }
            }
        }

        /// <summary>
        /// Scans every ApTab instance and stops checking a tab's children at the first one whose ID
        /// matches this object. Each tab that contains the picker is rebuilt once. The child list
        /// is assumed to be non-null, and the cast requires each matching tab to be an ApTabImpl,
        /// or it throws.
        /// </summary>
        private void SubscribeChildOfApTab()
        {
            var allApTeb =
                Owner.GetAllInstances(ApTab.Class);
            if (allApTeb != null)
            {
                foreach (RuntimeContentObject apTab in allApTeb)
                {
                    IList<RuntimeContentObject> listChild = apTab.GetPropertyValue(ApTab.PropertyChildItems);
                    bool found = false;
                    foreach (RuntimeContentObject runtimeContentObject in listChild)
                    {
                        if (runtimeContentObject.ID.Equals(ID))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        ApTabImpl apTabImpl = (ApTabImpl)apTab;
                        apTabImpl.Rebuilt();
                    }
                }
            }
        }
    }
}
