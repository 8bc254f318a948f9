/*
 * Defines the descriptor metadata for a workflow block that delays toggles across a variable
 * number of numbered inputs. The static constructor builds the fixed trigger, elapsed and value
 * ports and the two block properties once, then bundles them into the block's type. The per-index
 * factory methods create the hold time, input value, state, started and started-enabled
 * descriptors for each numbered input. Their identifiers are a fixed word with the index appended,
 * and the hold time parser reverses that scheme, so the create and parse helpers must keep the
 * same prefix.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model	
{
	public static partial class MultiToggleDelayBlock
	{
		/// <summary>
		/// Built once by the static constructor from the fixed ports and properties; per-index
		/// descriptors are not part of it.
		/// </summary>
		public static readonly BlockType Type;

		public static string HoldTimeIndexPrefix;
		public static string InputValueIndexPrefix;
		public static string StateIndexPrefix;		
		public static string StartedIndexPrefix;			
		public static string StartedEnabledIndexPrefix;			
		
        public static string HoldTimeDisplayNamePostfix;
		public static string InputValueNamePostfix;
		public static string StateDisplayNamePostfix;
		public static string StartedDisplayNamePostfix;
		public static string StartedEnabledDisplayNamePostfix;

        public static readonly EventInPortDescriptor TriggerPort;
		
		public static readonly EventOutPortDescriptor ElapsedPort;
		
		/// <summary>
		/// Holds the input indexes as an integer array that starts empty and is hidden from the
		/// property grid.
		/// </summary>
		public static readonly IntArrayBlockPropertyDescriptor TriggerIndices;		
		
		/// <summary>
		/// Defaults to Restart and can be read at design time and at runtime.
		/// </summary>
		public static readonly EnumBlockPropertyDescriptor<RetriggerBehavior> RetriggerBehaviorProperty;
		
		/// <summary>
		/// Every descriptor must exist before the lists are built, because the lists capture the
		/// current field values and Type captures the lists.
		/// </summary>
		static MultiToggleDelayBlock()
		{
			TriggerPort = new EventInPortDescriptor("Trigger", "Trigger", null);
			ElapsedPort = new EventOutPortDescriptor("Elapsed", "Elapsed", null);
			ValueOutPort = 
				new DynamicPortDescriptor(
					"Value", 
					"Value", 
					PortDirection.Out,
					AllowedPortModes.Both,
					null,
					new [] 
						{ 
							Int64BlockProperty.Type, 
							DoubleBlockProperty.Type, 
							StringBlockProperty.Type
						});
			
			TriggerIndices = new IntArrayBlockPropertyDescriptor("TriggerIndexes", "Trigger Indexes", new int[0]);
			TriggerIndices.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
			
			RetriggerBehaviorProperty = 
				new EnumBlockPropertyDescriptor<RetriggerBehavior>(
					"RetriggerBehavior", 
					"Retrigger Behavior", 
					RetriggerBehavior.Restart,
					WorkflowPropertyAccess.DesignTimeRuntimeReadable,
					"",
					"Retrigger Behavior");
              
			// The shared enabled and fired ports come first, then the block's own trigger, elapsed
			// and value ports.
			var ports = new System.Collections.Generic.List<PortDescriptor>  
			{
				WorkflowConstants.EnabledPort, 
				WorkflowConstants.FiredPort, 
				TriggerPort,
				ElapsedPort,
				MultiToggleDelayBlock.ValueOutPort
			};

            var properties = new System.Collections.Generic.List<BlockPropertyDescriptor> 
			{
                TriggerIndices,
                RetriggerBehaviorProperty
			};

			Type = new BlockType
				(
					"MultiToggleDelayBlock",
					"Multi Toggle Delay",
					true,
					ports,
					properties);
		}
		
		/// <summary>
		/// Strips the "HoldTime" prefix and parses the rest, so "HoldTime3" gives 3; int.Parse
		/// throws if the remainder is not an integer.
		/// </summary>
		public static int GetIndexFromHoldTimeInputDescriptorIdentifier(string identifier) 
		{
			return int.Parse(identifier.Substring("HoldTime".Length));
		}
			
		/// <summary>
		/// Pairs with the parser above: index 3 gives "HoldTime3".
		/// </summary>
		public static string CreateHoldTimeInputDescriptorIdentifier(int index)
		{
			return "HoldTime" + index;
		}
		
		public static string CreateValueInputDescriptorIdentifier(int index)
		{
			return "InputValue" + index;
		}
		
		public static string CreateStatePortDescriptorIdentifier(int index)
		{
			return "State" + index;
		}	
		
		public static string CreateStartedPortDescriptorIdentifier(int index)
		{
			return "Started" + index;
		}	
		
		public static string CreateStartedEnabledPropertyDescriptorIdentifier(int index)
		{
			return "StartedEnabled" + index;
		}	
		
		/// <summary>
		/// Builds a hold time input that can be wired as a passive double port or set as a double
		/// property, and starts in property mode.
		/// </summary>
		public static InterchangeableInputDescriptor CreateHoldTimeInputDescriptor(int index)
		{
			string identifier = CreateHoldTimeInputDescriptorIdentifier(index);
			string displayName = "Input " + index + " Hold Time";
			// Uses a default hold time of 1.0; the range attribute below limits the value to zero
			// or more.
			var propertyDescriptor = new DoubleBlockPropertyDescriptor(identifier, displayName,1.0);
			propertyDescriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
			var descriptor = 
				new InterchangeableInputDescriptor(
					new DoublePortDescriptor(identifier, displayName, PortDirection.In, AllowedPortModes.Passive),
					propertyDescriptor,
					InterchangeableInputType.Property);
			
			descriptor.PropertyDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0.0d, double.MaxValue));
			descriptor.PropertyDescriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
			
			return descriptor;
		}
		
		/// <summary>
		/// Builds an input value that can be a passive dynamic port or a property, and starts in
		/// property mode. Both sides accept Int64, Double and String values.
		/// </summary>
		public static InterchangeableInputDescriptor CreateValueInputDescriptor(int index)
		{
			string identifier = CreateValueInputDescriptorIdentifier(index);
			string displayName = "Input " + index + " Input Value";
			
			// The property defaults to 0 as an Int64 but lists all three value types, matching the
			// port.
			var propertyDescriptor = 
				new Int64BlockPropertyDescriptor(identifier,	 displayName,0L, 
					WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null,
					new [] 
						{ 
							Int64BlockProperty.Type, 
							DoubleBlockProperty.Type, 
							StringBlockProperty.Type
						});
			
			var descriptor = 
				new InterchangeableInputDescriptor(
					new DynamicPortDescriptor(identifier, displayName,
						PortDirection.In,
						AllowedPortModes.Passive,
						null,
						1,
						1,
						new [] 
							{ 
								Int64BlockProperty.Type, 
								DoubleBlockProperty.Type, 
								StringBlockProperty.Type
							}),
					propertyDescriptor,
					InterchangeableInputType.Property);
			
			descriptor.PropertyDescriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
			
			return descriptor;
		}
		
		/// <summary>
		/// Produces an active boolean output named, for example, "State2" with display name "Input
		/// 2 State".
		/// </summary>
		public static BoolPortDescriptor CreateStatePortDescriptor(int index)
		{
			string identifier = CreateStatePortDescriptorIdentifier(index);
			string displayName = "Input " + index + " State";
			
			return new BoolPortDescriptor(identifier, displayName, PortDirection.Out, AllowedPortModes.Active);
		}
		
		/// <summary>
		/// The identifier comes from the index, but the display name comes from the name passed in,
		/// so index 2 with name "Lamp" gives "Started2" and "Lamp Started".
		/// </summary>
		public static EventOutPortDescriptor CreateStartedPortDescriptor(int index, string name)
		{
			string identifier = CreateStartedPortDescriptorIdentifier(index);
			string displayName = name + " Started";
			
			return new EventOutPortDescriptor(identifier, displayName, null);
		}
		
		/// <summary>
		/// Creates a hidden boolean property, on by default, keyed as "StartedEnabled" plus the
		/// index.
		/// </summary>
		public static BoolBlockPropertyDescriptor CreateStartedEndabledPropertyDescriptor(int index)
		{
			string identifier = CreateStartedEnabledPropertyDescriptorIdentifier(index);
			string displayName = "Input " + index + " Started Enabled";
			
			var descriptor = new BoolBlockPropertyDescriptor(identifier, displayName, true);
			descriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
			
			return descriptor;
		}
	}
}
