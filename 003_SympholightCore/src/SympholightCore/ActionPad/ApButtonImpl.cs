/*
 * Runs an action pad button at show time: it keeps an ApButtonData snapshot in step with the
 * button's content properties and, after most changes, passes the whole snapshot as JSON to
 * FireApScriptContentUpdated together with the button and parent IDs. OnInitializing fills the
 * snapshot from the design-time specification and builds the request strings. OnPropertyChanged
 * then sends each changed property to a small handler that updates one field and republishes.
 * Script-facing Event_ and Method_ members either write content properties or write snapshot
 * fields directly. After a show file finishes loading, the button checks that its state target
 * still exists; if it does not, it clears the state and asks each tab that holds the button to
 * rebuild.
 */
using System;
using System.Collections.Generic;

using Torverex.Content.ActionPad;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Contracts.Internal.Content;
using Torverex.Scripting.Compatibility;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ActionPad
{
    using ContentModel = Torverex.Content.ActionPad.Controls.ContentModel;

    /// <summary>
    /// Provides all run-time properties, methods, and events for the ApButton control.
    /// </summary>
    internal class ApButtonImpl : ApBaseImpl<ApButtonData>
    {

        /// <summary>
        /// Set to true only for the duration of Method_SetIsPressed. The IsPressed branch of
        /// OnPropertyChanged checks it and republishes the snapshot only while it is set, so a
        /// pressed-state change made through that method is published and other IsPressed changes
        /// are not.
        /// </summary>
        private bool _internalSetFlag;

        /// <summary>
        /// Kept so that OnDestroy can remove the FinishLoad handler from the same manager the
        /// constructor subscribed to.
        /// </summary>
        private readonly IShowFileManager _showFileManager;

        #region Constructors

        /// <summary>
        /// Initializes the control.
        /// </summary>
        public ApButtonImpl(RuntimeContent content, ContentObjectType type, Guid id, IActionPadHandler handler, IShowFileManager fileManager, object owner) : base(content, type, id, handler, owner)
        {
            _internalSetFlag = false;
            _showFileManager = fileManager;
            // The file manager's event now holds a reference to this control, so it stays
            // reachable and keeps receiving FinishLoad until OnDestroy removes the handler.
            _showFileManager.FinishLoad += _showFileManager_FinishLoadEvent;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs after a show file has loaded and checks the button's state binding. StateTarget is
        /// read as a '/'-separated path whose second segment is the GUID of the target object. If
        /// that object can no longer be found, the binding is cleared and every tab that lists this
        /// button as a child is rebuilt. An empty or missing target, or a path with fewer than
        /// three segments, leaves everything as it is.
        /// </summary>
        void _showFileManager_FinishLoadEvent(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Data.StateTarget))
            {
                // For example, "x/<guid>/y" splits into three parts and target[1] is the GUID;
                // "x/<guid>" has only two parts and is ignored by the length check below.
                String[] target = Data.StateTarget.Split('/');
                if (target.Length >= 3)
                {
                    // Guid.Parse throws FormatException when the second segment is not a
                    // well-formed GUID, so only correctly shaped targets get past this line.
                    var obj = Owner.GetInstance(Guid.Parse(target[1]), true);
                    // A null result means the referenced object is gone, so the state binding
                    // would point at nothing.
                    if (obj == null)
                    {
                        // Clears all five state fields to empty strings, the same values
                        // Event_StateChanged uses for a null state, so the client sees an unbound
                        // state.
                        Data.StateTarget = "";
                        Data.StateOp = "";
                        Data.StateVal = "";
                        Data.StateInfo = "";
                        Data.StateValType = "";
                        // Republishes before rebuilding the tabs, so the cleared state is already
                        // in the serialized snapshot when they rebuild.
                        this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
                        // Gets every tab instance so that the code can find the tabs that contain
                        // this button.
                        List<RuntimeContentObject> tabs = Owner.GetAllInstances(ContentModel.ApTab.Class);

                        if (tabs != null)
                        {
                            foreach (RuntimeContentObject tabItem in tabs)
                            {
                                // Reads the tab's child list. A tab counts as a parent only if one
                                // of its children has the same ID as this button.
                                var parentItems = tabItem.GetPropertyValue(ContentModel.ApTab.PropertyChildItems);
                                bool IsChild = false;
                                foreach (RuntimeContentObject itemObj in parentItems)
                                {
                                    if (itemObj.ID == this.ID)
                                    {
                                        IsChild = true;
                                        break;
                                    }
                                }
                                // Only tabs that actually contain the button are rebuilt; other
                                // tabs are left alone. The cast relies on each ApTab-class
                                // instance being an ApTabImpl.
                                if (IsChild == true)
                                {
                                    var tabImpl = (ApTabImpl)tabItem;
                                    tabImpl.Rebuilt();
                                }
                            }
                        }


                    }
                }
            }
        }

        #region Event Method

        /// <summary>
        /// Each of the four mouse events below writes a different special-page constant to
        /// GoToSpecialPage. They go through SetPropertyValueInternal rather than
        /// OnPropertyChanged's branches, because GoToSpecialPage has no branch there. Click selects
        /// DEFAULT_PREV, DoubleClick DEFAULT_HOME, MouseDown JUMP and MouseEnter DEFAULT_CLEAR.
        /// </summary>
        public void Event_Click()
        {
            this.SetPropertyValueInternal(ContentModel.ApButton.PropertyGoToSpecialPage,Constants.SPEICAL_PAGE_DEFAULT_PREV);
        }

        public void Event_DoubleClick()
        {
            this.SetPropertyValueInternal(ContentModel.ApButton.PropertyGoToSpecialPage,Constants.SPEICAL_PAGE_DEFAULT_HOME);
        }

        public void Event_MouseDown()
        {
            this.SetPropertyValueInternal(ContentModel.ApButton.PropertyGoToSpecialPage, Constants.SPEICAL_PAGE_JUMP);
        }

        public void Event_MouseEnter()
        {
            this.SetPropertyValueInternal(ContentModel.ApButton.PropertyGoToSpecialPage, Constants.SPEICAL_PAGE_DEFAULT_CLEAR);
        }

        /// <summary>
        /// Writes a page reference into GoToPage, made by concatenating the action pad name, the
        /// DEFAULT_PAGE constant and the page number.
        /// </summary>
        public void Event_GotoPage(string actionPad, int pageID)
        {
            // For example, actionPad "Main" and pageID 3 give "Main" + SPEICAL_PAGE_DEFAULT_PAGE +
            // "3". The number is written in plain decimal form, with no padding.
            string b = actionPad + Constants.SPEICAL_PAGE_DEFAULT_PAGE + pageID.ToString();
            this.SetPropertyValueInternal(ContentModel.ApButton.PropertyGoToPage, b);
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the displayed text straight on the snapshot and publishes it. The Text content
        /// property is not changed, so Method_FillText can later restore the text from that
        /// property.
        /// </summary>
        public void Method_SetText(string text)
        {
            string val = text;
            // A null argument becomes "", so the snapshot never holds null text from this path. An
            // empty string is simply kept as "".
            if (String.IsNullOrEmpty(val))
            {
                val = "";
            }

            Data.Text = val;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Like Method_SetText, but for the text shown in the active state. Null becomes "".
        /// </summary>
        public void Method_SetActiveText(string text)
        {
            string val = text;
            if (String.IsNullOrEmpty(val))
            {
                val = "";
            }

            Data.ActiveText = val;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }


        /// <summary>
        /// Sets the tooltip on the snapshot only and turns null into "". Method_FillToolTip
        /// restores it from the ToolTip property.
        /// </summary>
        public void Method_SetToolTip(string toolTip)
        {
            string val = toolTip;
            if (String.IsNullOrEmpty(val))
            {
                val = "";
            }

            Data.ToolTip = val;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// The three Fill methods reverse the matching Set methods. Each copies the stored content
        /// property back into the snapshot and republishes. Here the value is not normalized, so a
        /// null property value goes into the snapshot unchanged.
        /// </summary>
        public void Method_FillText()
        {
            Data.Text = GetPropertyValue(ContentModel.ApButtonSettings.PropertyText);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        public void Method_FillActiveText()
        {
            Data.ActiveText = GetPropertyValue(ContentModel.ApButtonSettings.PropertyActiveText);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        public void Method_FillToolTip()
        {
            // The tooltip is read from the ApTextSettings property, while the text values come
            // from ApButtonSettings.
            Data.ToolTip = GetPropertyValue(ContentModel.ApTextSettings.PropertyToolTip);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }


        /// <summary>
        /// If the button is pressed.
        /// </summary>
        public void Method_SetIsPressed(bool isPressed)
        {
            // Raises the flag before writing the property. This lets the IsPressed handling in
            // OnPropertyChanged tell that the write came from this method, and publish the
            // snapshot.
            _internalSetFlag = true;
            SetPropertyValue(ContentModel.ApButton.PropertyIsPressed, isPressed);
            // Cleared straight after the write, so later IsPressed changes from other sources do
            // not republish. If SetPropertyValue throws, this line is not reached and the flag
            // stays set.
            _internalSetFlag = false;
        }


      

        /// <summary>
        /// If the button is visible.
        /// </summary>
        public void Method_SetVisible(bool visible)
        {
            // Goes through SetPropertyValue instead of Data.IsVisible, so the change is stored on
            // the content object. The snapshot is then updated in OnPropertyChanged's visibility
            // branch, through Event_VisibleChanged, whenever that change is reported.
            SetPropertyValue(ContentModel.ApRect.PropertyVisible, visible);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Rebuilds all p-code when the action pad is rebuilt.
        /// </summary>
        public override void Rebuilt()
        {
            // Re-reads both background image properties and builds new ApMedia objects from them.
            // Each call publishes the snapshot, so a rebuild produces two updates.
            Event_ActiveBackgroundImageChanged(GetPropertyValue(ContentModel.ApBackgroundImage.PropertyActiveBackgroundImage));
            this.Event_InActiveBackgroundImageChanged(GetPropertyValue(ContentModel.ApBackgroundImage.PropertyInactiveBackgroundImage));
        }

        protected override void OnDestroy()
        {
            // The base cleanup runs first. The FinishLoad handler is removed afterwards, so a
            // later show load no longer calls into a destroyed button.
            base.OnDestroy();
            _showFileManager.FinishLoad -= _showFileManager_FinishLoadEvent;

        }

        /// <summary>
        /// Called when the control is initializing.
        /// </summary>
        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            // The base class initializes first. The snapshot is then filled and published once at
            // the end, rather than once per property.
            base.OnInitializing(specification);

            // Request Data
            Data.PressOrReleaseRequest = ContentModel.ApButton.Type.ContentClass.DisplayName + '.' + ID.ToString() + '.' + ContentModel.ApButton.PropertyIsPressed.Identifier;
            // Each request string has the form "<class display name>.<button ID>.<property
            // identifier>". For example, with display name "Btn", the button's GUID and the
            // identifier "IsPressed", it becomes "Btn.<guid>.IsPressed". The ID appears in GUID
            // text form. Appending a char here adds one '.' character to the string.
            Data.GotoSpecialPageRequest = ContentModel.ApButton.Type.ContentClass.DisplayName + '.' + ID.ToString() + '.' + ContentModel.ApButton.PropertyGoToSpecialPage.Identifier;
            Data.GotoPageRequest = ContentModel.ApButton.Type.ContentClass.DisplayName + '.' + ID.ToString() + '.' + ContentModel.ApButton.PropertyGoToPage.Identifier;
            // The settings request uses the LastUpdated property identifier from ApBasic instead
            // of a button-specific property.
            Data.SettingsRequest = ContentModel.ApButton.Type.ContentClass.DisplayName + '.' + ID.ToString() + '.' + ContentModel.ApBasic.PropertyLastUpdated.Identifier;

            // Load the visible properties
            Data.ID = specification.GetPropertyValue(ContentModel.ApBasic.PropertyId);
            // The remaining assignments copy the specification's values into the snapshot one by
            // one, with no checks. Null or default values are passed through unchanged, except
            // ActiveText below.
            Data.ParentID = specification.GetPropertyValue(ContentModel.ApBasic.PropertyParentId);
            Data.LeftTopPosition = specification.GetPropertyValue(ContentModel.ApRect.PropertyPosition);
            Data.WidthHeightSize = specification.GetPropertyValue(ContentModel.ApRect.PropertySize);
            Data.Tag = specification.Type.Identifier;
            Data.ZIndex = specification.GetPropertyValue(ContentModel.ApRect.PropertyZIndex);
            Data.Text = specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyText);
            Data.ActiveText = specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyActiveText);
            if (Data.ActiveText == null)
            {
                // Compatible to older version sympholight
                Data.ActiveText = "";
                // Writes "" back to the specification as well, so that later reads of ActiveText
                // from it no longer return null.
                specification.SetPropertyValue(ContentModel.ApButtonSettings.PropertyActiveText, Data.ActiveText);
            }
            // The state is copied in through SetState, not through the field-by-field mapping
            // Event_StateChanged uses for later changes.
            Data.SetState(specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyState));
            Data.FontFamily = specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyFont);
            Data.FontSize = specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyFontSize);
            Data.ShapeMode = specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyShape);
            // Background gradients and text colors each keep separate active and inactive values
            // and are set through SetActive/SetInactive.
            Data.Background.SetActive(specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyActiveBackground));
            Data.Background.SetInactive(specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyInactiveBackground));
            Data.SetBorder(specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyBorderColor));
            Data.PreviewMode = specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyPreview);
            Data.IsVisible = specification.GetPropertyValue(ContentModel.ApRect.PropertyVisible);
            Data.IsEnabled = specification.GetPropertyValue(ContentModel.ApButtonSettings.PropertyEnable);
            Data.IsPressed = specification.GetPropertyValue(ContentModel.ApButton.PropertyIsPressed);
            Data.BoldText = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyBold);
            Data.Italic = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyItalic);
            Data.TextColor.SetActive(specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyActiveTextColor));
            Data.TextColor.SetInactive(specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyInactiveTextColor));
            Data.TextHAlignMode = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyTextHAlign);
            Data.TextVAlignMode = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyTextVAlign);
            Data.TextLineFormatMode = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyLineFormat);
            Data.TextPadding = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyTextPadding);
            Data.ToolTip = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyToolTip);
            Data.IsEllipsis = specification.GetPropertyValue(ContentModel.ApTextSettings.PropertyEllipsis);

            // Background media
            Data.SetActiveBackgroundImage(specification.GetPropertyValue(ContentModel.ApBackgroundImage.PropertyActiveBackgroundImage));
            // Only the image items are passed here. The alignment and style modes that follow are
            // stored separately for the active and inactive images.
            Data.SetInactiveBackgroundImage(specification.GetPropertyValue(ContentModel.ApBackgroundImage.PropertyInactiveBackgroundImage));
            Data.ActiveBackgroundImageHAlignMode = specification.GetPropertyValue(ContentModel.ApImageAlignment.PropertyActiveBackgroundImageHAlign);
            Data.ActiveBackgroundImageVAlignMode = specification.GetPropertyValue(ContentModel.ApImageAlignment.PropertyActiveBackgroundImageVAlign);
            Data.ActiveBackgroundImageStyleMode = specification.GetPropertyValue(ContentModel.ApImageAlignment.PropertyActiveBackgroundImageStyle);
            Data.InactiveBackgroundImageHAlignMode = specification.GetPropertyValue(ContentModel.ApImageAlignment.PropertyInactiveBackgroundImageHAlign);
            Data.InactiveBackgroundImageVAlignMode = specification.GetPropertyValue(ContentModel.ApImageAlignment.PropertyInactiveBackgroundImageVAlign);
            Data.InactiveBackgroundImageStyleMode = specification.GetPropertyValue(ContentModel.ApImageAlignment.PropertyInactiveBackgroundImageStyle);
        

            // A single publish after every field is loaded, so the client receives the complete
            // initial snapshot.
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);

        }

        /// <summary>
        /// Called when a property is changed.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            // The base class handles the change first. Then the property's Description is matched
            // against each known property in turn, and the first match calls the handler for that
            // field. A property that matches none of these is handled only by the base class.
            base.OnPropertyChanged(property);

            // Each branch reads the value with the type its handler expects. For example, ZIndex
            // and FontSize are read as int, and Position and Size as Size2D.
            if (property.Description == ContentModel.ApBasic.PropertyId)
            {
                Event_IDChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApBasic.PropertyParentId)
            {
                Event_ParentIDChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApBasic.PropertyTag)
            {
                Event_TagChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApRect.PropertyZIndex)
            {
                Event_ZIndexChanged(property.GetValue<int>());
            }
            else if (property.Description ==BaseContentClass.PropertyIdentifier)
            {
                Event_ApIDChanged(property.GetValue<string>());
            }
            else if (property.Description ==BaseContentClass.PropertyDisplayName)
            {
                Event_ApDisplayNameChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyText)
            {
                Event_TextChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyActiveText)
            {
                Event_ActiveTextChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyState)
            {
                Event_StateChanged(property.GetValue<StateActionObject>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyFont)
            {
                Event_FontFamilyChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyFontSize)
            {
                Event_FontSizeChanged(property.GetValue<int>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyShape)
            {
                Event_ShapeModeChanged(property.GetValue<ApShapeMode>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyActiveBackground)
            {
                Event_ActiveBackgroundModeChanged(property.GetValue<ProPhotoGradient>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyInactiveBackground)
            {
                Event_InActiveBackgroundModeChanged(property.GetValue<ProPhotoGradient>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyBorderColor)
            {
                Event_BorderColorModeChanged(property.GetValue<ProPhotoColor>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyPreview)
            {
                Event_PreviewModeChanged(property.GetValue<ApPreviewMode>());
            }
            else if (property.Description == ContentModel.ApRect.PropertyVisible)
            {
                Event_VisibleChanged(property.GetValue<bool>());
            }
            else if (property.Description == ContentModel.ApButtonSettings.PropertyEnable)
            {
                Event_EnabledChanged(property.GetValue<bool>());
            }
            else if (property.Description == ContentModel.ApRect.PropertyPosition)
            {
                Event_PositionChanged(property.GetValue<Size2D>());
            }
            else if (property.Description == ContentModel.ApRect.PropertySize)
            {
                Event_WidthHeightSizeChanged(property.GetValue<Size2D>());
            }
            else if (property.Description == ContentModel.ApBackgroundImage.PropertyActiveBackgroundImage)
            {
                Event_ActiveBackgroundImageChanged(property.GetValue<IMediaLibraryImageItemInternal>());
            }
            else if (property.Description == ContentModel.ApBackgroundImage.PropertyInactiveBackgroundImage)
            {
                Event_InActiveBackgroundImageChanged(property.GetValue<IMediaLibraryImageItemInternal>());
            }
            else if (property.Description == ContentModel.ApImageAlignment.PropertyActiveBackgroundImageHAlign)
            {
                Event_ActiveBackgroundImageHAlignModeChanged(property.GetValue<ApHorizontalAlignmentMode>());
            }
            else if (property.Description == ContentModel.ApImageAlignment.PropertyActiveBackgroundImageVAlign)
            {
                Event_ActiveBackgroundImageVAlignModeChanged(property.GetValue<ApVerticalAlignmentMode>());
            }
            else if (property.Description == ContentModel.ApImageAlignment.PropertyActiveBackgroundImageStyle)
            {
                Event_ActiveBackgroundImageStyleModeChanged(property.GetValue<ApArrangementMode>());
            }
            else if (property.Description == ContentModel.ApImageAlignment.PropertyInactiveBackgroundImageHAlign)
            {
                Event_InActiveBackgroundImageHAlignModeChanged(property.GetValue<ApHorizontalAlignmentMode>());
            }
            else if (property.Description == ContentModel.ApImageAlignment.PropertyInactiveBackgroundImageVAlign)
            {
                Event_InActiveBackgroundImageVAlignModeChanged(property.GetValue<ApVerticalAlignmentMode>());
            }
            else if (property.Description == ContentModel.ApImageAlignment.PropertyInactiveBackgroundImageStyle)
            {
                Event_InActiveBackgroundImageStyleModeChanged(property.GetValue<ApArrangementMode>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyBold)
            {
                Event_BoldTextChanged(property.GetValue<bool>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyItalic)
            {
                Event_ItalicChanged(property.GetValue<bool>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyActiveTextColor)
            {
                Event_ActiveTextColorModeChanged(property.GetValue<ProPhotoColor>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyInactiveTextColor)
            {
                Event_InActiveTextColorModeChanged(property.GetValue<ProPhotoColor>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyTextHAlign)
            {
                Event_TextHAlignModeChanged(property.GetValue<ApHorizontalAlignmentMode>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyTextVAlign)
            {
                Event_TextVAlignModeChanged(property.GetValue<ApVerticalAlignmentMode>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyLineFormat)
            {
                Event_TextLineFormatModeChanged(property.GetValue<ApLineFormatMode>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyTextPadding)
            {
                Event_TextPaddingChanged(property.GetValue<Thickness2D>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyToolTip)
            {
                Event_ToolTipChanged(property.GetValue<string>());
            }
            else if (property.Description == ContentModel.ApTextSettings.PropertyEllipsis)
            {
                Event_IsEllipsisChanged(property.GetValue<bool>());
            }
            else if (property.Description == ContentModel.ApButton.PropertyIsPressed)
            {
                // The pressed state is handled here, not in a separate handler. Subscribers are
                // notified first, then the snapshot is updated, and publishing depends on
                // _internalSetFlag.
                bool isPressed = property.GetValue<bool>();
                if (isPressed)
                {
                    // True raises DataChangedOn and false raises DataChangedOff. Exactly one of
                    // the two fires for every IsPressed change, whatever caused it.
                    InvokeDataChangedOn();
                }
                else
                {
                    InvokeDataChangedOff();
                }
                // The snapshot is updated even when nothing is published, so the next publish made
                // for any other reason carries the current pressed state.
                Data.IsPressed = property.GetValue<bool>();
                // The snapshot is published only when Method_SetIsPressed is running. Other
                // IsPressed changes update Data without sending it.
                if (this._internalSetFlag)
                {
                    this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raised when IsPressed changes to true. No arguments are passed.
        /// </summary>
        public event EventHandler DataChangedOn;

        private void InvokeDataChangedOn()
        {
            // With no subscribers, the null-conditional call does nothing.
            DataChangedOn?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Raised when IsPressed changes to false. It is the counterpart of DataChangedOn.
        /// </summary>
        public event EventHandler DataChangedOff;


        private void InvokeDataChangedOff()
        {
            DataChangedOff?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// The handlers from here on each set one snapshot field from the new property value and
        /// republish. Because the whole snapshot is serialized each time, every update carries
        /// every field. The ID itself is changed before publishing, so this update is sent under
        /// the new ID.
        /// </summary>
        private void Event_IDChanged(string id)
        {
            Data.ID = id;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        #region On Property Changed - Basic

        /// <summary>
        /// The parent ID is updated before publishing, so the update already goes to the new
        /// parent.
        /// </summary>
        private void Event_ParentIDChanged(string parentID)
        {
            Data.ParentID = parentID;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ZIndexChanged(int zIndex)
        {
            Data.ZIndex = zIndex;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_TagChanged(string tag)
        {
            Data.Tag = tag;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_TextChanged(string text)
        {
            Data.Text = text;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ActiveTextChanged(string text)
        {
            Data.ActiveText = text;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_VisibleChanged(bool visible)
        {
            Data.IsVisible = visible;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_EnabledChanged(bool enabled)
        {
            Data.IsEnabled = enabled;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_BorderColorModeChanged(ProPhotoColor borderColor)
        {
            Data.SetBorder(borderColor);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// A null state clears all five state fields to "". Otherwise each field is copied from the
        /// state object, and Op is stored as its ToString() text.
        /// </summary>
        private void Event_StateChanged(StateActionObject state)
        {
            if (state == null)
            {
                Data.StateTarget = "";
                Data.StateOp = "";
                Data.StateVal = "";
                Data.StateInfo = "";
                Data.StateValType = "";
            }
            else
            {
                Data.StateOp = state.Op.ToString();
                Data.StateVal = state.Value;
                Data.StateTarget = state.Target;
                Data.StateInfo = state.Info;
                Data.StateValType = state.ValueType;
            }
            // Published in both cases, so removing a state binding is sent to the client as well.
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_FontFamilyChanged(string font)
        {
            Data.FontFamily = font;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_FontSizeChanged(int size)
        {
            Data.FontSize = size;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ShapeModeChanged(ApShapeMode mode)
        {
            Data.ShapeMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Both the action pad ID and the display name come from the base content class identifier
        /// and display name properties, not from ApBasic.
        /// </summary>
        private void Event_ApIDChanged(string pID)
        {
            Data.ActionPadID = pID;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ApDisplayNameChanged(string displayName)
        {
            Data.ActionPadDisplayName = displayName;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_PositionChanged(Size2D position)
        {
            Data.LeftTopPosition = position;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_WidthHeightSizeChanged(Size2D size)
        {
            Data.WidthHeightSize = size;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Only the inactive half of Background changes; the active gradient stays as it is.
        /// </summary>
        private void Event_InActiveBackgroundModeChanged(ProPhotoGradient inactiveBackground)
        {
            Data.Background.SetInactive(inactiveBackground);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ActiveBackgroundModeChanged(ProPhotoGradient activeBackground)
        {
            Data.Background.SetActive(activeBackground);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_PreviewModeChanged(ApPreviewMode mode)
        {
            Data.PreviewMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// A new ApMedia is built from the media item each time, even when the same item is set
        /// again. Rebuilt relies on this to refresh both images.
        /// </summary>
        private void Event_ActiveBackgroundImageChanged(IMediaLibraryImageItemInternal mediaItemInternal)
        {
            Data.ActiveBackgroundMedia = new ApMedia(mediaItemInternal);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_InActiveBackgroundImageChanged(IMediaLibraryImageItemInternal mediaItemInternal)
        {
            Data.InactiveBackgroundMedia = new ApMedia(mediaItemInternal);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// The six alignment and style handlers each set one mode for either the active or the
        /// inactive image, leaving the image itself unchanged.
        /// </summary>
        private void Event_ActiveBackgroundImageHAlignModeChanged(ApHorizontalAlignmentMode mode)
        {
            Data.ActiveBackgroundImageHAlignMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ActiveBackgroundImageVAlignModeChanged(ApVerticalAlignmentMode mode)
        {
            Data.ActiveBackgroundImageVAlignMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ActiveBackgroundImageStyleModeChanged(ApArrangementMode mode)
        {
            Data.ActiveBackgroundImageStyleMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_InActiveBackgroundImageHAlignModeChanged(ApHorizontalAlignmentMode mode)
        {
            Data.InactiveBackgroundImageHAlignMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_InActiveBackgroundImageVAlignModeChanged(ApVerticalAlignmentMode mode)
        {
            Data.InactiveBackgroundImageVAlignMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_InActiveBackgroundImageStyleModeChanged(ApArrangementMode mode)
        {
            Data.InactiveBackgroundImageStyleMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }


        #endregion

        #region On Property Changed - Text

        /// <summary>
        /// The text handlers below follow the same pattern: set one snapshot field, then publish.
        /// </summary>
        private void Event_BoldTextChanged(bool bold)
        {
            Data.BoldText = bold;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_ItalicChanged(bool italic)
        {
            Data.Italic = italic;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Only the active text color changes; the inactive color stays as it is.
        /// </summary>
        private void Event_ActiveTextColorModeChanged(ProPhotoColor color)
        {
            Data.TextColor.SetActive(color);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_InActiveTextColorModeChanged(ProPhotoColor color)
        {
            Data.TextColor.SetInactive(color);
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_TextHAlignModeChanged(ApHorizontalAlignmentMode mode)
        {
            Data.TextHAlignMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_TextVAlignModeChanged(ApVerticalAlignmentMode mode)
        {
            Data.TextVAlignMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_TextLineFormatModeChanged(ApLineFormatMode mode)
        {
            Data.TextLineFormatMode = mode;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_TextPaddingChanged(Thickness2D padding)
        {
            Data.TextPadding = padding;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// This is the property-driven path for the tooltip. Unlike Method_SetToolTip, it does not
        /// change null to "".
        /// </summary>
        private void Event_ToolTipChanged(string toolTip)
        {
            Data.ToolTip = toolTip;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void Event_IsEllipsisChanged(bool isEllipsis)
        {
            Data.IsEllipsis = isEllipsis;
            this.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        #endregion

        #endregion
    }
}
