/*
 * Connects a generic list editor to a property value. It holds flags for unsetting, creating and
 * text editing, the target and the value, a read-only observable list of choices, and load and
 * unload calls.
 */
using System;
using System.Collections.ObjectModel;

namespace Sympholight.PropertyEditor.ValueEditors.GenericListEditor
{
    public interface IListPropertyProxy
    {
        bool CanUnsetValue
        {
            get;
        }

        bool CanCreateObjects
        {
            get;
        }

        bool CanEditText
        {
            get;
        }

        object Target
        {
            get;
        }

        object Value
        {
            get;
            set;
        }

        ReadOnlyObservableCollection<object> AvailableObjects
        {
            get;
        }

        event EventHandler NameChanged;

        object CreateNewObject();

        bool Load();

        bool Unload();
    }
}
