/*
 * Property grid accessor for a DaliMemoryBanks value, with optional fixed category, display name
 * and description and a read-only state taken from the target. Each constructor and every value
 * change call RefrexhState, which asks an IPropertyReadOnly target whether this property is
 * read-only and announces IsReadOnly as changed. Writes go through ValueInternal, which only
 * accepts a DaliMemoryBanks replacing a DaliMemoryBanks and stores a new instance built from the
 * incoming content.
 */
using System;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.PropertyEditor.ValueEditors.DaliMemoryBanksEditor;

namespace Sympholight.PropertyEditor
{
    public class DaliMemoryBankScriptPropertyDataAccessor : PropertyDescriptorDataAccessor
    {
        private readonly string _category;
        private readonly string _description;
        private readonly string _displayName;
        private bool _isReadOnly;

        public DaliMemoryBankScriptPropertyDataAccessor(object target, string propertyName) : base(target, propertyName)
        {
            RefrexhState();
        }

        public DaliMemoryBankScriptPropertyDataAccessor(object target, string propertyName, Attribute[] attributes) :
            base(target, propertyName, attributes)
        {
            RefrexhState();
        }

        public DaliMemoryBankScriptPropertyDataAccessor(object target, PropertyDescriptor propertyDescriptor) : base(
            target, propertyDescriptor)
        {
            RefrexhState();
        }

        public DaliMemoryBankScriptPropertyDataAccessor(IPropertyDataAccessor parent, object target,
            PropertyDescriptor propertyDescriptor) : base(
            parent, target, propertyDescriptor)
        {
            RefrexhState();
        }

        public DaliMemoryBankScriptPropertyDataAccessor(object target, PropertyDescriptor propertyDescriptor,
            bool isReadOnly, string category, string displayName, string description = null) : base(target,
            propertyDescriptor)
        {
            // RefrexhState below recomputes _isReadOnly from the target, so the flag set here is
            // replaced before the constructor returns.
            _isReadOnly = isReadOnly;
            _description = description;
            _category = category;
            _displayName = displayName;
            RefrexhState();
        }

        public bool IsExpanded => true;

        public bool IsVisible => true;

        /// <summary>
        /// Only the longest constructor sets these three fields; the others leave them null and
        /// these overrides return null.
        /// </summary>
        public override string Category => _category;

        public override string DisplayName => _displayName;

        public override string Description => _description;

        /// <summary>
        /// The property is read-only if either the base accessor says so or the target reports it.
        /// </summary>
        public override bool IsReadOnly => base.IsReadOnly || _isReadOnly;

        protected override object ValueInternal
        {
            get => base.ValueInternal;
            set
            {
                // If the current value or the new value is not a DaliMemoryBanks, the assignment
                // is dropped without error and the old value stays.
                if (base.ValueInternal is DaliMemoryBanks)
                {
                    if (value is DaliMemoryBanks v)
                    {
                        var processed = Process(v.Content, out var output);
                        // Either way a new DaliMemoryBanks is stored, built from the processed
                        // text when Process reports success and from the incoming content
                        // otherwise.
                        base.ValueInternal = processed ? new DaliMemoryBanks(output) : new DaliMemoryBanks(v.Content);
                    }
                }
            }
        }


        private bool Process(string input, out string output)
        {
            output = input;
            return false;
        }

        #region - Methods -

        public override void OnValueChanged()
        {
            // The base notification runs first, then the read-only state is re-read from the
            // target and announced.
            base.OnValueChanged();
            RefrexhState();
        }

        private void RefrexhState()
        {
            // A target without IPropertyReadOnly is always treated as editable here.
            if (Target is IPropertyReadOnly readOnlyTarget)
            {
                _isReadOnly = readOnlyTarget.GetPropertyReadOnly(ValueName);
            }
            else
            {
                _isReadOnly = false;
            }

            OnPropertyChanged("IsReadOnly");
        }

        #endregion
    }
}
