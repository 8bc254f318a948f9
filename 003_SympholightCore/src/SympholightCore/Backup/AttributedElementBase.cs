/*
 * Base for elements that own a set of named attributes. RegisterAttribute asks the Autofac scope
 * for an accessor of the wanted type, initializes it and stores it under its name. Attributes
 * exposes a read-only live view of that store, and Dispose disposes every registered accessor.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SympholightCore.Backup
{
    public abstract class AttributedElementBase : IAttributedElement, IDisposable
    {
        private readonly ILifetimeScope lifetimeScope;

        private readonly Dictionary<string, IAttributeAccessor> attributes;

        private bool disposed;

        private readonly IReadOnlyDictionary<string, IAttributeAccessor> readOnlyAttributes;

        protected AttributedElementBase(ILifetimeScope scope)
        {
            lifetimeScope = scope;
            attributes = new Dictionary<string, IAttributeAccessor>();
            // The wrapper is a view over the same dictionary, not a copy, so attributes registered
            // later also appear through Attributes.
            readOnlyAttributes = new ReadOnlyDictionary<string, IAttributeAccessor>(attributes);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Accessors are disposed only on the explicit Dispose path; the disposed flag
                    // keeps a second call from disposing them again.
                    foreach (KeyValuePair<string, IAttributeAccessor> item in attributes)
                    {
                        item.Value.Dispose();
                    }
                }
                disposed = true;
            }
        }

        public IReadOnlyDictionary<string, IAttributeAccessor> Attributes => readOnlyAttributes;

        protected IAttributeAccessor<T> RegisterAttribute<T>(string name, T initalValue, bool readOnly = false)
        {
            // The container supplies the accessor, so how its instances are shared follows the
            // scope's registrations.
            IAttributeAccessor<T> attributeAccessor = lifetimeScope.Resolve<IAttributeAccessor<T>>();
            attributeAccessor.Initialize(name, initalValue, readOnly);
            // Dictionary.Add throws on a duplicate name, and the accessor has already been
            // resolved and initialized by then, so it is not stored or returned.
            attributes.Add(name, attributeAccessor);
            return attributeAccessor;
        }
    }
}
