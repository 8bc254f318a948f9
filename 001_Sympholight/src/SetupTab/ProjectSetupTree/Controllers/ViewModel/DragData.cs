using Torverex.Devices.Contracts.Internal.Configuration.Types;
using System.Collections;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    /// <summary>
    /// Data for drag and drop drag method
    /// </summary>
    public class DragData
    {
        #region Static members

        /// <summary>
        /// These keys are public static fields, not constants, so any code can reassign them; a
        /// drag source and its drop target must read the same value at the time of the drag.
        /// </summary>
        public static string AvailableItemData = "availableItemData";
        public static string InShowItemData = "inShowItemData";
        public static string DeviceTypeData = "deviceTypeData";

        #endregion

        #region Member
        /// <summary>
        /// Drag drop source, only in show devices can be the drag source
        /// </summary>
        private NetworkDeviceViewModel _dragSource;

        /// <summary>
        /// List of selected NetworkDeviceViewModel items
        /// </summary>
        private IList _selectedItems;

        /// <summary>
        /// Device type
        /// </summary>
        private ISystemDeviceType _deviceType;

        /// <summary>
        /// Available device
        /// </summary>
        private NetworkDeviceViewModel _availableDevice;

        #endregion

        #region Properties
        /// <summary>
        /// Drag drop source
        /// </summary>
        public NetworkDeviceViewModel DragSource
        {
            get { return _dragSource; }
            set { _dragSource = value; }
        }

        /// <summary>
        /// Selected items
        /// </summary>
        public IList SelectedItems
        {
            // No element type is enforced here; drop handlers cast each entry themselves, so
            // anything other than NetworkDeviceViewModel placed here fails only at the drop.
            get { return _selectedItems; }
            set { _selectedItems = value; }
        }

        /// <summary>
        /// Device to drop
        /// </summary>
        public ISystemDeviceType DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        /// <summary>
        /// AvailableDevice if the drag operation has been started from there
        /// </summary>
        public NetworkDeviceViewModel AvailableDevice
        {
            // Null unless the drag began in the available-devices list, which lets a drop handler
            // tell that case apart from a drag of in-show devices.
            get { return _availableDevice; }
            set { _availableDevice = value; }
        }

        #endregion
    }
}
