using System;
using System.ComponentModel;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.Common.Utils;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// A row under another row that edits a ProPhotoColor as a WPF Color, under the name given.
	/// </summary>
	public sealed class ProPhotoColorDataAccessor : PropertyDescriptorDataAccessor
	{
		private readonly string displayName;
		private readonly bool isMergable;

		public ProPhotoColorDataAccessor(IPropertyDataAccessor parent, object target, PropertyDescriptor propertyDescriptor, string displayName, bool isMergable)
			: base(parent, target, propertyDescriptor)
		{
			this.displayName = displayName;
			this.isMergable = isMergable;
		}

		public override string DisplayName => this.displayName;

		public override bool IsMergable => this.isMergable;

		public override Type ValueType => typeof(Color);

		public override object Value
		{
			get
			{
				var color = this.PropertyDescriptor.GetValue(this.Target);
				return color != null ? (object)ProPhotoHelper.ToColor((ProPhotoColor)color) : null;
			}
			set
			{
				// Clearing the colour stores black, as the other colour rows do.
				this.PropertyDescriptor.SetValue(this.Target, value != null ? ProPhotoHelper.FromColor((Color)value) : ProPhotoColors.Black);
			}
		}
	}
}
