/*
 * Holds one named configuration property with three values of type T: a fixed default and settable
 * global and instance values. The constructor rejects a null or empty name and a null default, but
 * accepts null for the global and instance values. The setters assign fields directly without
 * raising any change notification.
 */
using System;
using Sympholight.Common;

namespace Sympholight
{
    public class ConfigurationPropertyViewModel<T> : NotifyChangeBase
    {
        private readonly string propertyName;
        private T globalValue;
        private T instanceValue;
        private readonly T defaultValue;

        public ConfigurationPropertyViewModel(string propertyName, T defaultValue, T globalValue, T instanceValue)
            : base(null)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            if (propertyName == string.Empty)
                throw new ArgumentException("InvalidArgument_EmptyName of propertyName");

            // For a non-nullable value type T this comparison is always false, so the check only
            // applies to reference and nullable types.
            if (defaultValue == null)
                throw new ArgumentNullException("defaultValue");

            this.propertyName = propertyName;
            this.defaultValue = defaultValue;

            GlobalValue = globalValue;
            InstanceValue = instanceValue;
        }

        public string PropertyName
        {
            get { return this.propertyName; }
        }
  
        public T GlobalValue
        {
            get { return this.globalValue; }
            set { this.globalValue = value; }
        }
        
        public T InstanceValue
        {
            get { return this.instanceValue; }
            set { this.instanceValue = value; }
        }

        public T DefaultValue
        {
            get { return this.defaultValue; }
        }
    }
}
