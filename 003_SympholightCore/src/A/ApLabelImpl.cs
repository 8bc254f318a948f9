/*
 * Runtime side of an action pad label: keeps an ApLabelData snapshot (Data) in step with the
 * label's runtime properties, and sends the whole snapshot out as JSON whenever it changes.
 * OnInitializing fills Data from the design-time specification and sends the first update. After
 * that, setters such as SetText go through SetPropertyValue, and OnPropertyChanged routes each
 * changed property to one private Update method. Every Update method writes one field of Data,
 * serializes all of Data with JsonHelper and calls FireApScriptContentUpdated with the current ID
 * and ParentID. Data is the only state these methods share, so each message reflects every earlier
 * change.
 */
using System;
using Torverex.Content.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using SympholightCore.ActionPad;

namespace A
{
	/// <summary>
	/// Data comes from ApBaseImpl; this class writes to its members and serializes it, but never
	/// assigns Data itself.
	/// </summary>
	internal class ApLabelImpl : ApBaseImpl<ApLabelData>
	{
		/// <summary>
		/// All arguments go unchanged to ApBaseImpl; no label state is set until OnInitializing
		/// runs.
		/// </summary>
		public ApLabelImpl(RuntimeContent owner, ContentObjectType type, Guid id, IActionPadHandler actionPadHandler, object designTimeObjectIdentificator) : base(owner, type, id, actionPadHandler, designTimeObjectIdentificator)
		{
		}

		public void SetText(string text)
		{
			// Goes through the Text property rather than Data.Text, so the value reaches Data by
			// the PropertyText branch of OnPropertyChanged; no null or length check is made here.
			SetPropertyValue<string, string>(ApLabel.PropertyText, text);
		}

		/// <summary>
		/// Clears the text through the Text property, so the runtime property and Data stay in
		/// step and OnPropertyChanged sends the update.
		/// </summary>
		public void ClearText()
		{
			// An empty string is stored, not null, so Data.Text holds an empty string after this
			// call.
			SetPropertyValue<string, string>(ApLabel.PropertyText, "");
		}

		public void SetVisible(bool visible)
		{
			// Uses ApRect.PropertyVisible, the last description OnPropertyChanged checks, so the
			// change ends in UpdateVisible.
			SetPropertyValue<bool, bool>(ApRect.PropertyVisible, visible);
		}

