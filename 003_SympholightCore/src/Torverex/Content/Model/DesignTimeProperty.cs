namespace Torverex.Content.Model
{
    /// <summary>
    /// The value of one property of a design-time content object.
    /// </summary>
    public abstract class DesignTimeProperty
    {
        protected DesignTimeProperty(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
        {
            OwnerObject = owner;
            Description = description;
        }

        public DesignTimeContentObject OwnerObject { get; }

        public ContentObjectPropertyDescriptor Description { get; }

        public object Value
        {
            get { return ValueObject; }
            set { ValueObject = value; }
        }

        protected abstract object ValueObject { get; set; }

        private bool _isHidden;

        /// <summary>
        /// Whether editors leave the property out; a change is reported by the owning content's
        /// <see cref="DesignTimeContent.IsPropertyHiddenChanged"/>.
        /// </summary>
        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                if (_isHidden != value)
                {
                    _isHidden = value;
                    OwnerObject.Owner?.OnIsPropertyHiddenChanged(this);
                }
            }
        }

        /// <summary>
        /// Sets the value the property starts with again (its descriptor's initial value).
        /// </summary>
        public void ResetToInitialValue()
        {
            Value = Description.GetInitialValue();
        }

        /// <summary>
        /// Reads the value from a show file. A value referring to other objects is kept and read
        /// by <see cref="ResolveValueString"/> once every object is loaded; then
        /// <paramref name="pending"/> is true.
        /// </summary>
        public abstract bool LoadPersistentValue(IPersistentContentObjectProperty persistentProperty, out bool pending);

        public abstract bool SavePersistentValue(IPersistentContentObjectProperty persistentProperty);

        /// <summary>
        /// Reads the value left pending by <see cref="LoadPersistentValue"/>.
        /// </summary>
        public abstract bool ResolveValueString();

        public override string ToString()
        {
            return Description.Identifier + "=" + Value;
        }
    }
}
