namespace Torverex.Base.Backup
{
    using System;

    /// <summary>
    /// Provides access to an attribute with unknown type
    /// </summary>
    public interface IAttributeAccessor : IDisposable
    {
        string Name { get; set; }

        object Value { get; set; }

        Type Type { get; }

        bool IsReadonly { get; }
    }

    /// <summary>
    /// Provides access to an attribute of a specified type
    /// </summary>
    /// <typeparam name="T">the type of the attribute</typeparam>
    public interface IAttributeAccessor<T> : IAttributeAccessor, IDisposable
    {
        /// <summary>
        /// Hides the untyped Value of IAttributeAccessor, so code holding the generic interface
        /// reads and writes T without casting.
        /// </summary>
        new T Value { get; set; }

        void Initialize(string name, T value, bool readOnly = false);

        event Base.Events.AttributeChangedEventHandler<T> Changed;
    }
}
