/*
 * Concrete form of DesignTimeBlockProperty<T> for T derived from ValueDescriptionPair; its
 * constructor passes the descriptor, owning block and initial value straight to the base class and
 * adds nothing.
 */
using Torverex.Base.Data;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.Descriptors;


namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Basic implementation of <see cref="DesignTimeBlockProperty{T}"/>.
    /// </summary>
    internal class BasicDesignTimeBlockProperty<T> : DesignTimeBlockProperty<T>
        where T : Torverex.Base.Data.ValueDescriptionPair
    {
        public BasicDesignTimeBlockProperty(BlockPropertyDescriptor descriptor, IDesignTimeBlock owner, T initialValue)
            : base(descriptor, owner, initialValue)
        {
        }
    }
}
