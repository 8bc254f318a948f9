using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Stores information on instances that a block can connect to.
    /// </summary>
    public sealed class TargetInstance
    {
        #region Members
        /// <summary>
        /// The ID of the device as it was configured in Sympholight
        /// </summary>
        private readonly string m_id;

        /// <summary>
        /// The ID of this device hardware
        /// </summary>
        private readonly string m_hardwareIdentifier;

        /// <summary>
        /// The ID of this generic device that is stored in the device configuration
        /// </summary>
        public readonly Guid SystemDeviceId;

        /// <summary>
        /// Hierarchy root whose display name is kept equal to DisplayName in both directions.
        /// </summary>
        private HierarchyElement m_tree;

        /// <summary>
        /// The name of this device, ex. Dali
        /// </summary>
        private string m_displayName;

        /// <summary>
        /// The type of target of this identifier, typically equal to the device type, but it can also identify a subtype such as an instance of a Dali driver.
        /// </summary>
        private readonly string m_type;

        /// <summary>
        /// The block type associated with this target instance.
        /// </summary>
        private IBlockType m_blockType;

        #endregion

        #region Events
        /// <summary>
        /// Raised whenever the <see cref="DisplayName"/> has changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;
        /// <summary>
        /// Raised whenever the <see cref="TreeHierarchy"/> has changed
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<HierarchyElement>> TreeHierarchyChanged;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetInstance" />.
        /// </summary>
        /// <param name="id">The hardware instance ID of this device.</param>
        /// <param name="displayName">The display name of the device.</param>
        /// <param name="type">The device type this instance is associated with.</param>
        /// <param name="blockType">The block type associated with this target instance.</param>
        /// <param name="treeHierarchy">Root tree hierarchy element that this epic identifier resides in, used for full display name retrieval.</param>
        public TargetInstance(string id, string displayName, string type, IBlockType blockType, HierarchyElement treeHierarchy, Guid systemDeviceId = default(Guid))
            : this(id, null, displayName, type, blockType, treeHierarchy, systemDeviceId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetInstance" />.
        /// </summary>
        /// <param name="id">The hardware instance ID of this device.</param>
        /// <param name="hardwareIdentifier">The SystemDeviceId of the hardware instance</param>
        /// <param name="displayName">The display name of the device.</param>
        /// <param name="type">The device type this instance is associated with.</param>
        /// <param name="blockType">The block type associated with this target instance.</param>
        /// <param name="treeHierarchy">Root tree hierarchy element that this epic identifier resides in, used for full display name retrieval.</param>
        public TargetInstance(string id, string hardwareIdentifier, string displayName, string type, IBlockType blockType,
            HierarchyElement treeHierarchy, Guid systemDeviceId = default(Guid))
        {
            m_id = id;
            m_hardwareIdentifier = hardwareIdentifier;
            m_tree = treeHierarchy;
            // Set before the tree handler is hooked, so setting the initial name cannot loop back
            // through Tree_DisplayNameChanged. The setter reads m_tree, so treeHierarchy must not
            // be null.
            DisplayName = displayName;
            m_tree.DisplayNameChanged += Tree_DisplayNameChanged;
            m_type = type;
            m_blockType = blockType;
            SystemDeviceId = systemDeviceId;
        }
        #endregion
        #region Properties
        /// <summary>
        /// The PRODUCT assigned ID of the device.
        /// </summary>
        public string Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// The DeviceID as configured in the Sympholight Device Editor.
        /// </summary>
        public string HardwareIdentifier
        {
            get { return m_hardwareIdentifier; }
        }
        /// <summary>
        /// The name of the device.
        /// </summary>
        public string DisplayName
        {
            // An empty or null stored name yields a fixed fallback text, so readers always get a
            // non-empty name.
            get { return string.IsNullOrEmpty(m_displayName) ? A.OPS.K(9989) : m_displayName; }
            set
            {
                // Compares with the raw field, not the fallback, so setting the same value raises
                // no event. This check also ends the loop with the tree: the tree sets this name,
                // this sets the tree, and the second pass stops here.
                if (value != m_displayName)
                {
                    var oldName = m_displayName;
                    m_displayName = value;
                    DisplayNameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldName, m_displayName));
                    if (m_tree.DisplayName != value)
                    {
                        // Snapshot taken before the rename so listeners get the previous tree
                        // state as OldValue.
                        HierarchyElement oldTree = new HierarchyElement(m_tree);
                        m_tree.DisplayName = value;
                        TreeHierarchyChanged?.Invoke(this, new ValueChangedEventArgs<HierarchyElement>(oldTree, m_tree));
                    }
                }
            }
        }

        /// <summary>
        /// The device type of this instance.
        /// </summary>
        public string Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// The block type of this instance.
        /// </summary>
        public IBlockType BlockType
        {
            get { return m_blockType; }
        }

        /// <summary>
        /// Provides the root hierarchy tree element that this epic identifier resides in, used for full display name retrieval.
        /// </summary>
        /// <remarks>The display name of the provided hierarchy root element is kept synchronised with the <see cref="DisplayNameChanged"/> property of the target instance.</remarks>
        public HierarchyElement TreeHierarchy
        {
            get { return m_tree; }
            set
            {
                HierarchyElement oldValue = m_tree;
                // Unhooks from the old tree first; otherwise a later rename of the old tree would
                // still rename this instance. A null value throws on the next line.
                m_tree.DisplayNameChanged -= Tree_DisplayNameChanged;
                m_tree = value;
                m_tree.DisplayNameChanged += Tree_DisplayNameChanged;
                TreeHierarchyChanged?.Invoke(this, new ValueChangedEventArgs<HierarchyElement>(oldValue, m_tree));
                
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes all delegates from the <see cref="DisplayNameChanged"/> event.
        /// </summary>
        public void DeleteAllDisplayNameChangedDelegates()
        {
            // Also detaches from the tree, so after this call tree renames no longer reach this
            // instance. TreeHierarchyChanged subscribers are kept.
            m_tree.DisplayNameChanged -= Tree_DisplayNameChanged;
            DisplayNameChanged = null;
        }
        #endregion

        #region Callbacks

        void Tree_DisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            DisplayName = e.NewValue;
        }
        #endregion
    }

    /// <summary>
    /// Provides data regarding the an event in which the target instance collection counter for a certain device type changed.
    /// </summary>
    public sealed class TargetInstanceCollectionChangedEventArgs : NotifyCollectionChangedEventArgs
    {
        /// <summary>
        /// Block type the change belongs to; receivers compare it with their own type to ignore
        /// other changes.
        /// </summary>
        private readonly IBlockType m_type;

        /// <summary>
        /// Constructor for reset action
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action)
            : base(action)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for single item
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, Object changedItem)
            : base(action, changedItem)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for single item
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, Object changedItem, int index)
            : base(action, changedItem, index)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for multiple items
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, IList changedItems)
            : base(action, changedItems)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for multiple items
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, IList changedItems, int startingIndex)
            : base(action, changedItems, startingIndex)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for single item replacement
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, Object newItem, Object oldItem)
            : base(action, newItem, oldItem)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for single item replacement
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, Object newItem, Object oldItem, int index)
            : base(action, newItem, oldItem, index)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for multiple item replacement
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, IList newItems, IList oldItems)
            : base(action, newItems, oldItems)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for multiple item replacement
        /// </summary>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int startingIndex)
            : base(action, newItems, oldItems, startingIndex)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for changes on a single item
        /// </summary>
        /// <param name="changedItem">The item affected by the change.</param>
        /// <param name="index">The destination index of the item in the new collection.</param>
        /// <param name="oldIndex">The source index of the item in the old collection.</param>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, Object changedItem, int index, int oldIndex)
            : base(action, changedItem, index, oldIndex)
        {
            m_type = type;
        }

        /// <summary>
        /// Constructor for changes involving multiple items
        /// </summary>
        /// <param name="changedItems">The items affected by the change.</param>
        /// <param name="index">The destination index of the items in the new collection.</param>
        /// <param name="oldIndex">The source index of the items in the old collection.</param>
        public TargetInstanceCollectionChangedEventArgs(IBlockType type, NotifyCollectionChangedAction action, IList changedItems, int index, int oldIndex)
            : base(action, changedItems, index, oldIndex)
        {
            m_type = type;
        }

        /// <summary>
        ///  Gets the device type that this event data refers to.
        /// </summary>
        public IBlockType Type
        {
            get
            {
                return m_type;
            }
        }
    }
}
