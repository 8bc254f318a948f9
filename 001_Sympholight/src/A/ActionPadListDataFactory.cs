/*
 * Merges the per-item accessors of a list of action pad elements into one set of editable
 * properties for a multi-selection. ActionPadDataFactory supplies each item's accessor list.
 * Mergeable accessors are grouped by accessorComparer, and a group becomes one
 * MultipleObjectPropertyDataAccessor only when every item contributed to it, so the grid shows
 * just the properties shared by the whole selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.ActionPad.Controls;
using Sympholight.Commands;
using Sympholight.PropertyEditor;
using Sympholight.PropertyEditor.ActionPad;
using Sympholight.PropertyEditor.ContentModel.DataAccessors;

namespace A
{
    internal sealed class ActionPadListDataFactory : SpecificTypeDataFactory
    {
        private readonly ICommandManager undoRedoManager;
        private readonly ActionPadDataFactory itemDataFactory;
        /// <summary>
        /// Used as the dictionary's equality comparer, so accessors from different items that it
        /// treats as equal land in the same group.
        /// </summary>
        private readonly Sympholight.Sidebar.PatchObjects.Groups.Comparer accessorComparer = new Sympholight.Sidebar.PatchObjects.Groups.Comparer();

        public ActionPadListDataFactory(ActionPadDataFactory dataFactory, ICommandManager commandManager)
        {
            undoRedoManager = commandManager;
            itemDataFactory = dataFactory;
        }

        public override IEnumerable<Type> GetViableTypes()
        {
            return new[] { typeof(IList<ActionPadElementItem>) };
        }

        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            var result = new List<IPropertyDataAccessor>();
            var items = value as IList<ActionPadElementItem>;
            // A value that is not an element-item list yields an empty list rather than null.
            if (items == null)
            {
                return result;
            }

            result = this.GetMergedAccessors(items);

            return result;
        }

        private List<IPropertyDataAccessor> GetMergedAccessors(IList<ActionPadElementItem> items)
        {
            var groups = new Dictionary<IPropertyDataAccessor, List<IPropertyDataAccessor>>(this.accessorComparer);
            // Read once so each group list can be presized and each group's size compared against
            // it later.
            int itemCount = items.Count;

            foreach (ActionPadElementItem item in items)
            {
                IList<IPropertyDataAccessor> accessors = this.GetAccessors(item);
                if (accessors != null && accessors.Count > 0)
                {
                    foreach (IPropertyDataAccessor accessor in accessors)
                    {
                        if (accessor != null && accessor.IsMergable)
                        {
                            List<IPropertyDataAccessor> group;
                            if (!groups.TryGetValue(accessor, out group))
                            {
                                group = new List<IPropertyDataAccessor>(itemCount);
                                groups.Add(accessor, group);
                            }

                            group.Add(accessor);
                        }
                    }
                }
            }

            var result = new List<IPropertyDataAccessor>(groups.Count);
            foreach (KeyValuePair<IPropertyDataAccessor, List<IPropertyDataAccessor>> asKpV in groups)
            {
                // Keeps only properties present for every item: with 3 items, a group of 3
                // accessors is merged while a group of 2 is dropped. With an empty list itemCount
                // is 0 and no groups exist, so the result is empty.
                if (asKpV.Value.Count == itemCount)
                {
                    // The merged accessor is given all grouped accessors of that property together
                    // with the shared command manager.
                    result.Add(new MultipleObjectPropertyDataAccessor(asKpV.Value, this.undoRedoManager));
                }
            }

            return result;
        }

        private IList<IPropertyDataAccessor> GetAccessors(ActionPadElementItem item)
        {
            return this.itemDataFactory.GetActionPadAccessorList(item);
        }
    }
}
