#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

using Sympholight.Commands;
using Sympholight.Commands.Devices;

using Torverex.Base.Data;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    /// <summary>
    /// Property-grid accessor for a value picked from a set of GUID/name pairs; every edit goes
    /// through the command manager so it can be undone.
    /// </summary>
    public class GuidDescriptionPairDataAccessor : PropertyDescriptorDataAccessor
    {
        /// <summary>
        /// Guid means the target stores a bare Guid, wrapped in a surrogate; GuidDescriptionPair
        /// means the value is passed through unchanged.
        /// </summary>
        public enum InternalValueProcessing { GuidDescriptionPair, Guid };
        /// <summary>
        /// convey what this is an array property wrapper for
        /// </summary>
        private readonly InternalValueProcessing _processing;

        /// <summary>
        /// The Command Manager that we are using for the Undo/Redo support. 
        /// </summary>
        private readonly ICommandManager _commandManager;

        private readonly IAttributeAccessorBase? _attributeAccessor = null;

        /// <summary>
        /// Stored collection of valuse
        /// </summary>
        private readonly ICollection<GuidDescriptionPair> _guidDescriptionPairCollection;

        /// <summary>
        /// The stored category name.
        /// </summary>
        private readonly String _categoryName;

        /// <summary>
        /// internal bool if IsReadOnly
        /// </summary>
        private readonly bool _internalIsReadOnly;

        private readonly String? _description = null;

        /// <summary>
        /// Initializes a new instance of the GuidDescriptionPairDataAccessor class.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="desc"></param>
        /// <param name="ivp"></param>
        /// <param name="category"></param>
        /// <param name="undoRedoManager"></param>
        /// <param name="displayName"></param>
        /// <param name="pairCollection"></param>
        /// <param name="description"></param>
        private GuidDescriptionPairDataAccessor(Object target, PropertyDescriptor desc, InternalValueProcessing ivp,
                                                String category, ICommandManager undoRedoManager,
                                                String displayName, ICollection<GuidDescriptionPair> pairCollection,string? description=null)
            : base(target, desc)
        {
            this._categoryName = category;
            this._commandManager = undoRedoManager;
            this.ValueNameInternal = displayName;
            this._guidDescriptionPairCollection = pairCollection;
            // Captured once from the base descriptor, so later changes to the target's read-only
            // state are not reflected.
            this._internalIsReadOnly = base.IsReadOnly;
            
            _description = description;

            _processing = ivp;

            // Null when the target is not an attribute accessor, in which case edits are silently
            // dropped by the ValueInternal setter.
            this._attributeAccessor = target as IAttributeAccessorBase;
        }

        #region Public properties
        public bool IsVisible => true;

        public bool IsExpanded => false;

        public override string DisplayName
        {
            get
            {
                // Falls back to the descriptor's own name only when no display name was supplied.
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

        public override bool IsReadOnly => _internalIsReadOnly;

        public override string Description => _description;

        /// <summary> 
        /// Gets a collection of standard values that the data accessor can return. This value is 
        /// a collection representing all of the standard values that this data accessor supports (except 
        /// for the constant property value). 
        /// </summary> 
        public override IEnumerable StandardValues => _guidDescriptionPairCollection;

        /// <summary> 
        /// Always returns true since the value can only be chosen from the collection; typed text is not accepted. 
        /// </summary> 
        /// <value></value> 
        public override bool IsLimitedToStandardValues => true;

        /// <summary> 
        /// Gets or sets the value as a string.
        /// </summary> 
        public override String ValueAsString
        {
            // Throws if the underlying value is null.
            get { return this.ValueInternal.ToString(); }
            set { throw new InvalidOperationException(); }
        }
        #endregion Public Properties
        #region Protected Properties
        /// <summary>
        /// Holds the value name.
        /// </summary>
        /// <returns>The name of the property accessor.</returns>
        protected override String ValueNameInternal { get; }

        /// <summary> 
        /// Gets the type of the data accessor's value.
        /// </summary> 
        /// <value></value> 
        protected override Type ValueTypeInternal => typeof(IEnumerable<GuidDescriptionPair>);

        /// <summary> 
        /// Holds the value in the data accessor being modeled. 
        /// </summary> 
        protected override Object ValueInternal
        {
            get => base.ValueInternal;
            set
            {
                // Nothing is written here directly; the change is recorded as a command, which
                // carries the value to the attribute accessor.
                if(_attributeAccessor is not null)
                {
                    // In Guid mode the editor hands back a pair, but the attribute holds a Guid,
                    // so only the Id is recorded.
                    if (_processing == InternalValueProcessing.Guid)
                    {
                        // This cast throws if the editor supplies anything other than a
                        // GuidDescriptionPair.
                        GuidDescriptionPair data = (GuidDescriptionPair)value;

                        _commandManager.RecordCommand(new ChangeAttributeCommand(data.Id, _attributeAccessor, null));
                    }
                    else
                    {
                        _commandManager.RecordCommand(new ChangeAttributeCommand(value, _attributeAccessor, null));
                    }
                }

            }

        }
        #endregion

        /// <summary>
        /// Initializes a new data accessor for the specified target object and property descriptor.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="desc"></param>
        /// <param name="category"></param>
        /// <param name="undoRedoManager"></param>
        /// <param name="displayName"></param>
        /// <param name="pairCollection"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public static GuidDescriptionPairDataAccessor Create(Object target, PropertyDescriptor desc, String category
                                        , ICommandManager undoRedoManager, String displayName
                                        , ICollection<GuidDescriptionPair> pairCollection
                                        , String? description = null)
        {
            // Only attribute accessors whose value type is Guid get the surrogate; every other
            // target keeps its own descriptor and pass-through mode.
            if(target is IAttributeAccessorBase attrAccessor)
            {
                if (attrAccessor.GetValueType() == typeof(Guid))
                {
                    Guid attrGuid = (Guid)attrAccessor.GetValue();

                    // Starts with a null value, which is filled in from the matching pair below.
                    DataGuidAttributeAccessorSurrogate dga = new DataGuidAttributeAccessorSurrogate(attrAccessor, null!);

                    // The first pair whose Id equals the stored Guid supplies the display name;
                    // later duplicates are ignored.
                    foreach (GuidDescriptionPair pair in pairCollection)
                    {
                        if (pair.Id == attrGuid)
                        {
                            dga.Value = new GuidDescriptionPair(attrGuid, pair.Name);
                            break;
                        }
                    }

                    // A Guid with no match in the collection shows as an empty pair rather than
                    // leaving the value null.
                    if (dga.Value == null)
                    {
                        dga.Value = new GuidDescriptionPair(Guid.Empty, string.Empty);
                    }

                    // The grid binds to the surrogate's Value property, not to the original
                    // descriptor passed in.
                    PropertyDescriptor desc2 = TypeDescriptor.GetProperties(dga).Find("Value", false);

                    return new GuidDescriptionPairDataAccessor(dga, desc2, InternalValueProcessing.Guid, category, undoRedoManager, displayName, pairCollection, description);
                }
            }

            return new GuidDescriptionPairDataAccessor(target, desc, InternalValueProcessing.GuidDescriptionPair, category, undoRedoManager, displayName, pairCollection, description);
        }
    }

    /// <summary>
    /// a wrapper surrogate intended to take a property accessor for a GUID, and turn it to a GuidDescriptionPair Value
    /// </summary>
    sealed class DataGuidAttributeAccessorSurrogate : IAttributeAccessorBase
    {
        private readonly IAttributeAccessorBase attributeAccessor;

        private GuidDescriptionPair valueProp;

        public DataGuidAttributeAccessorSurrogate(IAttributeAccessorBase attrAcc,GuidDescriptionPair val)
        {
            Value = val;

            this.attributeAccessor = attrAcc;
        }

        public GuidDescriptionPair Value { get => valueProp; set => valueProp = value; }


        public Torverex.Devices.Contracts.Internal.Configuration.Attributes.IAttributedElement Owner => attributeAccessor.Owner;

        /// <summary>
        /// Built from the displayed pair, so it can differ from the wrapped accessor's stored value
        /// when no pair matched.
        /// </summary>
        public string TextValue => this.Value.Id.ToString();

        public Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IAttributeDescriptorBase Descriptor => attributeAccessor.Descriptor;

        public Torverex.Devices.Contracts.Internal.Configuration.ISystemModel Model => attributeAccessor.Model;

        public bool TryParse(string value)
        {
            return attributeAccessor.TryParse(value);
        }

        public Type GetValueType()
        {
            return attributeAccessor.GetValueType();
        }

        public void ResetValue()
        {
            attributeAccessor.ResetValue();
        }

        public object GetValue()
        {
            return attributeAccessor.GetValue();
        }

        public void SetValue(object value)
        {
            attributeAccessor.SetValue(value);
        }

        public void SetValueForceUpdate(object value)
        {
            attributeAccessor.SetValueForceUpdate(value);
        }
    }
}
