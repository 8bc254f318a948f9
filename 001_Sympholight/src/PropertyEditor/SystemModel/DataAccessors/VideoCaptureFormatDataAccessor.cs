using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.VideoInput.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    /// <summary>
    /// Property-grid accessor for choosing a video capture format; each edit is recorded through
    /// the command manager for undo.
    /// </summary>
    public sealed class VideoCaptureFormatDataAccessor
        : PropertyDescriptorDataAccessor
    {
        #region private fields

        /// <summary>
        /// The command manager to be used.
        /// </summary>
        private readonly ICommandManager _commandManager;

        private readonly IAttributeAccessorBase? _attributeAccessor = null;

        /// <summary>
        /// The list of standard values.
        /// </summary>
        private readonly ICollection<IVideoCaptureFormat> _valueCollection;

        /// <summary>
        /// The name of this property's category.
        /// </summary>
        private readonly string _categoryName;

        /// <summary>
        /// Cached value that stores whether this data accessor is read only.
        /// </summary>
        private readonly bool _isReadOnly;

        #endregion

        public VideoCaptureFormatDataAccessor
        (
            Object target,
            PropertyDescriptor desc,
            String category,
            ICommandManager undoRedoManager,
            String displayName,
            ICollection<IVideoCaptureFormat> formatCollection,
            String? description = null
        )
            : base(target, desc)
        {
            this._categoryName = category;
            this._commandManager = undoRedoManager;
            this.ValueNameInternal = displayName;
            this._valueCollection = formatCollection;
            // Cached at construction, so later changes to the descriptor's read-only state are not
            // reflected.
            this._isReadOnly = base.IsReadOnly;

            Description = description;

            // Null when the target is not an attribute accessor, and then the ValueInternal setter
            // does nothing.
            this._attributeAccessor = target as IAttributeAccessorBase;
        }

        #region Public properties

        public bool IsVisible => true;

        public bool IsExpanded => false;

        public override string DisplayName
        {
            get
            {
                // The supplied display name wins; the descriptor's name is used only when none was
                // given.
                if (this.ValueNameInternal != null)
                {
                    return this.ValueNameInternal;
                }
                else
                {
                    return base.DisplayName;
                }
            }
        }

        public override string Category => _categoryName;

        public override bool IsMergable => false;

        public override bool IsReadOnly => _isReadOnly;

        public override string Description { get; }

        /// <summary> 
        /// Gets a collection of standard values that the data accessor can return. This value is 
        /// a collection representing all of the standard values that this data accessor supports (except 
        /// for the constant property value). 
        /// </summary> 
        public override IEnumerable StandardValues => _valueCollection;

        /// <summary> 
        /// Always returns true since the value can only be chosen from the collection; typed text is not accepted. 
        /// </summary> 
        /// <value></value> 
        public override bool IsLimitedToStandardValues => true;

        /// <summary> 
        /// Gets or sets the value as a string.
        /// </summary> 
        public override string ValueAsString
        {
            get
            {
                // Throws if the underlying value is null.
                return ValueInternal.ToString();
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Holds the value name.
        /// </summary>
        /// <returns>The name of the property accessor.</returns>
        protected override string ValueNameInternal { get; }

        /// <summary> 
        /// Gets the type of the data accessor's value.
        /// </summary> 
        /// <value></value> 
        protected override Type ValueTypeInternal => typeof(IEnumerable<IVideoCaptureFormat>);

        /// <summary> 
        /// Holds the value in the data accessor being modeled. 
        /// </summary> 
        protected override object ValueInternal
        {
            get => base.ValueInternal;
            set
            {
                // The value is not stored directly; it reaches the attribute only through the
                // recorded command.
                if (_attributeAccessor is not null)
                {
                    _commandManager.RecordCommand(new Sympholight.Commands.Devices.ChangeAttributeCommand(value, _attributeAccessor, null));
                }
            }
        }

        #endregion
    }
}
