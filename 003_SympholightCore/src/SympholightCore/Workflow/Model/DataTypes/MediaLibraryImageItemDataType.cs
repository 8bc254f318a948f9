/*
 * Supplies the singleton data type for media library image items, usable on data ports and as
 * block properties at design time and at runtime. Serialization comes from
 * MediaLibraryImageItemSerializer, which is passed to the base constructor. CheckCanConvert
 * accepts no source type. The alternate descriptor path turns any property descriptor into an
 * image-item descriptor that keeps its metadata.
 */
using System;
using System.Linq;
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes {
	/// <summary Text="true">
	/// Describes the media library image item data type.
	/// </summary>
	public sealed class MediaLibraryImageItemDataType : ValueTypeBlockDataType<MediaLibraryImageItem> {
		/// <summary>
		/// Private, so Instance is the only object of this type.
		/// </summary>
		private MediaLibraryImageItemDataType()
			: base(
				"SympholightCore.MediaLibraryImageItem",
				false,
				MediaLibraryImageItemSerializer.Instance) { }

		/// <summary Text="true">
		/// The unique, singleton Instance of this data type.
		/// </summary>
		public static MediaLibraryImageItemDataType Instance = new MediaLibraryImageItemDataType();

		/// <summary Ignore="true" />
		public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description) {
			return new DesignTimeDataPort<MediaLibraryImageItem>((DataPortDescriptor)description, owner);
		}

		/// <summary Ignore="true" />
		public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<MediaLibraryImageItem>)description;
			// Both property factories seed the new property with the descriptor's initial value.
			return new MediaLibraryImageItemDesignTimeBlockProperty(casted, owner, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override RuntimePort CreateDesignTimeInstance(RuntimeBlock owner, PortDescriptor description) {
			return new RuntimeDataPort<MediaLibraryImageItem>(owner, (DataPortDescriptor)description, this);
		}

		/// <summary Ignore="true" />
		internal override RuntimeBlockProperty CreateDesignTimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<MediaLibraryImageItem>)description;
			return new MediaLibraryImageItemRuntimeBlockProperty(owner, casted, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override BlockPropertyDescriptor CreateAlternateDesignTimeBlockPropertyDescriptor(BlockPropertyDescriptor descriptor) {
			// Accepted types are the descriptor's list, or an empty set when it has none, minus
			// this type, plus the descriptor's own type. For a descriptor of type X listing {image
			// item, Y}, the result is {X, Y}.
			var dataTypes = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
			dataTypes.Remove(MediaLibraryImageItemDataType.Instance);
			dataTypes.Add(descriptor.Type);
			// The initial value is null rather than copied from the original descriptor.
			return new MediaLibraryImageItemBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, null, descriptor.Access,
				descriptor.Description, descriptor.Category, dataTypes.ToArray());
		}

		/// <summary Ignore="true" />
		protected override bool CheckCanConvert(Type from) {
			// No source type is reported as convertible.
			return false;
		}

		/// <summary Ignore="true" />
		protected override MediaLibraryImageItem DoConvert<TOtherType>(TOtherType other) {
			// The as cast yields the item when other already is a MediaLibraryImageItem, and null
			// for any other value, including value types.
			return other as MediaLibraryImageItem;
		}
	}
}
