using System;
using System.ComponentModel;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{
	/// <summary>
	/// Converts content model property descriptions into workflow block properties and ports.
	/// </summary>
	public static class ContentModelDescriptorConverter
	{
		/// <summary>
		/// Create a BlockPropertyDescriptor based on a ContentObjectPropertyDescriptor.
		/// </summary>
		/// <param name="source">Source descriptor</param>
		/// <param name="access">Access right of the property</param>
		/// <param name="category">Category of the property</param>
		/// <param name="identifier">Identifier used for the property</param>
		/// <returns>Description of the property</returns>
		public static BlockPropertyDescriptor CreateWorkflowBlockPropertyDescriptor(
			this ContentObjectPropertyDescriptor source,
			WorkflowPropertyAccess access,
			string category,
			string identifier = null)
		{
			// The caller's identifier takes precedence, so every picked property can share one
			// fixed value identifier.
			var d = CreateWorkflowBlockPropertyDescriptor(
					 source,
					 source.Type,
					 identifier ?? source.Identifier,
					 source.DisplayName,
					 access,
					 source.Description,
					 category
				);

			if (d != null)
			{
				// Check for attribute ContentObjectPropertyValueRangeAttribute
				var valueRange = source.GetAttribute(ContentObjectPropertyValueRangeAttribute.AttributeID) 
						as ContentObjectPropertyValueRangeAttribute;
				if (valueRange != null)
				{
					// The content model's range is copied, so the block property enforces the same
					// min and max.
					d.AddAttributes(new BlockPropertyValueRangeAttribute(valueRange.Min, valueRange.Max));
				}
			}

			return d;
		}

		/// <summary>
		/// Create a BlockPropertyDescriptor based on a ContentObjectPropertyType.
		/// </summary>
		/// <param name="type">Type of the property</param>
		/// <param name="identifier">Identifier used for the property</param>
		/// <param name="displayName">Display name of the property</param>
		/// <param name="access">Access right of the property</param>
		/// <param name="description">Description of the property</param>
		/// <param name="category">Category of the property</param>
		/// <returns>Description of the property</returns>
		public static BlockPropertyDescriptor CreateWorkflowBlockPropertyDescriptor(
			this ContentObjectPropertyType type,
			string identifier,
			string displayName,
			WorkflowPropertyAccess access,
			string description,
			string category)
		{
			return CreateWorkflowBlockPropertyDescriptor(null, type, identifier, displayName, access, description, category);
		}

		/// <summary>
		/// Create a DataPortDescriptor based on a ContentObjectPropertyDescriptor.
		/// </summary>
		/// <param name="source">Source descriptor</param>
		/// <param name="direction">Direction of the desired port.</param>
		/// <param name="allowedPortModes">Allowed mode for the port</param>
		/// <param name="category">Category of the property</param>
		/// <param name="identifier">Identifier used for the property</param>
		/// <returns>Description of the port</returns>
		public static DataPortDescriptor CreateWorkflowPortDescriptor(
			this ContentObjectPropertyDescriptor source,
			PortDirection direction,
			AllowedPortModes allowedPortModes,
			string category,
			string identifier = null)
		{
			return source.Type.CreateWorkflowPortDescriptor(
				(identifier ?? source.Identifier),
				source.DisplayName,
				direction,
				allowedPortModes,
				category
			);
		}

		/// <summary>
		/// Create a DataPortDescriptor based on a ContentObjectPropertyType.
		/// </summary>
		/// <param name="type">Type of the property</param>
		/// <param name="identifier">Identifier used for the port</param>
		/// <param name="displayName">Display name of the port</param>
		/// <param name="direction">Direction of the desired port.</param>
		/// <param name="allowedPortModes">Allowed mode for the port</param>
		/// <param name="category">Category of the property</param>
		/// <returns>Description of the port</returns>
		public static DataPortDescriptor CreateWorkflowPortDescriptor(
			this ContentObjectPropertyType type,
			string identifier,
			string displayName,
			PortDirection direction,
			AllowedPortModes allowedPortModes,
			string category)
		{

			// Angle and float map to double ports; byte, int, long and enums map to Int64 ports.
			if (type == AngleProperty.Type || type == DoubleProperty.Type)
			{
				return new DoublePortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
			}

			if (type == BoolProperty.Type)
			{
				return new BoolPortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
			}
			if (type == ByteProperty.Type)
			{
				return new Int64PortDescriptor (identifier, displayName, direction, allowedPortModes, category, 1, 1);
			}
			if (type == FloatProperty.Type)
			{
				return new DoublePortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
			}
			if (type == IntProperty.Type)
			{
				return new Int64PortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
			}
			if (type == LongProperty.Type)
			{
				return new Int64PortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
			}
			if (type == StringProperty.Type)
			{
				return new StringPortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
			}
			else if (type.GetType().IsGenericType)
			{
				// An enum-typed property type is recognized by its first generic argument.
				var genericType = type.GetType().GetGenericArguments().First();
				if (genericType.IsEnum)
				{
					return new Int64PortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
				}
			}

			// Unmatched types fall back to an object port, so this overload never returns null.
			return new ObjectPortDescriptor(identifier, displayName, direction, allowedPortModes, category, 1, 1);
		}

		/// <summary>
		/// Static method to create a new BlockDescriptor from type
		/// </summary>
		/// <param name="source">Source descriptor to get the default value if any.</param>
		/// <param name="type">Type of the property</param>
		/// <param name="identifier">Identifier used for the property</param>
		/// <param name="displayName">Display name of the property</param>
		/// <param name="access">Access right of the property</param>
		/// <param name="description">Description of the property</param>
		/// <param name="category">Category of the property</param>
		/// <returns>A new BlockDescriptor</returns>
		private static BlockPropertyDescriptor CreateWorkflowBlockPropertyDescriptor(ContentObjectPropertyDescriptor source, ContentObjectPropertyType type,
							string identifier, string displayName, WorkflowPropertyAccess access, string description, string category)
		{
			if (type == AngleProperty.Type || type == DoubleProperty.Type)
			{
				// The cast assumes a double or angle descriptor is generic over double and throws
				// otherwise.
				var defaultValue = source != null ? ((ContentObjectPropertyDescriptor<double, double>)source).InitialValue : 0;
				return new DoubleBlockPropertyDescriptor(identifier, displayName, defaultValue, access, description, category);
			}
			if (type == BoolProperty.Type)
			{
				var defaultValue = source != null ? ((ContentObjectPropertyDescriptor<bool, bool>)source).InitialValue: false;
				return new BoolBlockPropertyDescriptor(identifier, displayName, defaultValue, access, description, category);
			}
			if (type == ByteProperty.Type)
			{
				var defaultValue = source != null ? ((ContentObjectPropertyDescriptor<byte, byte>)source).InitialValue : (byte)0;
				return new Int64BlockPropertyDescriptor( identifier, displayName, defaultValue, access, description, category);
			}
			if (type == FloatProperty.Type)
			{
				var defaultValue = source != null ? ((ContentObjectPropertyDescriptor<float, float>)source).InitialValue : (float)0;
				return new DoubleBlockPropertyDescriptor(identifier, displayName, defaultValue, access, description, category);
			}
			if (type == IntProperty.Type)
			{
				var defaultValue = source != null ? ((ContentObjectPropertyDescriptor<int, int>)source).InitialValue : 0;
				return new Int64BlockPropertyDescriptor(identifier, displayName, defaultValue, access, description, category);
			}
			if (type == LongProperty.Type)
			{
				var defaultValue = source != null ? ((ContentObjectPropertyDescriptor<long, long>)source).InitialValue : 0;
				return new Int64BlockPropertyDescriptor(identifier, displayName, defaultValue, access, description, category);
			}
			if (type == StringProperty.Type)
			{
				var defaultValue = source != null ? ((ContentObjectPropertyDescriptor<string, string>)source).InitialValue : null;
				return new StringBlockPropertyDescriptor(identifier, displayName, defaultValue, access, description, category);
			}
			else if (type.GetType().IsGenericType)
			{
				var genericType = type.GetType().GetGenericArguments().First();
				if (genericType.IsEnum)
				{
					var propertyType = typeof(EnumBlockPropertyDescriptor<>).GetGenericTypeDefinition().MakeGenericType(genericType);
					// With no source, the default is the enum's zero value, which
					// Activator.CreateInstance returns for value types.
					var defaultValue = source != null ? source.GetType().GetProperty("InitialValue")?.GetValue(source) : Activator.CreateInstance(genericType);
					return (BlockPropertyDescriptor)Activator.CreateInstance(propertyType, identifier, displayName, defaultValue, access, description, category);
				}
			}
			// Unsupported types return null; callers treat a property as usable when it has a port
			// or a block property.
			return null;
		}
	}
}
