/*
 * Named, typed value holder in untyped and generic forms. The generic form hides Value with a
 * T-typed Value and adds Changed.
 */
using System;
using Torverex.Base.Events;

namespace SympholightCore.Backup
{
    /// <summary>
    /// Interface for accessing a memberinfo's attributes.
    /// </summary>
    public interface IAttributeAccessor : IDisposable
    {
        string Name { get; set; }

        object Value { get; set; }

        Type Type { get; }

        bool IsReadonly { get; }
    }

    public interface IAttributeAccessor<T> : IAttributeAccessor
    {
        /// <summary>
        /// Because new hides the object Value, implementers must provide both properties.
        /// </summary>
        new T Value { get; set; }

        void Initialize(string name, T value, bool readOnly = false);

        event AttributeChangedEventHandler<T> Changed;
    }
}
