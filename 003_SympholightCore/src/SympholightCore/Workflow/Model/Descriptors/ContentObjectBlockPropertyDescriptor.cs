using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Base.Data.Serialization;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Describes the definition of a content object block property.
	/// </summary>
	public sealed class ContentObjectBlockPropertyDescriptor : BlockPropertyDescriptor<DesignTimeContentObject, RuntimeContentObject> {
		/// <summary>
		/// Kept alongside the base so callers get the content object type without a cast; the base
		/// receives the same instance.
		/// </summary>
		private readonly ContentObjectBlockDataType _type;

		/// <summary>
		/// Creates a new content object block property descriptor.
		/// </summary>
		public ContentObjectBlockPropertyDescriptor(string identifier, string displayName, ContentObjectBlockDataType type, WorkflowPropertyAccess access, string description, string category)
			: base(identifier, displayName, type, null, access, description, category, new BlockDataType[0]) {
			_type = type;
		}

		/// <summary>
		/// The content object data type this property references.
		/// </summary>
		public ContentObjectBlockDataType Type {
			get { return _type; }
		}
	}
}
