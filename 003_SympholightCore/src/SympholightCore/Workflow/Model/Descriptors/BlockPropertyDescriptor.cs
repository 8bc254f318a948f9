using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// Non-generic base of all property descriptors, holding the identity, access mode, data types
	/// and sparse attribute table.
	/// </summary>
	public abstract class BlockPropertyDescriptor
	{
		#region Private Fields

		private readonly string identifier;
		private readonly string displayName;
		private readonly string description;
		private readonly string category;
		private readonly WorkflowPropertyAccess access;

		private readonly IBlockDataType type;
		protected BlockPropertyAttribute[] _attributes;
		private readonly IBlockDataType[] dataTypes;

		#endregion

		#region Internal Methods

		internal abstract RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner);

		internal abstract void InitializePropertyInstance(IDesignTimeBlockProperty instance);

		#endregion

		#region Protected Constructors

		/// <summary>
		/// The type must not be null. It always comes first in DataTypes, and the additional types
		/// follow once each, in order and without duplicates.
		/// </summary>
		protected BlockPropertyDescriptor(string identifier, string displayName, IBlockDataType type, WorkflowPropertyAccess access, string description, string category, params IBlockDataType[] additionalDataTypes)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			this.identifier = identifier;
			this.displayName = displayName;
			this.access = access;
			this.description = description;
			this.category = category;

			this.type = type;

			List<IBlockDataType> datatypes = new List<IBlockDataType>() { type };
			// A null additionalDataTypes array is accepted and adds nothing.
			if (additionalDataTypes != null)
			{
				foreach (var x in additionalDataTypes)
				{
					if (!datatypes.Contains(x))
					{
						datatypes.Add(x);
					}
				}
			}

			this.dataTypes = datatypes.ToArray();

			// The attribute table starts empty and grows only through SetAttributes or
			// AddAttributes.
			_attributes = new BlockPropertyAttribute[0];
		}

		#endregion

		#region Public Properties

		public string Identifier
		{
			get { return identifier; }
		}

		public string DisplayName
		{
			get { return displayName; }
		}

		public string Description
		{
			get { return description; }
		}

		public string Category
		{
			get { return category; }
		}

		/// <summary>
		/// The port whose use the property belongs to, or null.
		/// </summary>
		public IPortDescriptor DependsOnPortDescriptor { get; protected set; }

		public WorkflowPropertyAccess Access
		{
			get { return access; }
		}

		/// <summary>
		/// Access is tested as bit flags, so a property may be both a design-time and a runtime
		/// property.
		/// </summary>
		public bool IsDesignTimeProperty
		{
			get { return (Access & WorkflowPropertyAccess.DesignTimeOnly) != 0; }
		}

		public bool IsRuntimeProperty
		{
			get { return (Access & WorkflowPropertyAccess.RuntimeOnly) != 0; }
		}

		public abstract IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner);

		public IBlockDataType Type
		{
			get { return type; }
		}

		public IBlockDataType[] DataTypes
		{
			get { return dataTypes; }
		}

		public abstract object GetInitialValue();

		/// <summary>
		/// Attributes are indexed by their ID. A missing slot or an ID past the end gives false
		/// here, but a negative ID throws.
		/// </summary>
		public bool HasAttribute(int id)
		{
			return id < _attributes.Length && _attributes[id] != null;
		}

		public BlockPropertyAttribute GetAttribute(int id)
		{
			if (id < _attributes.Length)
			{
				return _attributes[id];
			}
			return null;
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the internal table; empty slots come back as
		/// nulls.
		/// </summary>
		public BlockPropertyAttribute[] GetAttributes()
		{
			List<BlockPropertyAttribute> list = new List<BlockPropertyAttribute>();
			for (int i = 0; i < _attributes.Length; i++)
			{
				list.Add(_attributes[i]);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Replaces the whole table with a copy of the given array; null clears it.
		/// </summary>
		internal void SetAttributes(BlockPropertyAttribute[] attributes)
		{
			if (attributes == null)
			{
				Array.Resize(ref _attributes, 0);
			}
			else
			{
				if (attributes.Length != _attributes.Length)
				{
					Array.Resize(ref _attributes, attributes.Length);
				}
				for (int i = 0; i < _attributes.Length; i++)
				{
					_attributes[i] = attributes[i];
				}
			}
		}

		/// <summary>
		/// Grows the table to the highest ID plus one, keeping existing entries. An attribute with
		/// the same ID overwrites the older one. Example: IDs 2 and 5 give a table of length 6.
		/// </summary>
		public BlockPropertyDescriptor AddAttributes(params BlockPropertyAttribute[] attributes)
		{
			int n = 0;
			for (int i = 0; i < attributes.Length; i++)
			{
				BlockPropertyAttribute blockPropertyAttribute = attributes[i];
				if (blockPropertyAttribute.ID >= n)
				{
					n = blockPropertyAttribute.ID + 1;
				}
			}
			if (_attributes.Length < n)
			{
				Array.Resize(ref _attributes, n);
			}
			for (int j = 0; j < attributes.Length; j++)
			{
				BlockPropertyAttribute blockPropertyAttribute2 = attributes[j];
				_attributes[blockPropertyAttribute2.ID] = blockPropertyAttribute2;
			}
			return this;
		}

		/// <summary>
		/// Equality is by Identifier only. A null other gives false, but a null own Identifier
		/// throws.
		/// </summary>
		public bool Equals(BlockPropertyDescriptor other)
		{
			return Identifier.Equals(other?.Identifier);
		}

		#endregion
	}
    
    /// <summary>
    /// Defines the type and attributes of a <see cref="IDesignTimeBlockProperty"/>. <see cref="IBlockDataType"/>
    /// </summary>
    public abstract class BlockPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> : BlockPropertyDescriptor, IDesignTimeBlockPropertyDescriptor<TDesignTimeValueType>
    {
        #region Private Fields

        /// <summary>
        /// The initial value of the property.
        /// </summary>
        private readonly TDesignTimeValueType initialValue;

        /// <summary>
        /// Kept as the typed data type so Type can be returned without a cast.
        /// </summary>
        private readonly IBlockDataType<TDesignTimeValueType, TRuntimeValueType> type;

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Creates is <b>BlockPropertyDescriptor</b>.
        /// </summary>
        /// <param name="identifier">Identifier of the property.</param>
        /// <param name="displayName">DisplayName of the property.</param>
        /// <param name="type"><see cref="IBlockDataType"/> of the property.</param>
        /// <param name="initialValue">Initial value of the property.</param>
        /// <param name="access">Access mode of the property (Runtime only, DesignTime only or DesignTime AND Runtime).</param>
        /// <param name="description">Description of the property.</param>
        /// <param name="category">Category of the property.</param>
        /// <param name="additionalDataTypes">Additional data types which can be assigned to the property. This eases casting and import of data.</param>
        protected BlockPropertyDescriptor(string identifier, string displayName, IBlockDataType<TDesignTimeValueType, TRuntimeValueType> type, TDesignTimeValueType initialValue, WorkflowPropertyAccess access, string description, string category, params IBlockDataType[] additionalDataTypes)
            : base(identifier, displayName, type, access, description, category, additionalDataTypes)
        {
            this.initialValue = initialValue;
            this.type = type;
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the initial value of a <see cref="IDesignTimeBlockProperty"/>.
        /// </summary>
        public TDesignTimeValueType InitialValue
        {
            get { return initialValue; }
        }

        /// <summary>
        /// Gets the <see cref="IBlockDataType"/> of a <see cref="IDesignTimeBlockProperty"/>.
        /// </summary>
        public new IBlockDataType<TDesignTimeValueType, TRuntimeValueType> Type
        {
            get { return type; }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Creates an unbound <see cref="IDesignTimeBlockProperty"/>.
        /// </summary>
        public sealed override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner)
        {
            return Type.CreateDesignTimeInstance(owner, this);
        }

        /// <summary>
        /// Gets the default value;
        /// </summary>
        public sealed override object GetInitialValue()
        {
            return InitialValue;
        }

        #endregion
        #region Internal Methods

        /// <summary>
        /// Creates an instance of the property (internal use only).
        /// </summary>
        internal sealed override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner)
        {
            return Type.CreateRuntimeInstance(owner, this);
        }

        /// <summary>
        /// Initializes an instance of a <see cref="IDesignTimeBlockProperty"/> (internal use only).
        /// </summary>
        internal sealed override void InitializePropertyInstance(IDesignTimeBlockProperty instance)
        {
            // Only instances created from this same descriptor are accepted, so the cast below
            // matches the value type.
            if (!ReferenceEquals(instance.Descriptor, this))
            {
                throw new ArgumentException("Can only initialize compatible properties");
            }

            ((IDesignTimeBlockProperty<TDesignTimeValueType>)instance).Value = InitialValue;
        }

        #endregion
    }

}
