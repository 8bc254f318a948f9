/*
 * Keeps a registry of Action Pad view-model factories keyed by content type identifier and builds
 * controls from it. Register fills the registry. Both Create overloads find a factory by tag and
 * get a design-time object, new or existing. They then pair a view model from the factory with a
 * runtime instance from the RuntimeContent. IsActionPadControl and GetContentObjectType query the
 * same registry, and Dispose empties it.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.ViewModel;
using Torverex.Content.Model;
using Sympholight.ActionPad.Controls;
using Sympholight.Commands;
using SympholightCore.ActionPad;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Sympholight.ActionPad
{
    public sealed class ApFactoryManager : IDisposable
    {
        private readonly Dictionary<String, ApViewModelFactory> _factories = new Dictionary<String, ApViewModelFactory>();
        private Boolean _disposed;

        public ApFactoryManager()
        {
        }

        public void Dispose()
        {
            // Repeated calls do nothing; factories are only removed from the dictionary, not
            // disposed.
            if (!_disposed)
            {
                _disposed = true;
                _factories.Clear();
            }
        }

        public void Register(ApViewModelFactory factory)
        {
            // A factory whose identifier is already present replaces the earlier one instead of
            // throwing.
            _factories[factory.Type.Identifier] = factory;
        }

        public Boolean IsActionPadControl(DesignTimeContentObject designTimeContentObject)
        {
            foreach (ApViewModelFactory entry in _factories.Values)
            {
                if (entry.Type == designTimeContentObject.Type)
                {
                    return true;
                }
            }

            // An object of an unregistered type still counts if it has a parent-id property; only
            // the property's presence is checked, not its value.
            if (designTimeContentObject.GetProperty(ApBasic.PropertyParentId) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create a new instance of a Control based on its tag.
        /// </summary>
        /// <param name="tag">Type of the Control.</param>
        /// <param name="owner">The current Runtime.</param>
        /// <param name="designTimeContent">The current DesignTime.</param>
        /// <param name="guid">The id of the new object, or <see cref="Guid.Empty"/> to create a new one.</param>
        /// <param name="apViewModel">The ApViewModel of the Action Pad control</param>
        /// <returns>The new instance that was created or null if type is not found.</returns>
        public ApImpl Create(String tag, RuntimeContent owner, DesignTimeContent designTimeContent, Guid guid, out ApViewModel apViewModel)
        {
            apViewModel = null;

            ApImpl instance = null;

            if (_factories.TryGetValue(tag, out ApViewModelFactory value))
            {
                // Guid.Empty lets the design-time content assign a new id; any other value becomes
                // the object's id.
                DesignTimeContentObject designTimeContentObject = guid == Guid.Empty ? designTimeContent.CreateObject(value.Type) : designTimeContent.CreateObject(value.Type, guid);

                apViewModel = value.CreateInstance(designTimeContentObject);

                // The cast throws InvalidCastException if the runtime instance is not an ApImpl.
                // An unknown tag skips this block, leaving both the result and apViewModel null.
                instance = (ApImpl)(owner.EnforceInstance(designTimeContentObject));
            }
            return instance;
        }

        public ApImpl Create(RuntimeContent owner, DesignTimeContentObject item, out ApViewModel apViewModel)
        {
            apViewModel = null;

            ApImpl ap = null;

            if (_factories.TryGetValue(item.GetPropertyValue(ApBasic.PropertyTag), out ApViewModelFactory factory))
            {
                // The existing object gains a reference before the view model and runtime instance
                // are built on it, whereas the tag overload creates its object itself.
                item.AddReference();
                apViewModel = factory.CreateInstance(item);
                ap = (ApImpl)(owner.EnforceInstance(item));
            }

            return ap;
        }

        public ContentObjectType GetContentObjectType(String typeId)
        {
            return _factories[typeId]?.Type;
        }
    }
}
