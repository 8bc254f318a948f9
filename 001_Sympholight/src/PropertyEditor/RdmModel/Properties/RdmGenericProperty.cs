/*
 * A property node that keeps one value of TValueType in a field and reports TValueType as its
 * ValueType. Subclasses may override Value to read and write elsewhere, as RdmAttributeProperty
 * does.
 */
using System;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public class RdmGenericProperty<TValueType> : RdmPropertyBase
    {
        protected TValueType _currentValue;

        public RdmGenericProperty(TValueType value, RdmPropertyBase parent = null, object target = null) : base(parent,target)
        {
            this._currentValue = value;
        }

        /// <summary>
        /// With this constructor the stored value starts at default(TValueType), for example 0 or
        /// null.
        /// </summary>
        public RdmGenericProperty(RdmPropertyBase parent = null, object target = null) : base(parent, target)
        {

        }


        public virtual TValueType Value
        {
            get { return this._currentValue; }
            set { this._currentValue = value; }
        }

        public override Type ValueType { get { return typeof(TValueType); } }
    }
}
