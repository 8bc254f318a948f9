using System;
using System.Globalization;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls
{
	/// <summary>
	/// The property type of a color picker's mapping (ColorActionObject): the file holds the ID of
	/// the mapped object, which is looked up once the whole content is read.
	/// </summary>
	public class ColorActionObjectProperty : ContentObjectPropertyType<ColorActionObject, ColorActionObject>
	{
		public static readonly ColorActionObjectProperty Type = new ColorActionObjectProperty();

		private ColorActionObjectProperty() : base("ColorActionObject")
		{
		}

		public override ColorActionObject ToRuntimeValue(ColorActionObject value, RuntimeContent content)
		{
			return value;
		}

		public override bool SaveValue(ColorActionObject value, IPersistentContentObjectProperty target)
		{
			target.Value = value?.Spec == null ? null : value.Spec.ID.ToString("D", CultureInfo.InvariantCulture);
			return true;
		}

		public override bool LoadValue(IPersistentContentObjectProperty source, out ColorActionObject value, out bool pending)
		{
			value = null;
			pending = !string.IsNullOrEmpty(source.Value);
			return !pending || Guid.TryParse(source.Value, out _);
		}

		public override bool ResolveValue(IPersistentContentObjectProperty source, DesignTimeContent content, out ColorActionObject value)
		{
			value = null;
			if (string.IsNullOrEmpty(source.Value))
			{
				return true;
			}
			Guid id;
			if (!Guid.TryParse(source.Value, out id) || content.Find(id) == null)
			{
				return false;
			}
			value = new ColorActionObject(content.Find(id));
			return true;
		}

		/// <summary>
		/// The mapped object is held like an object reference, so it stays while a picker maps it.
		/// </summary>
		internal override void OnValueReplaced(ColorActionObject oldValue, ColorActionObject newValue)
		{
			newValue?.Spec?.AddReference();
			oldValue?.Spec?.Release();
		}

		public override bool AreEqual(ColorActionObject left, ColorActionObject right)
		{
			return left?.Spec == right?.Spec;
		}
	}
}
