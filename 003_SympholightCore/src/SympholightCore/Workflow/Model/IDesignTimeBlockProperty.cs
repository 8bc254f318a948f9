using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Represents a property of a <see cref="IDesignTimeBlock"/> that can be changed in the designer.
    /// </summary>
    public interface IDesignTimeBlockProperty
    {
        string Identifier { get; }
        BlockPropertyDescriptor Descriptor { get; }

        /// <summary>
        /// Tells whether the designer lets the user change the property.
        /// </summary>
        bool Editable { get; }

        /// <summary>
        /// When true, nothing can set this property.
        /// </summary>
        bool HasNoSetters { get; }

        /// <summary>
        /// Gets the value of the property.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Gets the persistent value of the property.
        /// </summary>
        /// <remarks>Use this property to get the persist ready representation of the value.</remarks>
        object PersistentValue { get; }
    }
}
