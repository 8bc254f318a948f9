/*
 * Describes the media-library image item type. It creates design-time and runtime ports and
 * properties for MediaLibraryImageItem values and rebuilds a descriptor for it with a null
 * default. CheckCanConvert reports no source type as convertible, and DoConvert only passes
 * through values that already are MediaLibraryImageItem instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content;
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Data;
namespace A
{
    internal sealed class MediaLibraryImageItemBlockDataType : ValueTypeBlockDataType<MediaLibraryImageItem>
    {
        private MediaLibraryImageItemBlockDataType() : base(OPS.K(11906), false, Torverex.Content.MediaLibrary.MediaLibraryImageItemSerializer.Instance)
        {
        }

        public static MediaLibraryImageItemBlockDataType Instance = new MediaLibraryImageItemBlockDataType();
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<MediaLibraryImageItem, MediaLibraryImageItem> typedDescription = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<MediaLibraryImageItem, MediaLibraryImageItem>)description;
            // Throws InvalidCastException unless both type arguments of the descriptor are
            // MediaLibraryImageItem; the initial value goes to XNM unchanged.
            return new XNM(typedDescription, owner, typedDescription.InitialValue);
        }

        /// <summary>
        /// Builds a typed runtime data port bound to this data type and the given attributes.
        /// </summary>
        public override RuntimePort M(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<MediaLibraryImageItem>(block, (DataPortDescriptor)descriptor, this, attributes);
        }

        /// <summary>
        /// Casts to the typed descriptor, which throws InvalidCastException on a mismatch, then
        /// passes the descriptor's initial value to HEM.
        /// </summary>
        public override RuntimeBlockProperty M(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var typedDescriptor = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<MediaLibraryImageItem, MediaLibraryImageItem>)descriptor;
            return new HEM(block, typedDescriptor, typedDescriptor.InitialValue);
        }

        public override BlockPropertyDescriptor S(BlockPropertyDescriptor description)
        {
            // The descriptor's own Type replaces this type in the allowed list; a null DataTypes
            // starts an empty set.
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            // The converted property has no default image: its initial value is null.
            var result = new MediaLibraryImageItemBlockPropertyDescriptor(description.Identifier, description.DisplayName, null, description.Access, description.Description, description.Category, dataTypes.ToArray());
            result.M(description.GetAttributes());
            return result;
        }
        protected override bool CheckCanConvert(Type type)
        {
            return false;
        }

        protected override MediaLibraryImageItem DoConvert<TValue>(TValue value)
        {
            // The as cast yields null for any value that is not a MediaLibraryImageItem, boxed
            // value types included, instead of throwing.
            return (object)value as MediaLibraryImageItem;
        }
    } // class
} // ns
