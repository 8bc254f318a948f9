using System.Collections.Generic;
using Torverex.Base.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Blocks.ContentModel.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using System;
namespace SympholightCore.Workflow.Model.Factories.ObjectModelList
{
	/// <summary>
	/// Writes a runtime property of a chosen content object; ports and properties are rebuilt
	/// whenever the target object or the picked property changes.
	/// </summary>
	internal sealed class TargetValueBlock : DesignTimeTargetBlock
	{
		#region Fields

		private DesignTimeContentObject contentObject;
		private PickerBlockProperty<Torverex.Base.Data.StringDescriptionPair> propertyPickerProperty;
		private BlockPropertyDescriptor valueBlockPropertyDescriptor;
		private DataPortDescriptor valuePortDescriptor;
		/// <summary>
		/// True when the picked property maps to a numeric type, which adds the TargetType setter
		/// in UpdateValueProperty.
		/// </summary>
		private bool isNumeric;

		// Current port list overrides that may be overwritten by value properties.
		private readonly List<IDesignTimePort> supportedPorts = new List<IDesignTimePort>();
		/// <summary>
		/// Snapshot of the construction-time properties, taken before any dynamic entries are
		/// added, so every rebuild starts from this baseline.
		/// </summary>
		private readonly List<IDesignTimeBlockProperty> supportedProperties = new List<IDesignTimeBlockProperty>();
		#endregion Fields

		#region Methods

		public TargetValueBlock(IDesignTimeWorkflowModel blueprint, double x, double y, Guid myVisual, Guid myTree, WorkflowScheduleModes mode, Guid nodeId)
			: base(blueprint, TargetValueBlockDefinitions.TargetValueBlockType, x, y, myVisual, myTree, mode, nodeId, ConnectionIconBlock.BlockColor)
		{
			// Store the original ports.
			supportedPorts.AddRange(Ports);

			// Store the original blockproperties.
			supportedProperties.AddRange(Properties);
		}

		/// <summary>
		/// Cleanup any event handler
		/// </summary>
		protected override void OnDestroy()
		{
			// Owner events are detached after the base cleanup so the destroyed block stops
			// reacting to content changes.
			base.OnDestroy();

			if (contentObject != null)
			{
				contentObject.Owner.ReleaseSuggested -= Owner_ReleaseSuggested;
				contentObject.Owner.PropertyChanged -= Owner_DesignTime_PropertyChanged;
				contentObject.Owner.ElementsChanged -= Owner_ElementsChanged;
			}
		}

