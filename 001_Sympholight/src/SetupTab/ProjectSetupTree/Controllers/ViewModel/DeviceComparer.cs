using System.Collections;
using Torverex.Base.Utils;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
  /// <summary>
  /// A simple comparer for ENet-Devices which compares only using
  /// DisplayName
  /// </summary>
  public class DeviceComparer
    : IComparer
  {
    public DeviceComparer() { }

    public int Compare(object x, object y)
    { 
      // SelectController (the unassigned endpoints group) always sorts first; when both sides are one, they are
      // equal.
      if (x is UnassignedEndpointsVm)
      {
        return y is UnassignedEndpointsVm ? 0 : -1;
      }
      else if (y is UnassignedEndpointsVm)
      {
        return 1;
      }

      // Names are compared logically, so "Ctrl2" sorts before "Ctrl10"; non-device items pass
      // null.
      return StringLogicalComparer.Compare(
        (x as NetworkDeviceViewModel)?.DisplayName
        , (y as NetworkDeviceViewModel)?.DisplayName
      );
    }
  }
}
