/*
 * Implements the runtime side of an action-pad toggle button. It mirrors the button's content
 * properties into the Data object and, after each change, serializes all of Data to JSON and
 * passes it with Data.ID and Data.ParentID to FireApScriptContentUpdated. OnInitializing fills
 * Data from the design-time specification in one pass. After that, OnPropertyChanged sends each
 * later property change to one Update method, which sets one field and publishes again. Two toggle
 * properties, a bool one and a state-valued V2 one, are kept in step, and Activated or Deactivated
 * is raised when V2 becomes active or inactive. When the show file finishes loading, a state
 * target whose object no longer exists is cleared, and the tabs that list this button are rebuilt.
 */
namespace SympholightCore.ActionPad;
using System;
using A;
using System.Collections.Generic;


using Torverex.Content.ActionPad;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;


class ApToggleButtonImpl : ApBaseImpl<ApToggleButtonData>
{
    /// <summary>
    /// Kept so that OnDestroy can remove the FinishLoad handler that the constructor adds to the
    /// same manager.
    /// </summary>
    private readonly IShowFileManager fileManager;
    /// <summary>
    /// Raised only from the V2 toggle branch of OnPropertyChanged when the new state is
    /// ActiveState; NoState raises neither event.
    /// </summary>
    public event EventHandler Activated;
    public event EventHandler Deactivated;
    /// <summary>
    /// Subscribes to FinishLoad at construction, so OnFinishLoad runs after every load the manager
    /// finishes until OnDestroy unsubscribes.
    /// </summary>
    public ApToggleButtonImpl(RuntimeContent content, ContentObjectType type, Guid id, IActionPadHandler handler, IShowFileManager showFileManager, object parameter) : base(content, type, id, handler, parameter)
    {
        fileManager = showFileManager;
        fileManager.FinishLoad += OnFinishLoad;
    }
    /// <summary>
    /// Checks whether the object named by the state target still exists once loading is done. If it
    /// does not, the state fields are cleared, the change is published, and every tab holding this
    /// button is rebuilt.
    /// </summary>
    private void OnFinishLoad(object sender, EventArgs args)
    {
        if (!string.IsNullOrEmpty(Data.StateTarget))
        {
            // The target is a slash-separated path whose second segment must be a Guid string,
            // e.g. "a/<guid>/b" splits into three parts and parts[1] is parsed. Guid.Parse throws
            // FormatException if that segment is not a valid Guid.
            string[] parts =  Data.StateTarget.Split('/');
            // Targets with fewer than three segments, such as "a/b", are left untouched.
            if (parts.Length >= 3)
            {
                RuntimeContentObject target =  base.Owner.GetInstance(Guid.Parse(parts[1]), true);
                if (target == null)
                {
                    // Sets the same empty values as the null branch of UpdateState, but writes
                    // only to Data; the state content property itself is not changed here.
                    Data.StateTarget = "";
                    Data.StateOp = "";
                    Data.StateVal = "";
                    Data.StateInfo = "";
                    Data.StateValType = "";
                    base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
                    // GetAllInstances may return null, which is checked; in that case the cleared
                    // state is still published, but no tab is rebuilt.
                    List<RuntimeContentObject> tabs =  base.Owner.GetAllInstances(ApTab.Class);
                    if (tabs != null)
                    {
                        foreach (RuntimeContentObject tab in  tabs)
                        {
                            IList<RuntimeContentObject> childItems =  tab.GetPropertyValue(ApTab.PropertyChildItems);
                            bool found = false;
                            // Linear search of the tab's children for an entry whose ID equals
                            // this button's ID; the loop stops at the first match.
                            foreach (RuntimeContentObject child in  childItems)
                            {
                                if (child.ID.Equals(ID))
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (found)
                            {
                                // The tab object is cast to ApTabImpl so that its Rebuilt override
                                // can be called; a tab of any other runtime type would throw
                                // InvalidCastException here.
                                var tabImpl = (ApTabImpl)tab;
                                tabImpl.Rebuilt();
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Changes only the displayed text in Data, not the Text content property, so ResetText can
    /// later restore the configured value. Null or empty input is stored as "", so Data.Text is
    /// never null after this call.
    /// </summary>
    public void SetText(string text)
    {
        string value =  text;
        if (string.IsNullOrEmpty(value))
        {
            value = "";
        }

        Data.Text = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Same pattern as SetText, for the text shown in the active state: the value is written only
    /// to Data, and null is stored as "".
    /// </summary>
    public void SetActiveText(string text)
    {
        string value =  text;
        if (string.IsNullOrEmpty(value))
        {
            value = "";
        }

        Data.ActiveText = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Same pattern as SetText, for the tooltip: Data only, and null becomes "".
    /// </summary>
    public void SetToolTip(string text)
    {
        string value =  text;
        if (string.IsNullOrEmpty(value))
        {
            value = "";
        }

        Data.ToolTip = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Undoes SetText by reading back the current Text content property. Unlike SetText, this does
    /// not turn a null value into "".
    /// </summary>
    public void ResetText()
    {
        Data.Text = base.GetPropertyValue(ApButtonSettings.PropertyText);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    public void ResetActiveText()
    {
        Data.ActiveText = base.GetPropertyValue(ApButtonSettings.PropertyActiveText);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Restores the tooltip from its content property, undoing SetToolTip.
    /// </summary>
    public void ResetToolTip()
    {
        Data.ToolTip = base.GetPropertyValue(ApTextSettings.PropertyToolTip);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Writes the V2 toggle property rather than Data. Data.ToggleState and the Activated or
    /// Deactivated events are handled only in the V2 branch of OnPropertyChanged. This method can
    /// never request NoState.
    /// </summary>
    public void SetToggleState(bool active)
    {
        base.SetPropertyValue(ApToggleButton.PropertyToggleOnOffV2, active ? ApToggleState.ActiveState : ApToggleState.InactiveState);
    }
    /// <summary>
    /// Goes through the Visible content property rather than setting Data.IsVisible directly; Data
    /// changes only in the Visible branch of OnPropertyChanged.
    /// </summary>
    public void SetVisible(bool visible)
    {
        base.SetPropertyValue(ApRect.PropertyVisible, visible);
    }
    /// <summary>
    /// Rebuilds both background media from the current image properties. Each Update call creates a
    /// new ApMedia and publishes, so one Rebuilt call sends two full JSON snapshots.
    /// </summary>
    public override void Rebuilt()
    {
        UpdateActiveBackgroundImage(base.GetPropertyValue(ApBackgroundImage.PropertyActiveBackgroundImage));
        UpdateInactiveBackgroundImage(base.GetPropertyValue(ApBackgroundImage.PropertyInactiveBackgroundImage));
    }
    /// <summary>
    /// Calls the base teardown first, then detaches from FinishLoad. Without the detach, the file
    /// manager would still hold this object through the delegate and would run OnFinishLoad after
    /// destruction.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        fileManager.FinishLoad -= OnFinishLoad;
    }
    /// <summary>
    /// Copies every configured setting from the specification into Data and publishes once at the
    /// end, rather than once per field.
    /// </summary>
    protected override void OnInitializing(DesignTimeContentObject specification)
    {
        base.OnInitializing(specification);
        // The two request strings join the class display name, this object's ID and a property
        // identifier, using the same separator both times. The toggle request names the V2
        // property, and the settings request names LastUpdated.
        Data.ToggleOnOffRequest = ApToggleButton.Type.ContentClass.DisplayName + OPS.K(149850) + ID.ToString() + OPS.K(149850) + ApToggleButton.PropertyToggleOnOffV2.Identifier;
        Data.SettingsRequest = ApToggleButton.Type.ContentClass.DisplayName + OPS.K(149850) + ID.ToString() + OPS.K(149850) + ApBasic.PropertyLastUpdated.Identifier;
        Data.ID = specification.GetPropertyValue(ApBasic.PropertyId);
        Data.ParentID = specification.GetPropertyValue(ApBasic.PropertyParentId);
        Data.LeftTopPosition = specification.GetPropertyValue(ApRect.PropertyPosition);
        Data.WidthHeightSize = specification.GetPropertyValue(ApRect.PropertySize);
        // Tag is taken from the specification's type identifier here, while later changes to
        // ApBasic.PropertyTag overwrite it in UpdateTag.
        Data.Tag = specification.Type.Identifier;
        Data.ZIndex = specification.GetPropertyValue(ApRect.PropertyZIndex);
        Data.Text = specification.GetPropertyValue(ApButtonSettings.PropertyText);
        Data.ActiveText = specification.GetPropertyValue(ApButtonSettings.PropertyActiveText);
        // A null active text is replaced by "" in both Data and the specification, so the two
        // agree from the start.
        if (Data.ActiveText == null)
        {
            Data.ActiveText = "";
            specification.SetPropertyValue(ApButtonSettings.PropertyActiveText, Data.ActiveText);
        }

        // State, borders, backgrounds, text colours and images go through setter methods on Data
        // rather than plain assignment, unlike the other fields.
        Data.SetState(specification.GetPropertyValue(ApButtonSettings.PropertyState));
        Data.FontFamily = specification.GetPropertyValue(ApButtonSettings.PropertyFont);
        Data.FontSize = specification.GetPropertyValue(ApButtonSettings.PropertyFontSize);
        Data.ShapeMode = specification.GetPropertyValue(ApButtonSettings.PropertyShape);
        Data.Background.SetActive(specification.GetPropertyValue(ApButtonSettings.PropertyActiveBackground));
        Data.Background.SetInactive(specification.GetPropertyValue(ApButtonSettings.PropertyInactiveBackground));
        Data.SetBorder(specification.GetPropertyValue(ApButtonSettings.PropertyBorderColor));
        Data.PreviewMode = specification.GetPropertyValue(ApButtonSettings.PropertyPreview);
        Data.IsVisible = specification.GetPropertyValue(ApRect.PropertyVisible);
        Data.IsEnabled = specification.GetPropertyValue(ApButtonSettings.PropertyEnable);
        Data.BoldText = specification.GetPropertyValue(ApTextSettings.PropertyBold);
        Data.Italic = specification.GetPropertyValue(ApTextSettings.PropertyItalic);
        Data.TextColor.SetActive(specification.GetPropertyValue(ApTextSettings.PropertyActiveTextColor));
        Data.TextColor.SetInactive(specification.GetPropertyValue(ApTextSettings.PropertyInactiveTextColor));
        Data.TextHAlignMode = specification.GetPropertyValue(ApTextSettings.PropertyTextHAlign);
        Data.TextVAlignMode = specification.GetPropertyValue(ApTextSettings.PropertyTextVAlign);
        Data.TextLineFormatMode = specification.GetPropertyValue(ApTextSettings.PropertyLineFormat);
        Data.TextPadding = specification.GetPropertyValue(ApTextSettings.PropertyTextPadding);
        Data.ToolTip = specification.GetPropertyValue(ApTextSettings.PropertyToolTip);
        Data.IsEllipsis = specification.GetPropertyValue(ApTextSettings.PropertyEllipsis);
        Data.SetActiveBackgroundImage(specification.GetPropertyValue(ApBackgroundImage.PropertyActiveBackgroundImage));
        Data.SetInactiveBackgroundImage(specification.GetPropertyValue(ApBackgroundImage.PropertyInactiveBackgroundImage));
        Data.ActiveBackgroundImageHAlignMode = specification.GetPropertyValue(ApImageAlignment.PropertyActiveBackgroundImageHAlign);
        Data.ActiveBackgroundImageVAlignMode = specification.GetPropertyValue(ApImageAlignment.PropertyActiveBackgroundImageVAlign);
        Data.ActiveBackgroundImageStyleMode = specification.GetPropertyValue(ApImageAlignment.PropertyActiveBackgroundImageStyle);
        Data.InactiveBackgroundImageHAlignMode = specification.GetPropertyValue(ApImageAlignment.PropertyInactiveBackgroundImageHAlign);
        Data.InactiveBackgroundImageVAlignMode = specification.GetPropertyValue(ApImageAlignment.PropertyInactiveBackgroundImageVAlign);
        Data.InactiveBackgroundImageStyleMode = specification.GetPropertyValue(ApImageAlignment.PropertyInactiveBackgroundImageStyle);
        // The toggle always starts at NoState, whatever the stored bool or V2 toggle values are.
        // It leaves NoState only when the V2 property changes.
        Data.ToggleState = ApToggleState.NoState;
        // Published last, so the JSON contains every field copied above.
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Calls the base handler first, then compares the property's Description against each known
    /// descriptor in turn. The first match casts to RuntimeProperty&lt;T&gt; of that property's
    /// value type, calls one Update method and returns. A property with no match is handled only by
    /// the base. A cast to the wrong T would throw InvalidCastException.
    /// </summary>
    protected override void OnPropertyChanged(RuntimeProperty property)
    {
        base.OnPropertyChanged(property);
        if (property.Description == ApBasic.PropertyId)
        {
            UpdateId(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == ApBasic.PropertyParentId)
        {
            UpdateParentId(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == ApBasic.PropertyTag)
        {
            UpdateTag(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == ApRect.PropertyZIndex)
        {
            UpdateZIndex(((RuntimeProperty<int>)property).Value);
            return;
        }

        // The content object's own identifier and display name are stored as the action pad ID and
        // display name in Data.
        if (property.Description == BaseContentClass.PropertyIdentifier)
        {
            UpdateActionPadId(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == BaseContentClass.PropertyDisplayName)
        {
            UpdateActionPadDisplayName(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == ApRect.PropertyPosition)
        {
            // Position and size both arrive as Size2D values.
            UpdatePosition(((RuntimeProperty<Torverex.Scripting.Compatibility.Size2D>)property).Value);
            return;
        }

        if (property.Description == ApRect.PropertySize)
        {
            UpdateSize(((RuntimeProperty<Torverex.Scripting.Compatibility.Size2D>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyText)
        {
            UpdateText(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyActiveText)
        {
            UpdateActiveText(((RuntimeProperty<string>)property).Value);
            return;
        }

        // The state property carries a StateActionObject that may be null; UpdateState handles
        // both cases.
        if (property.Description == ApButtonSettings.PropertyState)
        {
            UpdateState(((RuntimeProperty<StateActionObject>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyFont)
        {
            UpdateFont(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyFontSize)
        {
            UpdateFontSize(((RuntimeProperty<int>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyShape)
        {
            UpdateShape(((RuntimeProperty<ApShapeMode>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyActiveBackground)
        {
            UpdateActiveBackground(((RuntimeProperty<Torverex.Scripting.Compatibility.ProPhotoGradient>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyInactiveBackground)
        {
            UpdateInactiveBackground(((RuntimeProperty<Torverex.Scripting.Compatibility.ProPhotoGradient>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyBorderColor)
        {
            UpdateBorderColor(((RuntimeProperty<Torverex.Scripting.Compatibility.ProPhotoColor>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyPreview)
        {
            UpdatePreview(((RuntimeProperty<ApPreviewMode>)property).Value);
            return;
        }

        if (property.Description == ApRect.PropertyVisible)
        {
            UpdateVisible(((RuntimeProperty<bool>)property).Value);
            return;
        }

        if (property.Description == ApButtonSettings.PropertyEnable)
        {
            UpdateEnabled(((RuntimeProperty<bool>)property).Value);
            return;
        }

        // Image changes are wrapped in a new ApMedia by the Update method, rather than stored as
        // the raw library item.
        if (property.Description == ApBackgroundImage.PropertyActiveBackgroundImage)
        {
            UpdateActiveBackgroundImage(((RuntimeProperty<IMediaLibraryImageItemInternal>)property).Value);
            return;
        }

        if (property.Description == ApBackgroundImage.PropertyInactiveBackgroundImage)
        {
            UpdateInactiveBackgroundImage(((RuntimeProperty<IMediaLibraryImageItemInternal>)property).Value);
            return;
        }

        if (property.Description == ApImageAlignment.PropertyActiveBackgroundImageHAlign)
        {
            UpdateActiveBackgroundImageHAlign(((RuntimeProperty<ApHorizontalAlignmentMode>)property).Value);
            return;
        }

        if (property.Description == ApImageAlignment.PropertyActiveBackgroundImageVAlign)
        {
            UpdateActiveBackgroundImageVAlign(((RuntimeProperty<ApVerticalAlignmentMode>)property).Value);
            return;
        }

        if (property.Description == ApImageAlignment.PropertyActiveBackgroundImageStyle)
        {
            UpdateActiveBackgroundImageStyle(((RuntimeProperty<ApArrangementMode>)property).Value);
            return;
        }

        if (property.Description == ApImageAlignment.PropertyInactiveBackgroundImageHAlign)
        {
            UpdateInactiveBackgroundImageHAlign(((RuntimeProperty<ApHorizontalAlignmentMode>)property).Value);
            return;
        }

        if (property.Description == ApImageAlignment.PropertyInactiveBackgroundImageVAlign)
        {
            UpdateInactiveBackgroundImageVAlign(((RuntimeProperty<ApVerticalAlignmentMode>)property).Value);
            return;
        }

        if (property.Description == ApImageAlignment.PropertyInactiveBackgroundImageStyle)
        {
            UpdateInactiveBackgroundImageStyle(((RuntimeProperty<ApArrangementMode>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyBold)
        {
            UpdateBold(((RuntimeProperty<bool>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyItalic)
        {
            UpdateItalic(((RuntimeProperty<bool>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyActiveTextColor)
        {
            UpdateActiveTextColor(((RuntimeProperty<Torverex.Scripting.Compatibility.ProPhotoColor>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyInactiveTextColor)
        {
            UpdateInactiveTextColor(((RuntimeProperty<Torverex.Scripting.Compatibility.ProPhotoColor>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyTextHAlign)
        {
            UpdateTextHAlign(((RuntimeProperty<ApHorizontalAlignmentMode>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyTextVAlign)
        {
            UpdateTextVAlign(((RuntimeProperty<ApVerticalAlignmentMode>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyLineFormat)
        {
            UpdateLineFormat(((RuntimeProperty<ApLineFormatMode>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyTextPadding)
        {
            UpdateTextPadding(((RuntimeProperty<Torverex.Scripting.Compatibility.Thickness2D>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyToolTip)
        {
            UpdateToolTip(((RuntimeProperty<string>)property).Value);
            return;
        }

        if (property.Description == ApTextSettings.PropertyEllipsis)
        {
            UpdateEllipsis(((RuntimeProperty<bool>)property).Value);
            return;
        }

        // The older bool toggle property is forwarded to V2: true becomes ActiveState, false
        // becomes InactiveState. It returns without touching Data; Data and events are handled
        // only in the V2 branch below.
        if (property.Description == ApToggleButton.PropertyToggleOnOff)
        {
            bool isOn = ((RuntimeProperty<bool>)property).Value;
            base.SetPropertyValueInternal(ApToggleButton.PropertyToggleOnOffV2, isOn ? ApToggleState.ActiveState : ApToggleState.InactiveState);
            return;
        }

        // Keeps the bool property in step with V2 and raises the matching event. For example,
        // ActiveState sets the bool to true and raises Activated. Any other state, such as
        // NoState, changes neither the bool nor the events, but is still stored and published.
        if (property.Description == ApToggleButton.PropertyToggleOnOffV2)
        {
            ApToggleState state =  ((RuntimeProperty<ApToggleState>)property).Value;
            if (state == ApToggleState.ActiveState)
            {
                base.SetPropertyValueInternal(ApToggleButton.PropertyToggleOnOff, true);
                OnActivated();
            }
            else if (state == ApToggleState.InactiveState)
            {
                base.SetPropertyValueInternal(ApToggleButton.PropertyToggleOnOff, false);
                OnDeactivated();
            }

            // Stored after the events are raised, so Activated and Deactivated handlers still see
            // the previous Data.ToggleState.
            Data.ToggleState = state;
            base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
    }
    private void OnActivated()
    {
        // The null-conditional invoke means that having no subscribers is not an error.
        Activated?.Invoke(this, EventArgs.Empty);
    }
    private void OnDeactivated()
    {
        Deactivated?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Each Update method below sets one Data field and then publishes all of Data, so N property
    /// changes in a row produce N full JSON snapshots.
    /// </summary>
    private void UpdateId(string value)
    {
        Data.ID = value;
        // Data.ID is assigned before publishing, so the new ID is what goes out with this update.
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateParentId(string value)
    {
        Data.ParentID = value;
        // The new parent ID is sent with this same update.
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateZIndex(int value)
    {
        Data.ZIndex = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateTag(string value)
    {
        Data.Tag = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateActionPadId(string value)
    {
        Data.ActionPadID = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateActionPadDisplayName(string value)
    {
        Data.ActionPadDisplayName = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdatePosition(Torverex.Scripting.Compatibility.Size2D value)
    {
        Data.LeftTopPosition = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateSize(Torverex.Scripting.Compatibility.Size2D value)
    {
        Data.WidthHeightSize = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateText(string value)
    {
        Data.Text = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateActiveText(string value)
    {
        Data.ActiveText = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Null clears all five state fields to "". Otherwise each field is copied from the object, and
    /// the operation is converted with ToString.
    /// </summary>
    private void UpdateState(StateActionObject value)
    {
        if (value == null)
        {
            Data.StateTarget = "";
            Data.StateOp = "";
            Data.StateVal = "";
            Data.StateInfo = "";
            Data.StateValType = "";
        }
        else
        {
            // Only the operation is converted to a string; the value, target, info and value type
            // are copied as they are.
            Data.StateOp = value.Op.ToString();
            Data.StateVal = value.Value;
            Data.StateTarget = value.Target;
            Data.StateInfo = value.Info;
            Data.StateValType = value.ValueType;
        }

        // Publishes in both branches, so clearing the state is also sent out.
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateFont(string value)
    {
        Data.FontFamily = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateFontSize(int value)
    {
        Data.FontSize = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateShape(ApShapeMode value)
    {
        Data.ShapeMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateInactiveBackground(Torverex.Scripting.Compatibility.ProPhotoGradient value)
    {
        Data.Background.SetInactive(value);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateActiveBackground(Torverex.Scripting.Compatibility.ProPhotoGradient value)
    {
        // Active and inactive backgrounds share one Background object and differ only in the
        // setter used; text colours follow the same pattern.
        Data.Background.SetActive(value);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateBorderColor(Torverex.Scripting.Compatibility.ProPhotoColor value)
    {
        Data.SetBorder(value);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdatePreview(ApPreviewMode value)
    {
        Data.PreviewMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateVisible(bool value)
    {
        Data.IsVisible = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateEnabled(bool value)
    {
        Data.IsEnabled = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// A new ApMedia is created on every call, including each call from Rebuilt, and replaces the
    /// previous one.
    /// </summary>
    private void UpdateActiveBackgroundImage(IMediaLibraryImageItemInternal value)
    {
        Data.ActiveBackgroundMedia = new ApMedia(value);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateInactiveBackgroundImage(IMediaLibraryImageItemInternal value)
    {
        Data.InactiveBackgroundMedia = new ApMedia(value);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateActiveBackgroundImageHAlign(ApHorizontalAlignmentMode value)
    {
        Data.ActiveBackgroundImageHAlignMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateActiveBackgroundImageVAlign(ApVerticalAlignmentMode value)
    {
        Data.ActiveBackgroundImageVAlignMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateActiveBackgroundImageStyle(ApArrangementMode value)
    {
        Data.ActiveBackgroundImageStyleMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateInactiveBackgroundImageHAlign(ApHorizontalAlignmentMode value)
    {
        Data.InactiveBackgroundImageHAlignMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateInactiveBackgroundImageVAlign(ApVerticalAlignmentMode value)
    {
        Data.InactiveBackgroundImageVAlignMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateInactiveBackgroundImageStyle(ApArrangementMode value)
    {
        Data.InactiveBackgroundImageStyleMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateBold(bool value)
    {
        Data.BoldText = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateItalic(bool value)
    {
        Data.Italic = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Updates only the active half of the shared TextColor object; the inactive colour is left as
    /// it was.
    /// </summary>
    private void UpdateActiveTextColor(Torverex.Scripting.Compatibility.ProPhotoColor value)
    {
        Data.TextColor.SetActive(value);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateInactiveTextColor(Torverex.Scripting.Compatibility.ProPhotoColor value)
    {
        Data.TextColor.SetInactive(value);
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateTextHAlign(ApHorizontalAlignmentMode value)
    {
        Data.TextHAlignMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateTextVAlign(ApVerticalAlignmentMode value)
    {
        Data.TextVAlignMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateLineFormat(ApLineFormatMode value)
    {
        Data.TextLineFormatMode = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Padding is stored as the Thickness2D value it arrives as.
    /// </summary>
    private void UpdateTextPadding(Torverex.Scripting.Compatibility.Thickness2D value)
    {
        Data.TextPadding = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    private void UpdateToolTip(string value)
    {
        Data.ToolTip = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
    /// <summary>
    /// Sets whether overflowing text is shown with an ellipsis, then publishes like the other
    /// Update methods.
    /// </summary>
    private void UpdateEllipsis(bool value)
    {
        Data.IsEllipsis = value;
        base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
    }
}