		/// <summary>
		/// Catch a change of block properties. The TargetObject property and the picked
		/// property are handled here before the standard handling.
		/// </summary>
		/// <param name="property"></param>
		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			// Changing the target object drops the previous owner's handlers first, so no owner
			// ever holds two subscriptions.
			if (property.Descriptor == TargetValueBlockDefinitions.TargetObjectProperty)
			{
				//cleanup old event handlers
				if (contentObject != null)
				{
					contentObject.Owner.ReleaseSuggested -= Owner_ReleaseSuggested;
					contentObject.Owner.PropertyChanged -= Owner_DesignTime_PropertyChanged;
					contentObject.Owner.ElementsChanged -= Owner_ElementsChanged;
				}
				contentObject = ((TargetContentObjectProperty)property).Value;
				if (contentObject != null)
				{
					//setup event handler
					contentObject.Owner.ReleaseSuggested += Owner_ReleaseSuggested;
					contentObject.Owner.PropertyChanged += Owner_DesignTime_PropertyChanged;
					contentObject.Owner.ElementsChanged += Owner_ElementsChanged;
					// Shows the target's name on the block; it is refreshed later by
					// Owner_DesignTime_PropertyChanged.
					TargetDisplayName = contentObject.ToString();
				}

				if (contentObject == null)
				{
					// Reset the selection if no content object is set.
					propertyPickerProperty = null;
					// With no target, all derived state is cleared, so UpdateValueProperty below
					// falls to its last branch.
					valueBlockPropertyDescriptor = null;
					valuePortDescriptor = null;
					isNumeric = false;

					// Use original blocks
					var originalProperties = supportedProperties.ToArray();
					SetProperties(originalProperties);

					// fallback to the WorkflowBase name.
					TargetDisplayName = string.Empty;
				}
				else
				{
					// Find current value.
					var value = GetSelectedBlockPropertyDescriptorId();
					valueBlockPropertyDescriptor = null;
					valuePortDescriptor = null;
					isNumeric = false;

					// Create the picker property options
					var stringDescriptionPairs = new List<StringDescriptionPair>();
					// Only runtime properties that yield a port or a block property become picker
					// options.
					for (var i = 0; i < contentObject.Type.ContentClass.InheritedProperties.Count; i++)
					{
						var propertyDescriptor = contentObject.Type.ContentClass.InheritedProperties[i];
						// Check if is a runtime property
						if (propertyDescriptor.IsRuntimeProperty)
						{
							// The method calls or events not in content model are not relevant to this block.
							// The CM doesn't define if those properties are runtime so there is no check for IsRuntimeProperty
							var blockProperty = propertyDescriptor.CreateWorkflowBlockPropertyDescriptor(
								WorkflowPropertyAccess.DesignTimeRuntimeReadable,
								ContentObjectListBlock.ValuePropertyText,
								ContentObjectListBlock.ValuePropertyText
								);

							// Create the port
							var port = propertyDescriptor.CreateWorkflowPortDescriptor(
								PortDirection.In,
								AllowedPortModes.Both,
								ContentObjectListBlock.ValuePropertyText,
								ContentObjectListBlock.ValuePropertyText
								);

							// Ensure that this port is supported.
							if (port != null
								|| blockProperty != null
								)
							{
								// The option pairs the stable identifier with the display name;
								// selection is matched on the identifier.
								stringDescriptionPairs.Add(new StringDescriptionPair(propertyDescriptor.Identifier, propertyDescriptor.DisplayName));

								// Check if type is the same type as current
								var type = blockProperty != null ? blockProperty.Type : port.DataType;
								// A previous pick is restored only when its identifier still
								// exists in the new class; otherwise the value descriptors stay
								// cleared.
								if (value != null && propertyDescriptor.Identifier == value.Id)
								{
									valueBlockPropertyDescriptor = blockProperty;
									valuePortDescriptor = port;
									isNumeric = type.IsNumericType;
								}
							}
						}
					}

					// Original list remains but new properties are added to the original list. 
					var newProperties = new List<IDesignTimeBlockProperty>();
					// The baseline comes first, so the picker is appended after the original
					// properties.
					newProperties.AddRange(supportedProperties);

					// Add PickerProperty
					var pickerProperty = new StringDescriptionPairBlockPropertyDescriptor(
						PickedPropertyId,
						PickedPropertyText,
						value,
						WorkflowPropertyAccess.DesignTimeRuntimeReadable,
						ContentObjectListBlock.BlockPropertiesText,
						ContentObjectListBlock.BlockPropertiesText);

					// A single descriptor yields exactly one design-time property, hence index 0.
					propertyPickerProperty = (PickerBlockProperty<StringDescriptionPair>)CreateDesignTimeProperties(pickerProperty)[0];
					propertyPickerProperty.SetOptions(stringDescriptionPairs);
					newProperties.Add(propertyPickerProperty);

					// Update properties
					SetProperties(newProperties);
				}

				// Update ports
				UpdateValueProperty();
			}
			else if (property == propertyPickerProperty)
			{
				// If the target content object doesn't have the refered property,
				// set ValueProperty to null

				// Checks if picked value is null or empty then proceed
				var contentObject = GetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(TargetValueBlockDefinitions.TargetObjectProperty);
				// Picks restored with only a name get their identifier filled in before the
				// descriptor lookup.
				ResolvePickedPropertyId(contentObject, 
					ref propertyPickerProperty);
				// Gets the ContentObjectPropertyDescriptor based on the current ContentObject
				var selected = (contentObject
						?.Type.ContentClass
						.GetPropertyDescriptionByIdentifier(propertyPickerProperty.Value?.Id));

				// Checks if selected is runtime then picks a new property
				if (selected != null && selected.IsRuntimeProperty)
				{
					// The method calls or events not in content model are not relevant to this block.
					// The CM doesn't define if those properties are runtime so there is no check for IsRuntimeProperty
					var blockProperty = selected.CreateWorkflowBlockPropertyDescriptor(
						WorkflowPropertyAccess.DesignTimeRuntimeReadable,
						ContentObjectListBlock.ValuePropertyText,
						ContentObjectListBlock.ValuePropertyText
						);

					// Create the port
					var port = selected.CreateWorkflowPortDescriptor(
						PortDirection.In,
						AllowedPortModes.Both,
						ContentObjectListBlock.ValuePropertyText,
						ContentObjectListBlock.ValuePropertyText
						);

					// Ensure that this port is supported.
					if (port != null
						|| blockProperty != null
						)
					{
						// The block property's type wins when both exist; the port type is used
						// only when no block property could be made.
						var type = blockProperty != null ? blockProperty.Type : port.DataType;
						valueBlockPropertyDescriptor = blockProperty;
						valuePortDescriptor = port;
						isNumeric = type.IsNumericType;
					}
				}
				else
				{
					// An unknown or non-runtime pick clears the value descriptors, so
					// UpdateValueProperty drops the value input.
					valueBlockPropertyDescriptor = null;
					valuePortDescriptor = null;
					isNumeric = false;
				}

				// Update ports
				UpdateValueProperty();
			}

