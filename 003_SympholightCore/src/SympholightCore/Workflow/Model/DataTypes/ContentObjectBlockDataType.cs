/*
 * Adapts content objects to the workflow block data-type contract, pairing a design-time object
 * with its runtime counterpart, for block properties only. Values travel as text by their ID. The
 * GetTextValue methods write the ID, and the Parse methods turn it back into an object by looking
 * it up in the design-time or runtime content store held on SympholightWorkflow. Those stores must
 * be initialized before properties are created, parsed or assigned. Creating a port always throws,
 * and no other type converts into this one.
 */
using System;
using Torverex.Base.Data.Serialization;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes {
	/// <summary Text="true">
	/// Describes a content object block data type.
	/// </summary>
	public sealed class ContentObjectBlockDataType : BlockDataType<DesignTimeContentObject, RuntimeContentObject> {
		/// <summary>
		/// Content class fixed at construction. It may be null, in which case the type identifier
		/// falls back to the generic content name.
		/// </summary>
		private readonly ContentClass _class;

		/// <summary>
		/// The base identifier is the content class's identifier, so each content class yields its
		/// own data type. With a null class the fixed name is used instead.
		/// </summary>
		internal ContentObjectBlockDataType(ContentClass contentClass)
			: base(contentClass != null ? contentClass.Identifier : "SympholightCore.Content", false) {
			_class = contentClass;
		}

		/// <summary>
		/// The content class of content objects this data types represents.
		/// </summary>
		public ContentClass ContentClass {
			get { return _class; }
		}

		/// <summary Ignore="true" />
		public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description) {
			// Content objects are only allowed as block properties, so any attempt to expose one
			// through a port fails here.
			throw new InvalidOperationException("Content objects can't be used for port values.");
		}

		/// <summary Ignore="true" />
		public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description) {
			// The design-time property is built around the design-time content store, so without
			// that store no property can be created.
			if (SympholightWorkflow.DesignTimeContent == null) {
				throw new InvalidOperationException("Can't create content object design-time values, content is not initialized.");
			}
			// This is a direct cast, so a descriptor of another kind throws InvalidCastException
			// rather than producing null.
			var casted = (ContentObjectBlockPropertyDescriptor)description;
			return new ContentObjectDesignTimeBlockProperty(SympholightWorkflow.DesignTimeContent, casted, owner);
		}

		/// <summary Ignore="true" />
		public override string GetTextValueForDesignTime(DesignTimeContentObject value) {
			if (value == null) {
				return null;
			}
			// The ID string is the form the matching Parse method expects, so a value written here
			// can be looked up again.
			return value.ID.ToString();
		}

		/// <summary Ignore="true" />
		public override string GetTextValueForRuntime(RuntimeContentObject value) {
			if (value == null) {
				return null;
			}
			return value.ID.ToString();
		}

		/// <summary Ignore="true" />
		public override bool ParseTextValueForDesignTime(string textValue, DesignTimeContentObject fallbackValue, out DesignTimeContentObject value) {
			// value starts as the fallback, so every failing path and the empty-text path hand it
			// back unchanged.
			value = fallbackValue;
			if (SympholightWorkflow.DesignTimeContent == null) {
				return false;
			}
			// Empty text means no object and counts as success, leaving the fallback in place.
			if (string.IsNullOrEmpty(textValue)) {
				return true;
			}

			Guid id;
			if (Guid.TryParse(textValue, out id)) {
				var item = SympholightWorkflow.DesignTimeContent.Find(id);
				if (item != null) {
					value = item;
					return true;
				}
				// A well-formed ID with no matching object is a failure and returns the fallback.
				// Text that is not a GUID fails the same way below.
				return false;
			}
			return false;
		}

		/// <summary Ignore="true" />
		public override bool ParseTextValueForRuntime(string textValue, RuntimeContentObject fallbackValue, out RuntimeContentObject value) {
			value = fallbackValue;
			if (SympholightWorkflow.RuntimeContent == null) {
				return false;
			}
			if (string.IsNullOrEmpty(textValue)) {
				return true;
			}

			Guid id;
			if (Guid.TryParse(textValue, out id)) {
				var item = SympholightWorkflow.RuntimeContent.GetInstance(id, true);
				if (item != null) {
					value = item;
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary Ignore="true" />
		protected override void AssignDesignTimePropertyValueToRuntime(DesignTimeContentObject designTimeValue, RuntimeBlockProperty<RuntimeContentObject> target, object securityToken) {
			// A null design-time value clears the runtime property without touching the runtime
			// store.
			if (designTimeValue == null) {
				target.UpdatePropertyFromOwner(securityToken, null);
				return;
			}
			if (SympholightWorkflow.RuntimeContent == null) {
				throw new InvalidOperationException("Can't create content object design-time values, content is not initialized.");
			}
			// Obtains the runtime object for the design-time one. The local reference is passed to
			// SafeRelease only after the target has received it.
			var value = SympholightWorkflow.RuntimeContent.EnforceInstance(designTimeValue);
			target.UpdatePropertyFromOwner(securityToken, value);
			RuntimeContentObject.SafeRelease(value);
		}

		/// <summary Ignore="true" />
		protected override bool CheckCanConvertDesignTime(Type from) {
			// No source type is reported as convertible, and both DoConvert methods below throw.
			return false;
		}

		/// <summary Ignore="true" />
		protected override bool CheckCanConvertRuntime(Type from) {
			return false;
		}

		/// <summary Ignore="true" />
		protected override object DoConvertDesignTime<TOtherType>(TOtherType from) {
			throw new InvalidOperationException();
		}

		/// <summary Ignore="true" />
		protected override object DoConvertRuntime<TOtherType>(TOtherType from) {
			throw new InvalidOperationException();
		}

		/// <summary Ignore="true" />
		internal override RuntimePort CreateDesignTimeInstance(RuntimeBlock owner, PortDescriptor description) {
			throw new InvalidOperationException("Content objects can't be used for port values.");
		}

		/// <summary Ignore="true" />
		internal override RuntimeBlockProperty CreateDesignTimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (ContentObjectBlockPropertyDescriptor)description;
			return new ContentObjectBlockProperty(owner, casted);
		}

		/// <summary Ignore="true" />
		internal override BlockPropertyDescriptor CreateAlternateDesignTimeBlockPropertyDescriptor(BlockPropertyDescriptor descriptor) {
			// Only a content-object descriptor of this same content class is accepted. It is
			// returned as is rather than copied.
			var casted = descriptor as ContentObjectBlockPropertyDescriptor;
			if (!(descriptor is ContentObjectBlockPropertyDescriptor)) {
				throw new InvalidOperationException("Can't create content object property descriptor from other property descriptor.");
			}
			if (casted.Type.ContentClass != ContentClass) {
				throw new InvalidOperationException("Can't create content object property descriptor from other content class.");
			}
			return descriptor;
		}
	}
}
