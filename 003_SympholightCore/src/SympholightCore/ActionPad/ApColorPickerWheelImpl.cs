/*
 * Runtime wheel color picker on an action pad. It keeps a serializable snapshot (Data) in step
 * with the control's runtime properties, and after each change serializes the whole snapshot to
 * JSON and pushes it through FireApScriptContentUpdated. OnInitializing fills the snapshot from
 * the design-time specification and sends the first update. OnPropertyChanged then routes each
 * later change to a handler that sets one field and sends again. SetColor is the runtime entry for
 * a picked color: it records the color, pushes it, and writes it to the action chosen through the
 * map-to-RGB property.
 */
using System;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.ActionPad
{
	internal class ApColorPickerWheelImpl : ApBaseImpl<ApColorPickerWheelData>
	{
		public ApColorPickerWheelImpl(RuntimeContent owner, ContentObjectType type, Guid id, object designTimeObjectIdentificator)
			: base(owner, type, id, null, designTimeObjectIdentificator)
		{
		}

		/// <summary>
		/// Last color accepted by SetColor, compared with == so a repeated color is neither re-sent
		/// nor re-applied to the mapped action.
		/// </summary>
		private ProPhotoColor m_lastColor;

		public void SetColor(ProPhotoColor value)
		{
			if ((m_lastColor == value) == false)
			{
				m_lastColor = value;
				// The snapshot and client are updated before the action write, which does nothing
				// unless OnMapToRgbChanged stored a mapping.
				OnColorChanged(value);
				ApplyColorToMappedAction(value);
			}
		}

		public void SetVisible(bool visible)
		{
			// Writes the visible property itself rather than Data.IsVisible, so Data changes only
			// when that property change reaches OnVisibleChanged.
			SetPropertyValue(ApRect.PropertyVisible, visible);
		}

		protected override void OnInitializing(DesignTimeContentObject specification)
		{
			base.OnInitializing(specification);

			// The base step has already run before any specification value is read here.
			Data.ID = specification.GetPropertyValue(ApBasic.PropertyId);
			Data.ParentID = specification.GetPropertyValue(ApBasic.PropertyParentId);
			Data.LeftTopPosition = specification.GetPropertyValue(ApRect.PropertyPosition);
			Data.WidthHeightSize = specification.GetPropertyValue(ApRect.PropertySize);
			Data.Tag = specification.Type.Identifier;
			Data.ZIndex = specification.GetPropertyValue(ApRect.PropertyZIndex);
			Data.ShowPreview = specification.GetPropertyValue(ApAdvanceColorPickerWheel.PropertyShowPreview);
			Data.SetBorder(specification.GetPropertyValue(ApAdvanceColorPickerWheel.PropertyBorderColor));
			Data.RingWidth = specification.GetPropertyValue(ApAdvanceColorPickerWheel.PropertyRingWidth);
			Data.SetDefault(specification.GetPropertyValue(ApBasicColorPicker.PropertyColor));
			Data.SetBackground(specification.GetPropertyValue(ApBasicColorPicker.PropertyBackground));
			Data.ShapeMode = specification.GetPropertyValue(ApBasicColorPicker.PropertyShape);
			Data.SetMapToRgb(specification.GetPropertyValue(ApAdvanceColorPicker.PropertyMaptoRgb));
			Data.IsVisible = specification.GetPropertyValue(ApRect.PropertyVisible);
			// Request keys are the class display name, this object's ID and a property identifier
			// joined by underscores; for example display name W, ID 1234 and identifier Color give
			// W_1234_Color. The three keys differ only in the last part.
			Data.ColorRequest = ApColorPickerWheel.Type.ContentClass.DisplayName + "_" + ID + "_" + ApBasicColorPicker.PropertyColor.Identifier;
			Data.SettingsRequest = ApColorPickerWheel.Type.ContentClass.DisplayName + "_" + ID.ToString() + "_" + ApBasic.PropertyLastUpdated.Identifier;
			Data.HsvRequest = ApColorPickerWheel.Type.ContentClass.DisplayName + "_" + ID + "_" + ApBasicColorPicker.PropertyHsv.Identifier;
	
			// Sent once after every field is set, so the client receives one complete snapshot
			// rather than one update per property.
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		protected override void OnPropertyChanged(RuntimeProperty property)
		{
			base.OnPropertyChanged(property);

			// Matches on the property's description object, so properties not listed here get only
			// the base handling. Each cast assumes the runtime property carries the value type
			// shown.
			if (property.Description == ApBasic.PropertyId)
			{
				OnIdChanged(((RuntimeProperty<string>)property).Value);
			}
			else if (property.Description == ApBasic.PropertyParentId)
			{
				OnParentIdChanged(((RuntimeProperty<string>)property).Value);
			}
			else if (property.Description == ApBasic.PropertyTag)
			{
				OnTagChanged(((RuntimeProperty<string>)property).Value);
			}
			else if (property.Description == ApRect.PropertyZIndex)
			{
				OnZIndexChanged(((RuntimeProperty<int>)property).Value);
			}
			else if (property.Description == BaseContentClass.PropertyIdentifier)
			{
				OnActionPadIdChanged(((RuntimeProperty<string>)property).Value);
			}
			else if (property.Description == BaseContentClass.PropertyDisplayName)
			{
				OnActionPadDisplayNameChanged(((RuntimeProperty<string>)property).Value);
			}
			else if (property.Description == ApRect.PropertyPosition)
			{
				OnPositionChanged(((RuntimeProperty<Size2D>)property).Value);
			}
			else if (property.Description == ApRect.PropertySize)
			{
				OnSizeChanged(((RuntimeProperty<Size2D>)property).Value);
			}
			else if (property.Description == ApBasicColorPicker.PropertyColor)
			{
				OnColorChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
			}
			else if (property.Description == ApBasicColorPicker.PropertyHsv)
			{
				OnHsvChanged(((RuntimeProperty<string>)property).Value);
			}
			else if (property.Description == ApAdvanceColorPicker.PropertyMaptoRgb)
			{
				OnMapToRgbChanged(((RuntimeProperty<ColorActionObject>)property).Value);
			}
			else if (property.Description == ApBasicColorPicker.PropertyBackground)
			{
				OnBackgroundChanged(((RuntimeProperty<ProPhotoGradient>)property).Value);
			}
			else if (property.Description == ApBasicColorPicker.PropertyShape)
			{
				OnShapeChanged(((RuntimeProperty<ApColorPickerShapeMode>)property).Value);
			}
			else if (property.Description == ApAdvanceColorPickerWheel.PropertyBorderColor)
			{
				OnBorderColorChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
			}
			else if (property.Description == ApAdvanceColorPickerWheel.PropertyRingWidth)
			{
				OnRingWidthChanged(((RuntimeProperty<int>)property).Value);
			}
			else if (property.Description == ApAdvanceColorPickerWheel.PropertyShowPreview)
			{
				OnShowPreviewChanged(((RuntimeProperty<bool>)property).Value);
			}
			else if (property.Description == ApRect.PropertyVisible)
			{
				OnVisibleChanged(((RuntimeProperty<bool>)property).Value);
			}
		}

		/// <summary>
		/// Each handler below sets one Data field, then sends the whole serialized snapshot rather
		/// than only the changed field.
		/// </summary>
		private void OnIdChanged(string value)
		{
			Data.ID = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnParentIdChanged(string value)
		{
			Data.ParentID = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnZIndexChanged(int value)
		{
			Data.ZIndex = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnVisibleChanged(bool value)
		{
			Data.IsVisible = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnTagChanged(string value)
		{
			Data.Tag = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnActionPadIdChanged(string value)
		{
			// ActionPadID and ActionPadDisplayName are set only here and in the next handler;
			// OnInitializing does not fill them.
			Data.ActionPadID = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnActionPadDisplayNameChanged(string value)
		{
			Data.ActionPadDisplayName = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnPositionChanged(Size2D value)
		{
			Data.LeftTopPosition = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnSizeChanged(Size2D value)
		{
			Data.WidthHeightSize = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnColorChanged(ProPhotoColor value)
		{
			// Reached both from property changes and from SetColor; SetDefault stores the new
			// color in the snapshot.
			Data.SetDefault(value);
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnHsvChanged(string value)
		{
			Data.HsvColor = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnBorderColorChanged(ProPhotoColor value)
		{
			Data.SetBorder(value);
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnMapToRgbChanged(ApActionObject value)
		{
			// Both keys are cleared first, so a null value or one without Spec leaves them empty,
			// which turns ApplyColorToMappedAction into a no-op.
			Data.ActionGuidRgb = "";
			Data.ActionKeyRgb = "";
			if (value?.Spec != null)
			{
				Data.ActionGuidRgb = value.Spec.ID.ToString();
				// For example, a spec type named T with ID g gives ActionKeyRgb T_g_rgb.
				Data.ActionKeyRgb = value.Spec.Type.Name + "_" + Data.ActionGuidRgb + "_rgb";
			}

			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);

			// Runs after the snapshot is sent, so tabs listing this control rebuild with the new
			// mapping already in Data.
			RebuildParentTabs();
		}

		private void OnBackgroundChanged(ProPhotoGradient value)
		{
			Data.SetBackground(value);
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnShapeChanged(ApColorPickerShapeMode value)
		{
			Data.ShapeMode = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnShowPreviewChanged(bool value)
		{
			Data.ShowPreview = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void OnRingWidthChanged(int value)
		{
			Data.RingWidth = value;
			FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
		}

		private void ApplyColorToMappedAction(ProPhotoColor color)
		{
			// Both keys must be non-empty; OnMapToRgbChanged always sets or clears them together.
			if (!string.IsNullOrEmpty(Data.ActionGuidRgb) && !string.IsNullOrEmpty(Data.ActionKeyRgb))
			{
				// Looks the object up by identifier first, then falls back to GetInstance with the
				// parsed GUID. Guid.Parse throws FormatException if the stored string is not in
				// GUID form.
				RuntimeContentObject obj = Owner.GetObjectByIdentifier(Data.ActionGuidRgb);
				
				if( obj == null )
				{
					obj = Owner.GetInstance(Guid.Parse(Data.ActionGuidRgb), true);
				}

				if (obj != null)
				{
					var cond = obj.FindPropertyByIdentifier(ContentClass.PropertyActionColorIdentifier);

					// If the object has no action color property, the color is dropped without
					// error.
					if(cond != null)
					{
						cond.Value = color;
					}
				}
			}
		}

		private void RebuildParentTabs()
		{
			// Rebuilds every tab whose child items include an object with this control's ID. The
			// inner loop stops at the first match, so a tab is rebuilt only once even if it lists
			// the control twice.
			var instances = Owner.GetAllInstances(ApTab.Class);
			if (instances != null)
			{
				foreach (RuntimeContentObject item in instances)
				{
					var responses = item.GetPropertyValue(ApTab.PropertyChildItems);
					bool isMyResponse = false;
					foreach (RuntimeContentObject response in responses)
					{
						if (response.ID.Equals(ID))
						{
							isMyResponse = true;
							break;
						}
					}

					if (isMyResponse)
					{

						// The direct cast requires every ApTab instance to be an ApTabImpl.
						ApTabImpl tab = (ApTabImpl)item;
						tab.Rebuilt();
					}
				}
			}
		}
	}
}