			// The base handling runs after the dynamic lists are rebuilt, so it sees the current
			// set.
			base.OnPropertyChanged(property);

			if (property.Descriptor == OverrideOnTriggerInput)
			{
				if (((IDesignTimeBlockProperty<bool>)property).Value)
				{
					// The port is added at most once, however often the flag is set to true.
					if (!supportedPorts.Exists(e => e.PortDescriptor == OverrideOnTriggerInputPortDescriptor))
					{
						// Add the OverrideOnTrigger port
						supportedPorts.Add(GetPort(OverrideOnTriggerInputPortDescriptor));
					}
				}
				else
				{
					// Remove the OverrideOnTrigger port
					supportedPorts.RemoveAll(e => e.PortDescriptor == OverrideOnTriggerInputPortDescriptor);
				}
			}
		}

		/// <summary>
		/// Get the selected BlockPropertyDescriptor's StringDescriptionPair if applicable
		/// </summary>
		/// <returns>StringDescriptionPair</returns>
		private StringDescriptionPair GetSelectedBlockPropertyDescriptorId()
		{
			// Returns null when no picker property exists yet, such as before any target is set.
			foreach (var blockProperty in Properties)
			{
				if (blockProperty.Descriptor.Identifier == PickedPropertyId)
				{
					return ((PickerBlockProperty<StringDescriptionPair>)blockProperty).Value;
				}
			}
			return null;
		}
		/// <summary>
		/// Updats the ValueProperty based on the picked content property and its description
		/// Updates ports and interchangeableinput so that the input point source type indicator matches
		/// the planned incoming value type (i.e. string, double, etc).
		/// </summary>
		private void UpdateValueProperty()
		{
			// Clone the current property list.
			var newProperties = new List<IDesignTimeBlockProperty>();
			// Starts from the baseline each time, so earlier dynamic entries are never duplicated.
			newProperties.AddRange(supportedProperties);

			// Add PickerProperty
			if (propertyPickerProperty != null)
			{
				newProperties.Add(propertyPickerProperty);
			}

			// Add Type Setter only if numeric
			if (isNumeric)
			{
				newProperties.AddRange(CreateDesignTimeProperties(
					TargetValueBlockDefinitions.TargetType
					));
			}
			// Update the port collection and interchangeable list.
			if (valueBlockPropertyDescriptor != null && valuePortDescriptor != null)
			{
				// Update Ports
				SetPorts(supportedPorts);

				// Now set the correct interchangeable inputs.
				SetInterchangeableInputs(CreateDesignTimeInterchangableInputs(new InterchangeableInputDescriptor(
						valuePortDescriptor,
						valueBlockPropertyDescriptor,
						InterchangeableInputType.Port
						)));
			}
			else if (valuePortDescriptor != null)
			{
				// The value port is placed before the standard ports.
				var ports = new List<IDesignTimePort>();
				ports.AddRange(CreateDesignTimePorts(valuePortDescriptor));
				ports.AddRange(supportedPorts);

				SetPorts(ports);
				// Without a block property there is no property to swap with the port, so the
				// interchangeable inputs are cleared.
				SetInterchangeableInputs(new List<IDesignTimeInterchangeableInput>());
			}
			else if (valueBlockPropertyDescriptor != null)
			{
				// Add Property Value

				newProperties.AddRange(CreateDesignTimeProperties(valueBlockPropertyDescriptor));

				SetPorts(supportedPorts);
				SetInterchangeableInputs(new List<IDesignTimeInterchangeableInput>());
			}
			else
			{
				// Update Ports
				SetPorts(supportedPorts);
				SetInterchangeableInputs(new List<IDesignTimeInterchangeableInput>());
			}

			// Set the new properties to match the content class
			SetProperties(newProperties);
		}

