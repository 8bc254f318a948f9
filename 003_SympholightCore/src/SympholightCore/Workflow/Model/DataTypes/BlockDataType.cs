/*
 * Abstract base for the value types that workflow blocks exchange: each instance carries a name,
 * the CLR types used for values at design time and at run time, and a numeric flag. Conversion
 * takes the same path in both phases. The public Convert method returns null for null input.
 * Otherwise it asks the matching CanConvert method, which accepts an exact type match or defers to
 * the subclass check. If that fails it throws InvalidOperationException, and only then does it
 * call the subclass conversion. Subclasses also act as factories for the design-time and runtime
 * port and property objects of a block.
 */
namespace SympholightCore.Workflow.Model.DataTypes
{
    using System;
    using Torverex.Base.Data.Serialization;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.Descriptors;

    public abstract class BlockDataType
    {
        private readonly bool isNumericType;
        private readonly string name;
        private readonly Type designTimeValueType;
        private readonly Type runtimeValueType;

        protected BlockDataType(string name, Type designTimeValueType, Type runtimeValueType, bool isNumericType)
        {
            this.name = name;
            this.designTimeValueType = designTimeValueType;
            this.runtimeValueType = runtimeValueType;
            this.isNumericType = isNumericType;
        }

        public bool IsNumericType
        {
            get
            {
                return isNumericType;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public Type DesignTimeValueType
        {
            get
            {
                return designTimeValueType;
            }
        }

        public Type RuntimeValueType
        {
            get
            {
                return runtimeValueType;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public abstract DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description);

        public abstract DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description);

        /// <summary>
        /// Exact equality wins before the subclass hook runs: with DesignTimeValueType double and
        /// from typeof(double) this returns true without calling CheckCanConvertDesignTime. Derived
        /// or interface types are matched only by the hook.
        /// </summary>
        public bool CanConvertDesignTime(Type from)
        {
            return DesignTimeValueType == @from || CheckCanConvertDesignTime(from);
        }

        public bool CanConvertRuntime(Type from)
        {
            return RuntimeValueType == @from || CheckCanConvertRuntime(from);
        }

        /// <summary>
        /// The check uses the runtime type of from, but the message is formatted with the static
        /// type argument, so a string passed as object reports object. A value already of the
        /// target type still goes through DoConvertDesignTime. When TOtherType is a non-nullable
        /// value type, the null test is always true.
        /// </summary>
        public object ConvertDesignTime<TOtherType>(TOtherType from)
        {
            if (from != null)
            {
                if (!CanConvertDesignTime(from.GetType()))
                {
                    throw new InvalidOperationException(string.Format(A.h.amm(10172), typeof(TOtherType), DesignTimeValueType));
                }

                return DoConvertDesignTime(from);
            }

            return null;
        }

        /// <summary>
        /// Follows the same steps as ConvertDesignTime, checked against RuntimeValueType: null in
        /// gives null out, and a rejected type throws before any conversion is attempted.
        /// </summary>
        public object ConvertRuntime<TOtherType>(TOtherType from)
        {
            if (from != null)
            {
                if (!CanConvertRuntime(from.GetType()))
                {
                    throw new InvalidOperationException(string.Format(A.h.amm(10172), typeof(TOtherType), RuntimeValueType));
                }

                return DoConvertRuntime(from);
            }

            return null;
        }

        public abstract string GetTextValueFromPort(RuntimePort port);

        protected abstract bool CheckCanConvertDesignTime(Type from);

        protected abstract bool CheckCanConvertRuntime(Type from);

        protected abstract object DoConvertDesignTime<TOtherType>(TOtherType from);

        protected abstract object DoConvertRuntime<TOtherType>(TOtherType from);

        /// <summary>
        /// In the subclasses these overloads build a RuntimeDataPort or runtime property for a
        /// block, casting the descriptor to their own concrete descriptor type.
        /// </summary>
        internal abstract RuntimePort __n1f18d650d205d71d934c3646(RuntimeBlock block, PortDescriptor descriptor);

        internal abstract RuntimeBlockProperty __n1f18d650d205d71d934c3646(RuntimeBlock block, BlockPropertyDescriptor descriptor);

        /// <summary>
        /// In the subclasses this rebuilds the descriptor as their own descriptor type with a
        /// literal value argument and a rewritten DataTypes set.
        /// </summary>
        internal abstract BlockPropertyDescriptor __n4d7b3ef7300acf70c892d832(BlockPropertyDescriptor descriptor);

        internal abstract void __nbd4fc42a21f1f860a1030e6e(DesignTimeBlockProperty designTimeProperty, RuntimeBlockProperty runtimeProperty, object value);
    }
}
