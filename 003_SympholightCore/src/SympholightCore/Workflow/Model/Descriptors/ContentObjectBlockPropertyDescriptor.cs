using System;
using Torverex.Content.Model;
using SympholightCore.Content.Workflow;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Base.Data.Serialization;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Describes the definition of a content object block property.
	/// </summary>
	internal sealed class ContentObjectBlockPropertyDescriptor : BlockPropertyDescriptor<DesignTimeContentObject, RuntimeContentObject> {
		/// <summary>
		/// Kept alongside the base so callers get the content object type without a cast; the base
		/// receives the same instance.
		/// </summary>
		private readonly ContentObjectDataType _type;

		/// <summary>
		/// Creates a new content object block property descriptor.
		/// </summary>
		public ContentObjectBlockPropertyDescriptor(string identifier, string displayName, ContentObjectDataType type, WorkflowPropertyAccess access, string description, string category)
			: base(identifier, displayName, type, null, access, description, category, new IBlockDataType[0]) {
			_type = type;
		}

		/// <summary>
		/// The content object data type this property references.
		/// </summary>
		public ContentObjectDataType Type {
			get { return _type; }
		}
	}
}
