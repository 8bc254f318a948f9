/*
 * Represents a device in the scene editor tree, either a single function or a group of functions
 * with one child model per member. The public constructors register the new model in the scene
 * model's Devices list; members built by the group constructor and copies built by the protected
 * constructor are not registered. Marking a model touched records its function in the scene
 * model's TouchedDevices, flags the scene dirty the first time a function is added, and passes the
 * flag down to all members. Channels are attached later through Channels, which makes this model
 * their parent.
 */
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Sympholight.Common;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;
using System;
using System.Collections.Generic;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Model
{
    public class DeviceModel : NotifyChangeBase
    {
        private readonly SceneModelBase mSceneEditor;
        private bool mIsTouched;
        private string mName;
        private bool mIsCollapsed;
        private string mItemIndex;
        private int mTargetIndex;
        private int[] mTargetIndices;
        private readonly IDeviceFunction mDeviceFunction;
        private IDeviceFunction[] mDeviceFunctions;
        private readonly DeviceModel mGroupDevice;
        private readonly DeviceModel[] mSubFunctions;
        private ChannelModel[] mChannels;

        /// <summary>
        /// True for a group model and for copies of one, since only those hold a member array.
        /// </summary>
        public bool IsGroupElement =>SubFunctions!=null;
        /// <summary>
        /// False only for members created by the group constructor, or copies of them.
        /// </summary>
        public bool IsSingleElement => GroupDevice == null;

        public bool IsCollapsed
        {
            get { return mIsCollapsed; }
            // Writes the field without a change notification; IsExpanded is the setter that
            // notifies.
            set { mIsCollapsed = value; }
        }
        public bool IsTouched
        {
            get
            {
                return mIsTouched;
            }
            set
            {
                mIsTouched = value;
                if (mIsTouched) 
                { 
                    // The scene model's set reports whether the function was new, so IsDirty is
                    // set only on the first touch of each function; setting false adds nothing.
                    if(mSceneEditor.TouchedDevices.Add(DeviceFunction))
                    {
                        mSceneEditor.IsDirty = true;
                    } 
                }

                // Members take the same value, so touching a group records every member function,
                // each checked against the set on its own.
                if (SubFunctions != null)
                {
                    foreach (var subFunction in SubFunctions)
                    {
                        subFunction.IsTouched = value;
                    }
                }
            }
        }

        internal DeviceModel(IDeviceFunction[] functions, int[] targetIndices, SceneModelBase sceneEditor) : base(null)
        {
            // Both checks throw before anything is registered, so a bad call leaves Devices
            // unchanged.
            if (functions == null || functions.Length <= 0) throw new InvalidOperationException("The device function must not be null.");
            if (targetIndices == null || functions.Length != targetIndices.Length) throw new InvalidOperationException("Target indices must have the same length as the functions array");
            mSceneEditor = sceneEditor;
            mSceneEditor.Devices.Add(this);
            ItemIndex = "";
            // The first function and index stand for the whole group, and that function's device
            // supplies the name.
            mDeviceFunction = functions[0];
            DeviceFunctions = functions;
            TargetIndex = targetIndices[0];
            TargetIndices = targetIndices;
            mName = DeviceFunction.BusInterface.Device.Name;

            mSubFunctions = new DeviceModel[functions.Length];
            // For functions [f0, f1] with indices [4, 7], the group gets TargetIndex 4, and the
            // members get ItemIndex "1" and "2" with TargetIndex 4 and 7.
            for(var i = 0; i<functions.Length; i++)
            {
                SubFunctions[i] = new DeviceModel(functions[i],i,targetIndices[i], this);
            }
        }

        /// <summary>
        /// Builds a standalone single-function model; it has no members, so IsGroupElement is
        /// false, and no group, so IsSingleElement is true.
        /// </summary>
        internal DeviceModel(IDeviceFunction function, int index, SceneModelBase sceneEditor) : base(null)
        {
            if (function == null) throw new InvalidOperationException("The device function must not be null.");
            mSceneEditor = sceneEditor;
            mSceneEditor.Devices.Add(this);
            ItemIndex = "";
            mDeviceFunction = function;
            DeviceFunctions = new IDeviceFunction[] { function};
            TargetIndex = index;
            TargetIndices = new int[] { index };
            mName = DeviceFunction.BusInterface.Device.Name;
        }

        private DeviceModel(IDeviceFunction function, int itemIndex, int targetIndex, DeviceModel groupModel) : base(null)
        {
            if (function == null) throw new InvalidOperationException("The device function must not be null.");
            mSceneEditor = groupModel.mSceneEditor;
            mGroupDevice = groupModel;
            // The 1-based position is stored as text, while top-level models keep an empty string.
            ItemIndex = (itemIndex + 1).ToString();
            TargetIndex = targetIndex;
            TargetIndices = new int[] { targetIndex};
            mDeviceFunction = function;
            DeviceFunctions = new IDeviceFunction[] { function };
            mName = DeviceFunction.BusInterface.Device.Name;
        }

        public string ItemIndex
        {
            get { return mItemIndex; }
            private set 
            {
                mItemIndex = value;
            }
        }
        public int TargetIndex
        {
            get { return mTargetIndex; }
            set { mTargetIndex = value; }
        }
        public int[] TargetIndices
        {
            get { return mTargetIndices; }
            set { mTargetIndices = value; }
        }

        public IDeviceFunction DeviceFunction
        {
            get { return mDeviceFunction; }
        }
        public IDeviceFunction[] DeviceFunctions
        {
            get { return mDeviceFunctions; }
            private set { mDeviceFunctions = value; }
        }
        public DeviceModel GroupDevice
        {
            get { return mGroupDevice; }
        }
        /// <summary>
        /// Get the sub-devivices of this device.
        /// </summary>
        public DeviceModel[] SubFunctions
        {
            get { return mSubFunctions; }
        }


        /// <summary>
        /// The channels shown for this device, in their order; each channel gets this model as
        /// its parent.
        /// </summary>
        internal ChannelModel[] Channels
        {
            get { return mChannels; }
            set
            {
                // A null assignment becomes an empty array, so Channels is never null after the
                // first set; before that, the getter can still return null.
                mChannels = value ?? new ChannelModel[0];
                foreach (ChannelModel channel in mChannels)
                {
                    channel.Parent = this;
                }
            }
        }

        /// <summary>
        /// Builds the editor model shown for a scene device: it edits the same function, in the
        /// same scene and group, as the given model.
        /// </summary>
        protected DeviceModel(DeviceModel sceneDevice) : base(null)
        {
            if (sceneDevice == null) throw new InvalidOperationException("The device model must not be null.");
            mSceneEditor = sceneDevice.mSceneEditor;
            mGroupDevice = sceneDevice.mGroupDevice;
            // Arrays are shared by reference, so the copy and the original hold the same member
            // models; channels, touched and collapsed state are not copied.
            mSubFunctions = sceneDevice.mSubFunctions;
            ItemIndex = sceneDevice.ItemIndex;
            mDeviceFunction = sceneDevice.DeviceFunction;
            DeviceFunctions = sceneDevice.DeviceFunctions;
            TargetIndex = sceneDevice.TargetIndex;
            TargetIndices = sceneDevice.TargetIndices;
            mName = sceneDevice.Name;
        }

        internal DeviceCategory ParentCategory { get; set; }

        /// <summary>
        /// The system device of the function; a category finds its models by it.
        /// </summary>
        public object Key => DeviceFunction.BusInterface.Device;

        public DeviceModel Parent => GroupDevice;

        public bool IsExpanded
        {
            // IsExpanded is stored inverted in the collapsed field, so the two properties always
            // read as opposites.
            get { return !IsCollapsed; }
            set
            {
                bool collapsed = !value;
                SetProperty(ref mIsCollapsed, collapsed, nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Arrays implement IList&lt;T&gt;, so the member array is returned as is and stays
        /// fixed-size; a model without members yields an empty array.
        /// </summary>
        public IList<DeviceModel> SubDevices => (IList<DeviceModel>)SubFunctions ?? new DeviceModel[0];

        public void ClearMemberSelections()
        {
            // Channels may still be null if never assigned, hence the empty fallback.
            foreach (ChannelModel channel in Channels ?? new ChannelModel[0])
            {
                channel.IsSelected = false;
            }

            // Recurses depth-first through members, so clearing a group also clears selection on
            // every member's channels.
            foreach (DeviceModel subDevice in SubDevices)
            {
                subDevice.ClearMemberSelections();
            }
        }

        public string Name
        {
            get { return mName; }
            set
            {
                SetProperty(ref mName, value, nameof(Name));
            }
        }
    }
}