		private void Owner_ElementsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (contentObject != null
				&& e.OldItems != null
				&& e.OldItems.Contains((object)contentObject))
			{
				// The target is reset when it is removed from its owner collection; this runs the
				// reset branch of OnPropertyChanged.
				SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(TargetValueBlockDefinitions.TargetObjectProperty, null);
			}
		}
		private void Owner_ReleaseSuggested(object sender, ValueEventArgs<DesignTimeContentObject> e)
		{
			if (e.Value == contentObject)
			{
				SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(TargetValueBlockDefinitions.TargetObjectProperty, null);
			}
		}
		// Catch the change of name of the property
		private void Owner_DesignTime_PropertyChanged(object sender, DesignTimePropertyEventArgs e)
		{
			if (e.Property != null)
			{
				// Only changes to the identifier or display name affect the shown target name.
				if (e.Property == e.Property.OwnerObject.GetProperty<string, string>(BaseContentClass.PropertyIdentifier) ||
					e.Property == e.Property.OwnerObject.GetProperty<string, string>(BaseContentClass.PropertyDisplayName))
				{
					if (e.Property.OwnerObject == contentObject)
					{
						TargetDisplayName = contentObject.ToString();
					}
				}
			}
		}
		/// <summary>
		/// Find the Id associated with the picked display name, if it isn't empty
		/// </summary>
		/// <param name="contentObject"></param>
		/// <param name="pickedProperty"></param>
		private static void ResolvePickedPropertyId(DesignTimeContentObject contentObject,
			 ref PickerBlockProperty<StringDescriptionPair> pickedProperty)
		{
			// Find the Id assoziated with the displayName
			var value = pickedProperty.Value;
			// Only picks that have a name but no identifier are resolved, matching by display
			// name; with no content object nothing is resolved.
			if (value != null && string.IsNullOrEmpty(value.Id))
			{
				ContentObjectPropertyDescriptor selected = contentObject
						?.Type.ContentClass
						.GetPropertyDescriptionByDisplayName(value.Name);

				if (selected != null)
				{
					// Writes into the pair instance held by the picker property.
					value.Id = selected.Identifier;
				}
			}
		}
		#endregion Methods
	}
}
