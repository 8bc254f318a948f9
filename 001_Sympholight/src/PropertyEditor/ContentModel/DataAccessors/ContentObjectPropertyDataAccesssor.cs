/*
 * Binds one design-time content property to a property grid row. Writes go through a
 * ContentObjectPropertyDescriptor built over the property's Value member, which turns them into
 * undoable commands. Before that, the ValueInternal setter validates the value and clamps it
 * against the property's attributes. Changes made elsewhere, such as undo or redo, reach the
 * accessor through a weak PropertyChanged subscription on the owning content, and the row is then
 * refreshed. Subclasses override ValueInternal and IsKeyframingEnabled for specific value types.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Attributes;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Content;
using Sympholight.Commands.Transaction;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	public class ContentObjectPropertyDataAccesssor : RoundingPropertyDataAccessor
	{
		private readonly TypeConverter converter;
		private readonly bool showAutomationInfo;
		private readonly string category;
		private readonly DesignTimeProperty property;

		public ContentObjectPropertyDataAccesssor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category = null, TypeConverter converter = null)
			: base(targetProperty, new ContentObjectPropertyDescriptor(TypeDescriptor.GetProperties(targetProperty).Find("Value", false), targetProperty, runtime, undoRedoManager, focus))
		{
			this.property = targetProperty;
			this.showAutomationInfo = showAutomationInfo;
			this.category = category;
			this.converter = converter;

			// The weak subscription means the content's event does not keep this accessor alive
			// after the grid drops it.
			WeakEventManager<DesignTimeContent, DesignTimePropertyEventArgs>.AddHandler(targetProperty.OwnerObject.Owner, "PropertyChanged", this.OnPropertyChanged);
		}

		public virtual bool IsKeyframingEnabled
		{
			get { return true; }
		}

		public override string DisplayName
		{
			get { return this.Property.Description.DisplayName; }
		}

		public override bool IsMergable
		{
			get { return false; }
		}

		public override string Category
		{
			get { return this.category; }
		}

		public override bool CanReset
		{
			get { return true; }
		}

		public override string Description
		{
			get
			{
				var property = this.Property.Description;
				if (!this.showAutomationInfo)
				{
					return "Type: " + property.Type.Name + "\nDescription: " + property.Description;
				}
				else
				{
					string automationInfo;
					if (property.IsRuntimeProperty)
					{
						// A property whose owner has no identifier yet cannot be addressed from
						// scripting, so a marker text is shown instead.
						string contentIdentifier = this.Property.OwnerObject.GetPropertyValue(BaseContentClass.PropertyIdentifier);

						if (contentIdentifier == null)
						{
							automationInfo = "!CONTENT NOT SAVED";
						}
						else
						{
							// Reference and reference-collection properties name the referenced
							// content class; other types name their runtime value type, giving
							// Scripting key: {id}:{property}:{type}.
							string typeName;
							var ref_type = property.Type as ObjectRefPropertyType;
							if (ref_type != null)
							{
								typeName = ref_type.ContentClass.Identifier;
							}
							else
							{
								var refcol_type = property.Type as ObjectRefCollectionPropertyType;
								if (refcol_type != null)
								{
									typeName = refcol_type.ContentClass.Identifier;
								}
								else
								{
									typeName = property.Type.RuntimeValueType.Name;
								}
							}

							automationInfo = string.Format(@"Scripting key: {0}:{1}:{2}", contentIdentifier, property.Identifier, typeName);
						}
					}
					else
					{
						automationInfo = "Dynamic properties cannot be accessed from scripting.";
					}

					return "Type: " + property.Type.Name + "\nDescription: " + property.Description + "\nScripting: " + automationInfo;
				}
			}
		}

		public override TypeConverter Converter
		{
			get { return this.converter ?? base.Converter; }
		}

		protected override object ValueInternal
		{
			get
			{
				return base.ValueInternal;
			}
			set
			{
				// Validation runs before any clamping; a rejected value throws ArgumentException
				// with the attribute's message, or a generic one, followed by the validator's
				// error text.
				var valueValidator = this.Property.Description.GetAttribute(ContentObjectPropertyValueValidationAttribute.AttributeID)
					as ContentObjectPropertyValueValidationAttribute;
	
				string error;
				if (valueValidator != null && !valueValidator.ValidationFunction(value, out error))
				{
					string message = !string.IsNullOrEmpty(valueValidator.ValidationErrorMessage) ? valueValidator.ValidationErrorMessage : "Invalid value for property " + this.Property.Description.Identifier + ".";
					if (!string.IsNullOrEmpty(error)) message += " " + error;
					throw new ArgumentException(message);
				}

				var range = Property.Description.GetAttribute(ContentObjectPropertyValueRangeAttribute.AttributeID)
					as ContentObjectPropertyValueRangeAttribute;

				if (range != null)
				{
					// The value is first converted to the design-time type so the bound's
					// CompareTo sees the same type, for example an int entered for a double
					// property.
					var val = value;

					if (val != null && val.GetType() != Property.Description.Type.DesignTimeValueType)
						val = Convert.ChangeType(value, Property.Description.Type.DesignTimeValueType);

					if (range.Min.CompareTo(val) > 0)
						base.ValueInternal = range.Min;
					else if (range.Max.CompareTo(val) < 0)
						base.ValueInternal = range.Max;
					else
						base.ValueInternal = val;
				}
				else
				{
					// Without a plain range, a cue quota attribute limits the sum of this property
					// over all cues of the parent sequence; quota Max and the cue values must
					// unbox to long.
					var quota = Property.Description.GetAttribute(ContentObjectPropertySequenceCueValueRangeAttribute.AttributeID)
						as ContentObjectPropertySequenceCueValueRangeAttribute;

					if (quota != null)
					{
						var val = value;

						if (val != null && val.GetType() != Property.Description.Type.DesignTimeValueType)
							val = Convert.ChangeType(value, Property.Description.Type.DesignTimeValueType);

						long othercuesuse = 0;
						long total = 0;

						// If the parent has no Cues property, both sums stay zero.
						var sequence = Property.OwnerObject.Owner.GetFirstParentObject(Property.OwnerObject);
						for (var i = 0; i < sequence.Properties.Count; ++i)
						{
							if (sequence.Properties[i].Description == Sequence.PropertyCues)
							{
								foreach (var cue in (System.Collections.Generic.IEnumerable<DesignTimeContentObject>)sequence.Properties[i].Value)
								{
									var value2 = (long)cue.GetProperty(Property.Description).Value;

									total += value2;
									if (cue != Property.OwnerObject) othercuesuse += value2;
								}

								break;
							}
						}

						// Example with Max 100: other cues use 70, so cueleft is 30 and a request
						// of 50 is cut to 30.
						var cueleft = (long)quota.Max - othercuesuse;

						if (quota.Min.CompareTo(val) > 0)
						{
							base.ValueInternal = quota.Min;
						}
						else if (cueleft.CompareTo(val) < 0)
						{
							base.ValueInternal = cueleft;
						}
						else if (quota.Max.CompareTo(total) < 0)
						{
							base.ValueInternal = ((long)val - (total - (long)quota.Max));
						}
						else
						{
							base.ValueInternal = val;
						}
					}
					else
					{
						base.ValueInternal = value;
					}
				}
			}
		}

		internal DesignTimeProperty Property
		{
			get { return this.property; }
		}

		/// <summary>
		/// Resets to the property's own initial value, not through the descriptor's ResetValue,
		/// which records a command with the type default.
		/// </summary>
		public override void Reset()
		{
			this.Property.ResetToInitialValue();
		}

		private void OnPropertyChanged(object sender, DesignTimePropertyEventArgs e)
		{
			// Both sides are object, so != compares references; boxed values therefore usually
			// count as changed and trigger a refresh.
			if (e.Property == this.Property  &&  this.Value != this.Property.Value)
			{
				this.Refresh(PropertyRefreshReason.ValueBeingSetByCodeOrUndoRedo);
			}
		}
	}
}