		protected override void OnInitializing(DesignTimeContentObject specification)
		{
			// Base initialization runs before Data is filled; Data is only sent once, at the end
			// of this method.
			base.OnInitializing(specification);
			// Position and size are read here, so the first update already carries them.
			Data.LeftTopPosition = specification.GetPropertyValue<Size2D, Size2D>(ApRect.PropertyPosition);
			Data.WidthHeightSize = specification.GetPropertyValue<Size2D, Size2D>(ApRect.PropertySize);
			Data.ID = specification.GetPropertyValue<string, string>(ApBasic.PropertyId);
			Data.ParentID = specification.GetPropertyValue<string, string>(ApBasic.PropertyParentId);
			// Tag comes from the specification's type identifier, not from ApBasic.PropertyTag; a
			// later change to PropertyTag overwrites it through UpdateTag.
			Data.Tag = specification.Type.Identifier;
			Data.ZIndex = specification.GetPropertyValue<int, int>(ApRect.PropertyZIndex);
			Data.ActionPadID = specification.GetPropertyValue<string, string>(BaseContentClass.PropertyIdentifier);
			Data.ActionPadDisplayName = specification.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName);
			Data.Text = specification.GetPropertyValue<string, string>(ApLabel.PropertyText);
			// Text color, background and border go through Data setter methods (SetTextColor,
			// SetBackground, SetBorder) rather than plain fields. The matching Update methods make
			// the same calls.
			Data.SetTextColor(specification.GetPropertyValue<ProPhotoColor, ProPhotoColor>(ApLabel.PropertyTextColor));
			Data.FontFamily = specification.GetPropertyValue<string, string>(ApLabel.PropertyFont);
			Data.FontSize = specification.GetPropertyValue<int, int>(ApLabel.PropertyFontSize);
			Data.BoldText = specification.GetPropertyValue<bool, bool>(ApLabel.PropertyBold);
			Data.Italic = specification.GetPropertyValue<bool, bool>(ApLabel.PropertyItalic);
			Data.SetBackground(specification.GetPropertyValue<ProPhotoGradient, ProPhotoGradient>(ApLabel.PropertyBackground));
			Data.ShapeMode = specification.GetPropertyValue<ApShapeMode, ApShapeMode>(ApLabel.PropertyShape);
			Data.TextHAlignMode = specification.GetPropertyValue<ApHorizontalAlignmentMode, ApHorizontalAlignmentMode>(ApLabel.PropertyTextHAlign);
			Data.TextVAlignMode = specification.GetPropertyValue<ApVerticalAlignmentMode, ApVerticalAlignmentMode>(ApLabel.PropertyTextVAlign);
			Data.TextLineFormatMode = specification.GetPropertyValue<ApLineFormatMode, ApLineFormatMode>(ApLabel.PropertyLineFormat);
			Data.IsEllipsis = specification.GetPropertyValue<bool, bool>(ApLabel.PropertyEllipsis);
			Data.TextPadding = specification.GetPropertyValue<Thickness2D, Thickness2D>(ApLabel.PropertyTextPadding);
			Data.SetBorder(specification.GetPropertyValue<ProPhotoColor, ProPhotoColor>(ApLabel.PropertyBorderColor));
			Data.IsVisible = specification.GetPropertyValue<bool, bool>(ApRect.PropertyVisible);
			((ApBaseRequest)Data).SettingsRequest = String.Concat(new string[]
			{
				ApLabel.Type.ContentClass.DisplayName,
				OPS.K(149850),
				base.ID.ToString(),
				OPS.K(149850),
				ApBasic.PropertyLastUpdated.Identifier
			});
			// This single initial message carries all of Data, keyed by its ID and ParentID. Just
			// before it, SettingsRequest is set to three parts joined by the string from
			// OPS.K(149850): the ApLabel content class display name, base.ID as text, and the
			// PropertyLastUpdated identifier.
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		protected override void OnPropertyChanged(RuntimeProperty property)
		{
			// Base handling runs first for every property, whether or not a branch below matches.
			base.OnPropertyChanged(property);
			// The object casts make these reference comparisons, so only the exact description
			// instances match. Each branch casts to RuntimeProperty<T> with T fixed by that
			// description, and a mismatched type would throw InvalidCastException. The first match
			// returns, so each change sends at most one update, and an unlisted description sends
			// none.
			if ((object)property.Description == ApBasic.PropertyId)
			{
				this.UpdateId(((RuntimeProperty<string>)property).Value);
				return;
			}
			if ((object)property.Description == ApBasic.PropertyParentId)
			{
				UpdateParentId(((RuntimeProperty<string>)property).Value);
				return;
			}
			// PropertyTag is handled here although OnInitializing never reads it, so a tag change
			// replaces the type identifier stored at start.
			if ((object)property.Description == ApBasic.PropertyTag)
			{
				UpdateTag(((RuntimeProperty<string>)property).Value);
				return;
			}
			if ((object)property.Description == BaseContentClass.PropertyIdentifier)
			{
				UpdateActionPadId(((RuntimeProperty<string>)property).Value);
				return;
			}
			if ((object)property.Description == BaseContentClass.PropertyDisplayName)
			{
				UpdateActionPadDisplayName(((RuntimeProperty<string>)property).Value);
				return;
			}
			if ((object)property.Description == ApRect.PropertyPosition)
			{
				UpdatePosition(((RuntimeProperty<Size2D>)property).Value);
				return;
			}
			if ((object)property.Description == ApRect.PropertySize)
			{
				this.UpdateSize(((RuntimeProperty<Size2D>)property).Value);
				return;
			}
			if ((object)property.Description == ApRect.PropertyZIndex)
			{
				UpdateZIndex(((RuntimeProperty<int>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyText)
			{
				UpdateText(((RuntimeProperty<string>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyTextColor)
			{
				UpdateTextColor(((RuntimeProperty<ProPhotoColor>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyFont)
			{
				UpdateFontFamily(((RuntimeProperty<string>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyFontSize)
			{
				this.UpdateFontSize(((RuntimeProperty<int>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyBold)
			{
				UpdateBold(((RuntimeProperty<bool>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyItalic)
			{
				UpdateItalic(((RuntimeProperty<bool>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyBackground)
			{
				UpdateBackground(((RuntimeProperty<ProPhotoGradient>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyShape)
			{
				UpdateShape(((RuntimeProperty<ApShapeMode>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyTextHAlign)
			{
				UpdateHorizontalAlignment(((RuntimeProperty<ApHorizontalAlignmentMode>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyTextVAlign)
			{
				UpdateVerticalAlignment(((RuntimeProperty<ApVerticalAlignmentMode>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyLineFormat)
			{
				UpdateLineFormat(((RuntimeProperty<ApLineFormatMode>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyEllipsis)
			{
				UpdateEllipsis(((RuntimeProperty<bool>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyTextPadding)
			{
				UpdateTextPadding(((RuntimeProperty<Thickness2D>)property).Value);
				return;
			}
			if ((object)property.Description == ApLabel.PropertyBorderColor)
			{
				this.UpdateBorderColor(((RuntimeProperty<ProPhotoColor>)property).Value);
				return;
			}
			// No return follows this last branch; leaving the method has the same effect.
			if ((object)property.Description == ApRect.PropertyVisible)
			{
				this.UpdateVisible(((RuntimeProperty<bool>)property).Value);
			}
		}

		/// <summary>
		/// Data.ID is changed before the send, so the message is keyed by the new ID, not the old
		/// one.
		/// </summary>
		private void UpdateId(string value)
		{
			Data.ID = value;
			// Each Update method sends the full serialized Data, not only the changed field, so
			// any later message also carries the values of earlier ones.
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateTag(string value)
		{
			Data.Tag = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		/// <summary>
		/// As with UpdateId, the message goes out under the new ParentID.
		/// </summary>
		private void UpdateParentId(string value)
		{
			Data.ParentID = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateActionPadId(string value)
		{
			Data.ActionPadID = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateActionPadDisplayName(string value)
		{
			Data.ActionPadDisplayName = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdatePosition(Size2D value)
		{
			Data.LeftTopPosition = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateSize(Size2D value)
		{
			Data.WidthHeightSize = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateZIndex(int value)
		{
			Data.ZIndex = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateVisible(bool value)
		{
			Data.IsVisible = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateText(string value)
		{
			Data.Text = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		/// <summary>
		/// The color passes through SetTextColor, the same call used at initialization;
		/// UpdateBackground and UpdateBorderColor work the same way with SetBackground and
		/// SetBorder.
		/// </summary>
		private void UpdateTextColor(ProPhotoColor value)
		{
			Data.SetTextColor(value);
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateBold(bool value)
		{
			Data.BoldText = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateItalic(bool value)
		{
			Data.Italic = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateBackground(ProPhotoGradient value)
		{
			Data.SetBackground(value);
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateFontFamily(string value)
		{
			Data.FontFamily = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		/// <summary>
		/// The font size is stored unchecked, so zero or negative values are sent as they are.
		/// </summary>
		private void UpdateFontSize(int value)
		{
			Data.FontSize = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateShape(ApShapeMode value)
		{
			Data.ShapeMode = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateHorizontalAlignment(ApHorizontalAlignmentMode value)
		{
			Data.TextHAlignMode = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateVerticalAlignment(ApVerticalAlignmentMode value)
		{
			Data.TextVAlignMode = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateLineFormat(ApLineFormatMode value)
		{
			Data.TextLineFormatMode = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateEllipsis(bool value)
		{
			Data.IsEllipsis = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateTextPadding(Thickness2D value)
		{
			Data.TextPadding = value;
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}

		private void UpdateBorderColor(ProPhotoColor value)
		{
			Data.SetBorder(value);
			base.FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize<ApLabelData>(Data), Data.ParentID);
		}
	}
}
