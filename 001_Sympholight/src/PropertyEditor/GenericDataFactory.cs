using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using Sympholight.PropertyEditor.SystemModel;

namespace Sympholight.PropertyEditor
{
    /// <summary> The generic data factory. </summary>
    public class GenericDataFactory : TypeDescriptorFactory
    {
        /// <summary> The property filter. This is a virtual filterable set of text to display on the fly. It's applied as a filter to any properties we retrieve. </summary>
        private readonly GenericPropertyFilter _propertyFilter;

        /// <summary> The refresh needed. </summary>
        private EventHandler _refreshNeeded;

        /// <summary> The factories. </summary>
        private readonly Dictionary<Type, SpecificTypeDataFactory> _factories = new Dictionary<Type, SpecificTypeDataFactory>();

        /// <summary> Initializes a new instance of the <see cref="GenericDataFactory"/> class. </summary>
        /// <param name="propertyFilter"> The property filter. </param>
        public GenericDataFactory(GenericPropertyFilter propertyFilter)
        {
            _propertyFilter = propertyFilter;
        }

        /// <summary> Occurs when refresh needed. </summary>
        public event EventHandler RefreshNeeded
        {
            add
            {
                // Lock-free add: retry until no other thread swapped the delegate between the read
                // and the CompareExchange, so concurrent subscriptions are never lost.
                EventHandler handler = _refreshNeeded;
                EventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _refreshNeeded, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            remove
            {
                // Same compare-and-swap loop as add, so a concurrent add or remove is not
                // overwritten.
                EventHandler handler = _refreshNeeded;
                EventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _refreshNeeded, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }

        /// <summary> Registers the factory. </summary>
        /// <param name="factory"> The factory. </param>
        public void RegisterFactory(SpecificTypeDataFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            // The factory's refresh events are forwarded through this factory's own RefreshNeeded,
            // raised with this factory as sender.
            factory.RefreshNeeded += FactoryRefreshNeeded;

            Type[] types = factory.GetViableTypes().ToArray();
            // A later factory that claims a type already registered replaces the earlier one for
            // that type.
            foreach (var type in types)
            {
                _factories[type] = factory;
            }
        }

        /// <summary> Gets the data accessors. </summary>
        /// <param name="values">  The values. </param>
        /// <param name="options"> The options. </param>
        /// <returns> The <see cref="IList{IDataAccessor}"/>. </returns>
        public override IList<IDataAccessor>? GetDataAccessors(object[] values, DataFactoryOptions options)
        {
            // look for category
            var accessors = base.GetDataAccessors(values, options);

            if (accessors != null)
            {
                for (int i = 0; i < accessors.Count; i++)
                {
                    // Only the category whose display name matches
                    // DeviceDataFactory.CategoryGroupMembership is wrapped, so it also carries the
                    // groups description; all other accessors pass through unchanged.
                    if (accessors[i] is CategoryDataAccessor categoryAccessor
                        && categoryAccessor.DisplayName.Equals(DeviceDataFactory.CategoryGroupMembership))
                    {
                        var merged = new MergedCategoryDataAccessor(
                            categoryAccessor,
                            DeviceDataFactory.CategoryGroupsDescription);
                        accessors[i] = merged;
                    }
                }
            }

            return accessors;
        }

        /// <summary> Gets the properties. </summary>
        /// <param name="values">  The values. </param>
        /// <param name="options"> The options. </param>
        /// <returns> The <see cref="IList{IPropertyDataAccessor}"/>. </returns>
        public override IList<IPropertyDataAccessor> GetProperties(object[] values, DataFactoryOptions options)
        {
            var result = new List<IPropertyDataAccessor>();
            // Stays true while no registered factory produced anything, and then the base
            // type-descriptor lookup is used instead.
            var percentage = true;

            if (values != null)
            {
                // A single selection needs no merging and takes every property its factories
                // return.
                if (values.Length == 1)
                {
                    var propertyRecords = this.GetProperties(values[0], options);
                    if (propertyRecords != null)
                    {
                        result.AddRange(propertyRecords);
                        // An empty list from the factories also falls back to the base properties.
                        percentage = propertyRecords.Count == 0;
                    }
                }
                else
                {
                    foreach (var keyValuePair in _factories)
                    {
                        // Keyed by category and value name, so same-named properties in different
                        // categories are never merged together.
                        var propDictionary = new Dictionary<Tuple<string, string>, List<IPropertyDataAccessor>>();
                        for (int i = 0; i < values.Length; ++i)
                        {
                            if (keyValuePair.Key.IsInstanceOfType(values[i]))
                            {
                                // Set as soon as any value matches a factory type, even if nothing
                                // is merged, so the base fallback is skipped.
                                percentage = false;
                                var propertyRecords = keyValuePair.Value.GetProperties(values[i], options);
                                if (propertyRecords != null)
                                {
                                    foreach (IPropertyDataAccessor accessor in propertyRecords)
                                    {
                                        if (!accessor.IsMergable)
                                        {
                                            // Gives a non-mergeable accessor that supports it the
                                            // chance to become mergeable before the check below.
                                            IPotentiallyMergeableDataAccessor? potential =
                                                accessor as IPotentiallyMergeableDataAccessor;
                                            potential?.RequestMerge();
                                        }

                                        if (accessor.IsMergable)
                                        {
                                            var key = Tuple.Create(accessor.Category, accessor.ValueName);
                                            if (propDictionary.ContainsKey(key))
                                            {
                                                propDictionary[key].Add(accessor);
                                            }
                                            else
                                            {
                                                List<IPropertyDataAccessor> dataAccessors = new List<IPropertyDataAccessor> { accessor };
                                                propDictionary[key] = dataAccessors;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        foreach (List<IPropertyDataAccessor> pda in propDictionary.Values)
                        {
                            // Only a property present on every selected object is shown. For
                            // example, with 3 values, a key holding 2 accessors is dropped. A
                            // factory type matching only some values therefore adds nothing.
                            if (pda.Count == values.Length)
                            {
                                result.Add(new CustomMergedPropertyDataAccessor(pda));
                            }
                        }
                    }
                }
            }

            // ReSharper disable once InvertIf
            if (percentage)
            {
                return base.GetProperties(values, options);
            }

            return result;
        }

        /// <summary> Sets the show identifier. </summary>
        /// <param name="showIdentifier"> The show display name. </param>
        public void SetShowIdentifier(bool showIdentifier)
        {
            foreach (var typeDataFactory in _factories.Values)
            {
                typeDataFactory.SetShowIdentifier(showIdentifier);
            }
        }

        /// <summary> Sets the filter. </summary>
        /// <param name="filter"> The filter. </param>
        public void SetFilter(string? filter)
        {
            foreach (var typeDataFactory in _factories.Values)
            {
                // Passed on unchanged, so null can reach the factories despite their non-nullable
                // parameter.
                typeDataFactory.SetFilter(filter!);
            }
        }

        /// <summary> Sets the main subject. </summary>
        /// <param name="subject"> The subject. </param>
        public void SetMainSubject(object? subject)
        {
            foreach (var typeDataFactory in _factories.Values)
            {
                typeDataFactory.SetMainSubject(subject);
            }
        }

        /// <summary> Sets the main subjects. </summary>
        /// <param name="subjects"> The subject. </param>
        public void SetMainSubjects(IEnumerable? subjects)
        {
            if (subjects != null)
            {
                // An object array is reused as is; any other sequence is copied once, so all
                // factories get the same array.
                object[] subjectArray = subjects as object[] ?? subjects.Cast<object>().ToArray();

                foreach (var typeDataFactory in _factories)
                {
                    typeDataFactory.Value.SetMainSubjects(subjectArray);
                }
            }
        }

        /// <summary> Gets the properties. </summary>
        /// <param name="value">   . </param>
        /// <param name="options"> The options. </param>
        /// <returns> The <see cref="IList{IPropertyDataAccessor}"/>. </returns>
        protected override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            var result = new List<IPropertyDataAccessor>();
            var percentage = true;

            // Every factory whose type matches contributes its properties, so a value matching
            // several registered types gets the combined list.
            foreach (var keyValuePair in _factories)
            {
                if (keyValuePair.Key.IsInstanceOfType(value))
                {
                    // A null result from a factory counts as a match with no properties, and still
                    // suppresses the base fallback.
                    result.AddRange(keyValuePair.Value.GetProperties(value, options) ?? new IPropertyDataAccessor[0]);
                    percentage = false;
                }
            }

            // ReSharper disable once InvertIf
            if (percentage)
            {
                return base.GetProperties(value, options);
            }

            return result;
        }

        /// <summary> Handles the Refresh Needed event of the factory control. </summary>
        /// <param name="sender">. </param>
        /// <param name="e">.     </param>
        private void FactoryRefreshNeeded(object? sender, EventArgs e)
        {
            _refreshNeeded?.Invoke(this, e);
        }
    }
}
