/*
 * Describes one enumeration type T for workflow blocks, using T's simple name as identifier and
 * EnumSerializer<T> for storage. Each closed generic type gets its own Instance, built when the
 * type is first used. It creates ports and properties from enum descriptors, rejects all value
 * conversion, and ConvertToPropertyCapableDataType rebuilds a descriptor as an
 * EnumBlockPropertyDescriptor<T> starting at default(T).
 */
using Torverex.Base;
using Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SympholightCore.Content.Workflow
{
    /// <summary>
    /// The data type that represents an enumeration.
    /// </summary>
    internal sealed class EnumDataType<T>
        : ValueDataTypeDescriptorBase<T>
        where T : struct, IConvertible
    {
        /// <summary>
        /// The struct and IConvertible constraints also allow non-enum types such as int, so the
        /// enum check happens here at run time.
        /// </summary>
        private EnumDataType()
            : base(typeof(T).Name, false, Torverex.Base.Data.Serialization.EnumSerializer<T>.Instance)
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(Strings.TypeParameterMustBeAnEnumeration);
            }
        }

        /// <summary>
        /// Built by the static initializer, so a non-enum T surfaces the ArgumentException wrapped
        /// in a TypeInitializationException on first use.
        /// </summary>
        public static EnumDataType<T> Instance = new EnumDataType<T>();


        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ContentObjectDesignTimeBlockPort((DataPortDescriptor)description, owner);
        }

        /// <summary>
        /// The descriptor must be EnumBlockPropertyDescriptor&lt;T&gt;, otherwise the cast throws.
        /// </summary>
        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            EnumBlockPropertyDescriptor<T> enumBlockPropertyDescriptor = (EnumBlockPropertyDescriptor<T>)description;
            return new EnumDesignTimeBlockProperty<T>(enumBlockPropertyDescriptor, owner, enumBlockPropertyDescriptor.InitialValue);
        }

        /// <summary>
        /// No conversion into the enum is offered; ConvertFromObjectInternal throws if it is
        /// reached.
        /// </summary>
        protected override bool CanConvertFromObjectInternal(Type type)
        {
            return false;
        }

        protected override T ConvertFromObjectInternal<V>(V value)
        {
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] allAttributes)
        {
            return new RuntimeDataPort<T>(owner, (DataPortDescriptor)description, this, allAttributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            EnumBlockPropertyDescriptor<T> enumBlockPropertyDescriptor = (EnumBlockPropertyDescriptor<T>)description;
            return new EnumRuntimeBlockProperty<T>(owner, enumBlockPropertyDescriptor, enumBlockPropertyDescriptor.InitialValue);
        }

        /// <summary>
        /// Replaces this type's shared instance with the source's own type in a copied data type
        /// set. The initial value is default(T), the zero value, even when the enumeration has no
        /// member with value zero; unlike the numeric types no range clamping is applied. Source
        /// attributes are copied over.
        /// </summary>
        public override BlockPropertyDescriptor ConvertToPropertyCapableDataType(BlockPropertyDescriptor source)
        {
            HashSet<IBlockDataType> newDataTypes = source.DataTypes != null ? new HashSet<IBlockDataType>(source.DataTypes) : new HashSet<IBlockDataType>();
            newDataTypes.Remove(EnumDataType<T>.Instance);
            newDataTypes.Add(source.Type);

            EnumBlockPropertyDescriptor<T> newDesc = new EnumBlockPropertyDescriptor<T>(source.Identifier,
                                                                                        source.DisplayName,
                                                                                        default(T),
                                                                                        source.Access,
                                                                                        source.Description,
                                                                                        source.Category,
                                                                                        newDataTypes.ToArray());
            newDesc.SetAttributes(source.GetAttributes());
            return newDesc;
        }
    }
}
