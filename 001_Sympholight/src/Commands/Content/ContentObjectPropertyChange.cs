/*
 * Records a change to one property, named by its identifier, and keeps the previous value so it
 * can be restored. When a value is a design-time object, its ID is stored and the live object is
 * looked up by that ID in the content at execute or undo time. An old object reference gets
 * AddReference when it is replaced and Release when it is put back.
 */
using System;
using Torverex.Content.Model;

namespace Sympholight.Commands.Content
{
    public class ContentObjectPropertyChange
    {
        public readonly string Identifier;
        private object _value;
        private Guid _valueGuid = Guid.Empty;
        private object _oldValue;
        private Guid _oldValueGuid = Guid.Empty;

        public ContentObjectPropertyChange(string identifier, object value)
        {
            Identifier = identifier;
            _value = value;
            var designTimeContentObject = value as DesignTimeContentObject;
            if (designTimeContentObject != null)
                _valueGuid = designTimeContentObject.ID;
        }

        /// <summary>
        /// Returns true when the object has the property and the value was assigned, and false when
        /// the identifier is not found.
        /// </summary>
        public bool Execute(DesignTimeContent content, DesignTimeContentObject contentObject)
        {
            var result = false;

            var contentProperty = contentObject.FindPropertyByIdentifier(Identifier);
            if (contentProperty != null)
            {
                _oldValue = contentProperty.Value;

                if (contentProperty.Description.Type is ObjectRefPropertyType
                    && contentProperty.Value != null)
                {
                    var designTimeContentObject = contentProperty.Value as DesignTimeContentObject;
                    if (designTimeContentObject != null)
                    {
                        _oldValueGuid = designTimeContentObject.ID;
                        designTimeContentObject.AddReference();
                    }
                }

                // For object-reference properties the value is resolved by ID, so a re-created
                // object with the same Guid is assigned rather than the instance seen at
                // construction.
                if (contentProperty.Description.Type is ObjectRefPropertyType && _valueGuid != Guid.Empty)
                {
                    var value = content.Find(_valueGuid);
                    contentProperty.Value = value;
                    result = true;
                }
                else
                {
                    contentProperty.Value = _value;
                    result = true;
                }
            }

            return result;
        }

        public bool Unexecute(DesignTimeContent content, DesignTimeContentObject contentObject)
        {
            var result = false;

            var contentProperty = contentObject.FindPropertyByIdentifier(Identifier);
            if (contentProperty != null)
            {
                if (contentProperty.Description.Type is ObjectRefPropertyType && _oldValueGuid != Guid.Empty)
                {
                    var oldvalue = content.Find(_oldValueGuid);
                    contentProperty.Value = oldvalue;
                    oldvalue.Release();
                    result = true;
                }
                else
                {
                    contentProperty.Value = _oldValue;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the newer change's target value but keeps the recorded old value, so undoing the
        /// merged change restores the state before the first one.
        /// </summary>
        internal void UpdateByNewChange(ContentObjectPropertyChange newval)
        {
            _value = newval._value;
            _valueGuid = newval._valueGuid;
        }
    }
}
