/*
 * Writes a stored value into one property of a design-time content object (Execute) and puts back
 * the value it replaced (Unexecute). The property is found either through a typed descriptor or by
 * identifier lookup on the object passed in. Execute records the property's current value just
 * before overwriting it, so Unexecute restores what the latest Execute replaced. For
 * object-reference properties, both directions keep the referenced object's ID and resolve it
 * through the content passed to the call, instead of reusing the stored reference.
 */
using SympholightCore.ContentModel;

namespace Sympholight.Undo.ContentModel
{
    public class PropertyChange<TDesignTimeValueType, TRuntimeValueType>: PropertyChange
    {
        /// <summary>
        /// Only one of descriptor and propertyIdentifier is set, depending on the constructor used.
        /// Execute and Unexecute test descriptor for null to choose the lookup.
        /// </summary>
        private readonly ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor;
        private readonly string propertyIdentifier;

        private readonly TDesignTimeValueType valueBackup;
        /// <summary>
        /// Stays Guid.Empty unless the new value is a DesignTimeContentObject, and that includes a
        /// null value.
        /// </summary>
        private readonly System.Guid valueIdBackup;

        /// <summary>
        /// Execute writes these and Unexecute reads them. Before any Execute they hold default
        /// values.
        /// </summary>
        private TDesignTimeValueType currentValueBackup;
        private System.Guid currentValueIdBackup;
        

        public PropertyChange(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TDesignTimeValueType value)
        {
            this.descriptor = descriptor;
            this.valueBackup = value;

            var designTimeContentValue = value as DesignTimeContentObject;
            if (designTimeContentValue != null)
            {
                valueIdBackup = designTimeContentValue.ID;
            }
        }

        public PropertyChange(string propertyIdentifier, TDesignTimeValueType value)
        {
            this.propertyIdentifier = propertyIdentifier;
            this.valueBackup = value;

            var designTimeContentValue = value as DesignTimeContentObject;
            if (designTimeContentValue != null)
            {
                valueIdBackup = designTimeContentValue.ID;
            }
        }

        public override bool Execute(DesignTimeContent content, DesignTimeContentObject contentObject)
        {
            bool handled = false;
            DesignTimeProperty<TDesignTimeValueType> p;

            if (descriptor != null)
            {
                p = contentObject.GetProperty(descriptor); 
            }
            else
            {
                // If the found property is not a DesignTimeProperty of this value type, the cast
                // gives null and Execute returns false without changing anything.
                p = contentObject.FindPropertyByIdentifier(propertyIdentifier) as DesignTimeProperty<TDesignTimeValueType>;
            }

            if (p != null)
            {
                currentValueBackup = p.Value;
                var objRefPropType = p.Description.Type as ObjectRefPropertyType;
                if (objRefPropType != null && p.Value != null )
                {
                    // object ref property type
                    DesignTimeContentObject contentValue = p.Value as DesignTimeContentObject;
                    if (contentValue != null)
                    {
                        currentValueIdBackup = contentValue.ID;
                    }
                }
                
                // Example: a new value that is a content object with a non-empty ID is fetched
                // through content.Find, so the property points at the instance in the given
                // content. A null new value leaves the ID empty, takes the else branch and writes
                // null.
                if (objRefPropType!= null && valueIdBackup!= System.Guid.Empty)
                {
                    // try to find object in new content
                    DesignTimeContentObject connectdObj = content.Find(valueIdBackup);
                    ((DesignTimeProperty)p).Value = connectdObj;
                    handled = true;
                }
                else
                {
                    p.Value = valueBackup;
                    handled = true;
                }
            }

            return handled;
        }

        public override bool Unexecute(DesignTimeContent content, DesignTimeContentObject contentObject)
        {
            var handled = false;

            DesignTimeProperty p = descriptor!= null? contentObject.GetProperty(descriptor) : contentObject.FindPropertyByIdentifier(propertyIdentifier);

            if (p != null)
            {
                // Uses the ID that Execute captured. When the old value was null or not a content
                // object, that ID is empty and the stored value itself is written back.
                if (p.Description.Type is ObjectRefPropertyType && currentValueIdBackup!= System.Guid.Empty)
                {
                    // object ref property type
                    DesignTimeContentObject connectedObj = content.Find(currentValueIdBackup);
                    ((DesignTimeProperty<DesignTimeContentObject>)p).Value = connectedObj;
                    handled = true;
                }
                else
                {
                    ((DesignTimeProperty<TDesignTimeValueType>)p).Value = currentValueBackup;
                    handled = true;
                }
            }

            return handled;
        }
    }
}
