/*
 * Keeps an ApSliderData object in step with a slider's runtime properties and passes a full JSON
 * snapshot of it to FireApScriptContentUpdated after each change. OnInitializing copies the
 * design-time specification into Data, builds the action and settings keys, and calls
 * FireApScriptContentUpdated once. After that, OnPropertyChanged routes each recognised property
 * to an Update method that writes one field of Data and serializes all of Data again, keyed by
 * Data.ID and Data.ParentID. The fader value has two routes: SetExternalValue raises a shared flag
 * around its property write, so that write is stored as the external value instead of the default
 * value.
 */
using System;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.ActionPad
{
    // The control classes are named ContentModel.X here, as in the ActionPad's own namespace.
    using ContentModel = Torverex.Content.ActionPad.Controls.ContentModel;

    /// <summary>
    /// Data is the ApSliderData instance supplied by the generic base. Every Update method writes
    /// Data and then serializes the whole object, so each notification carries the slider's
    /// complete state rather than only the field that changed.
    /// </summary>
    class ApSliderImpl : ApBaseImpl<ApSliderData>
    {
        /// <summary>
        /// True only while SetExternalValue is writing the fader property. OnPropertyChanged reads
        /// it to pick between ExternalValue and DefaultValue. This routing works only if the change
        /// notification runs inside the SetPropertyValueInternal call, before the flag is cleared.
        /// </summary>
        private bool m_bDontFireInternalContentUpdated;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ApSliderImpl"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="type">The type.</param>
        /// <param name="id">The id.</param>
        /// <param name="designTimeObjectIdentificator">The design time object identificator.</param>
        public ApSliderImpl(RuntimeContent owner, ContentObjectType type, Guid id, object designTimeObjectIdentificator) : base(owner, type, id, null, designTimeObjectIdentificator)
        {
        }

        #endregion Constructor

        /// <summary>
        /// Sets the fader value as a value that comes from outside.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetExternalValue(double value)
        {
            // Raised before the write so the resulting fader change reaches
            // UpdateConfiguredByExternalValue instead of UpdateDefaultValue.
            m_bDontFireInternalContentUpdated = true;
            SetPropertyValueInternal(ContentModel.ApSlider.PropertyFaderValue, value);
            // Cleared again so that later fader changes made through the content model are treated
            // as default-value edits.
            m_bDontFireInternalContentUpdated = false;
        }

        /// <summary>
        /// Sets the visibility of the slider.
        /// </summary>
        /// <param name="value">The visibility.</param>
        public void SetIsVisible(bool value)
        {
            // Goes through the ordinary property path. When the change is reported back,
            // OnPropertyChanged hands it to UpdateIsVisible, which stores it and sends a snapshot.
            SetPropertyValue(ContentModel.ApRect.PropertyVisible, value);
        }

        #region ContentObjectImpl Overrides

        /// <summary>
        /// Initializes the with specified schema type and key.
        /// </summary>
        /// <param name="specification">The content object specification to use for initialization.</param>
        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            // The base initialization runs first; the specification's values are copied into Data
            // only after it returns.
            base.OnInitializing(specification);

            //Basic
            Data.ID = specification.GetPropertyValue(ContentModel.ApBasic.PropertyId);
            Data.ParentID = specification.GetPropertyValue(ContentModel.ApBasic.PropertyParentId);
            Data.LeftTopPosition = specification.GetPropertyValue(ContentModel.ApRect.PropertyPosition);
            Data.WidthHeightSize = specification.GetPropertyValue(ContentModel.ApRect.PropertySize);
            // The initial tag comes from the specification's type identifier, not from
            // ApBasic.PropertyTag. A later change to that property replaces it through UpdateTag.
            Data.Tag = specification.Type.Identifier;

            //Rect
            Data.ZIndex = specification.GetPropertyValue(ContentModel.ApRect.PropertyZIndex);

            // Slider
            Data.StepValue = specification.GetPropertyValue(ContentModel.ApSlider.PropertyStepValue);
            Data.OrientationMode = specification.GetPropertyValue(ContentModel.ApSlider.PropertyOrientation);

            // Images and trackbar gradients are set here through Data's setter methods.
            // UpdateBackgroundMedia and UpdateThumbMedia later assign freshly wrapped ApMedia
            // objects instead.
            Data.SetBackgroundImage(specification.GetPropertyValue(ContentModel.ApSlider.PropertyBackground));

            // Max, min and step are stored exactly as given, both here and in their Update
            // methods. Nothing compares them with one another.
            Data.MaxValue = specification.GetPropertyValue(ContentModel.ApSlider.PropertyMaxValue);
            Data.MinValue = specification.GetPropertyValue(ContentModel.ApSlider.PropertyMinValue);
            Data.IsTrackBarVisible = specification.GetPropertyValue(ContentModel.ApSlider.PropertyTrackbarVisible);
            Data.SetTrackbarBackground(specification.GetPropertyValue(ContentModel.ApSlider.PropertyTrackbarBackground));
            Data.SetTrackbarHighlight(specification.GetPropertyValue(ContentModel.ApSlider.PropertyTrackbarHighlight));
            Data.SetThumbImage(specification.GetPropertyValue(ContentModel.ApSlider.PropertyThumbImage));
            // The designed fader value becomes DefaultValue, and LastValueFromExternal starts
            // false, so a new slider reports the designed value until an external value arrives.
            Data.DefaultValue = specification.GetPropertyValue(ContentModel.ApSlider.PropertyFaderValue);
            Data.LastValueFromExternal = false;

            //Rect
            Data.IsVisible = specification.GetPropertyValue(ContentModel.ApRect.PropertyVisible);
            Data.ShapeMode = specification.GetPropertyValue(ContentModel.ApSlider.PropertyShape);
            Data.SetThumbColor(specification.GetPropertyValue(ContentModel.ApSlider.PropertyThumbColor));
            Data.TrackWidth = specification.GetPropertyValue(ContentModel.ApSlider.PropertyTrackWidth);

            // Built as DisplayName, separator, ID, separator, fader identifier. For example, it
            // takes the shape "<display><sep><ID><sep><fader>". It uses the object's own ID
            // member, not the Data.ID just read from the specification.
            Data.ActionKey = ContentModel.ApSlider.Type.ContentClass.DisplayName + Constants.SEPARATOR + ID + Constants.SEPARATOR + ContentModel.ApSlider.PropertyFaderValue.Identifier;

            // for widget
            Data.SettingsRequest = ContentModel.ApSlider.Type.ContentClass.DisplayName + Constants.SEPARATOR + ID + Constants.SEPARATOR + ContentModel.ApBasic.PropertySettings.Identifier;

            // Sent once, after every field has been filled, so the first snapshot already holds
            // the complete initial state.
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="property">The property.</param>
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            // The base handling runs before the property is mirrored into Data.
            base.OnPropertyChanged(property);

            // Basic 
            if (property.Description == ContentModel.ApBasic.PropertyId)
            {
                // Each branch casts to the RuntimeProperty type it expects. If the property's
                // actual type differs, the cast throws InvalidCastException.
                UpdateID(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ContentModel.ApBasic.PropertyParentId)
            {
                UpdateParentID(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ContentModel.ApBasic.PropertyTag)
            {
                UpdateTag(((RuntimeProperty<string>)property).Value);
            }
            // Rect 
            else if (property.Description == ContentModel.ApRect.PropertyZIndex)
            {
                UpdateZIndex(((RuntimeProperty<int>)property).Value);
            }
            else if (property.Description == BaseContentClass.PropertyIdentifier)
            {
                // The content object's own identifier and display name go into ActionPadID and
                // ActionPadDisplayName. These are separate from Data.ID, which follows
                // ApBasic.PropertyId.
                UpdateActionPadID(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == BaseContentClass.PropertyDisplayName)
            {
                UpdateActionPadDisplayName(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ContentModel.ApRect.PropertyPosition)
            {
                UpdateLeftTopPosition(((RuntimeProperty<Size2D>)property).Value);
            }
            else if (property.Description == ContentModel.ApRect.PropertySize)
            {
                UpdateWidthHeightSize(((RuntimeProperty<Size2D>)property).Value);
            }
            // Slider
            else if (property.Description == ContentModel.ApSlider.PropertyMaxValue)
            {
                UpdateMaxValue(((RuntimeProperty<double>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyMinValue)
            {
                UpdateMinValue(((RuntimeProperty<double>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyStepValue)
            {
                UpdateStepValue(((RuntimeProperty<double>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyOrientation)
            {
                UpdateOrientationMode(((RuntimeProperty<ApSliderOrientationMode>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyBackground)
            {
                // Media arrives as a library image item and is wrapped into an ApMedia by the
                // Update method.
                UpdateBackgroundMedia(((RuntimeProperty<IMediaLibraryImageItemInternal>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyTrackbarBackground)
            {
                UpdateTrackBarBackgroundMedia(((RuntimeProperty<ProPhotoGradient>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyTrackbarHighlight)
            {
                UpdateTrackbarHighlightMedia(((RuntimeProperty<ProPhotoGradient>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyThumbImage)
            {
                UpdateThumbMedia(((RuntimeProperty<IMediaLibraryImageItemInternal>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyTrackbarVisible)
            {
                UpdateTrackBarVisible(((RuntimeProperty<bool>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyFaderValue)
            {
                // The same fader property feeds two fields. The flag set by SetExternalValue
                // decides which one receives the value.
                if(m_bDontFireInternalContentUpdated)
                {
                    // Reached only from SetExternalValue. The value goes to ExternalValue, and the
                    // slider is marked as externally driven.
                    UpdateConfiguredByExternalValue(((RuntimeProperty<double>)property).Value);
                }
                else
                {
                    // Any other change of the fader property is treated as a new default value.
                    UpdateDefaultValue(((RuntimeProperty<double>)property).Value);
                }
            }
            else if (property.Description == ContentModel.ApRect.PropertyVisible)
            {
                UpdateIsVisible(((RuntimeProperty<bool>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyShape)
            {
                UpdateShapeMode(((RuntimeProperty<ApSliderShapeMode>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyThumbColor)
            {
                UpdateThumbColor(((RuntimeProperty<ProPhotoColor>)property).Value);
            }
            else if (property.Description == ContentModel.ApSlider.PropertyTrackWidth)
            {
                // A property that matches none of the branches, for example
                // ApBasic.PropertySettings, leaves Data unchanged and sends no snapshot.
                UpdateTrackWidth(((RuntimeProperty<int>)property).Value);
            }
        }

        #region Update Properties

        /// <summary>
        /// The snapshot is sent under the new ID. ActionKey and SettingsRequest are not rebuilt
        /// here; they keep what OnInitializing built from the object's ID member.
        /// </summary>
        private void UpdateID(string id)
        {
            Data.ID = id;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// The snapshot is tagged with the new parent ID, so listeners receive it under the changed
        /// parent.
        /// </summary>
        private void UpdateParentID(string parentId)
        {
            Data.ParentID = parentId;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateZIndex(int zIndex)
        {
            Data.ZIndex = zIndex;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateIsVisible(bool isVisible)
        {
            Data.IsVisible = isVisible;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateTag(string tag)
        {
            Data.Tag = tag;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateActionPadID(string id)
        {
            Data.ActionPadID = id;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateActionPadDisplayName(string name)
        {
            Data.ActionPadDisplayName = name;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Position is carried as a Size2D, the same type used for the size.
        /// </summary>
        private void UpdateLeftTopPosition(Size2D position)
        {
            Data.LeftTopPosition = position;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateWidthHeightSize(Size2D size)
        {
            Data.WidthHeightSize = size;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Each call wraps the item in a new ApMedia, replacing whatever object OnInitializing set
        /// through SetBackgroundImage.
        /// </summary>
        private void UpdateBackgroundMedia(IMediaLibraryImageItemInternal value)
        {
            Data.BackgroundMedia = new ApMedia(value);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Works like UpdateBackgroundMedia, but for the thumb image, replacing what SetThumbImage
        /// set at initialization.
        /// </summary>
        private void UpdateThumbMedia(IMediaLibraryImageItemInternal value)
        {
            Data.ThumbMedia = new ApMedia(value);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Goes through the same setter OnInitializing uses, so the initial value and later values
        /// are stored in the same way.
        /// </summary>
        private void UpdateTrackBarBackgroundMedia(ProPhotoGradient value)
        {
            Data.SetTrackbarBackground(value);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateTrackbarHighlightMedia(ProPhotoGradient value)
        {
            Data.SetTrackbarHighlight(value);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateTrackBarVisible(bool value)
        {
            Data.IsTrackBarVisible = value;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateStepValue(double value)
        {
            Data.StepValue = value;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateMinValue(double value)
        {
            Data.MinValue = value;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateMaxValue(double value)
        {
            Data.MaxValue = value;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateOrientationMode(ApSliderOrientationMode value)
        {
            Data.OrientationMode = value;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateShapeMode(ApSliderShapeMode value)
        {
            Data.ShapeMode = value;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateThumbColor(ProPhotoColor value)
        {
            Data.SetThumbColor(value);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdateTrackWidth(int value)
        {
            Data.TrackWidth = value;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Clears LastValueFromExternal but leaves ExternalValue alone. Example:
        /// SetExternalValue(0.7) stores ExternalValue 0.7 and sets the flag true. A content edit to
        /// 0.3 afterwards gives DefaultValue 0.3 with the flag false, while ExternalValue stays
        /// 0.7.
        /// </summary>
        private void UpdateDefaultValue(double value)
        {
            Data.DefaultValue = value;
            Data.LastValueFromExternal = false;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// LastValueFromExternal set to true tells the consumer of the snapshot that ExternalValue
        /// is the most recent fader value. DefaultValue keeps the designed value.
        /// </summary>
        private void UpdateConfiguredByExternalValue(double value)
        {
            Data.ExternalValue = value;
            Data.LastValueFromExternal = true;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        #endregion

        /// <summary>
        /// Re-reads the current background and thumb properties and wraps them again. Each Update
        /// call sends its own snapshot, so two are sent in a row. The gradients, the thumb color
        /// and all other fields are left as they are.
        /// </summary>
        public override void Rebuilt()
        {
            UpdateBackgroundMedia(GetPropertyValue(ContentModel.ApSlider.PropertyBackground));
            UpdateThumbMedia(GetPropertyValue(ContentModel.ApSlider.PropertyThumbImage));
        }
        #endregion ContentObjectImpl Overrides
    }
}
