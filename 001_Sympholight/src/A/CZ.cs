/*
 * Wraps an existing Scene as a scene model. The name reads and writes through to that Scene, and
 * the constructor copies its target group, device functions and touched devices.
 */
using Torverex.Base.Collections;
using Torverex.Content.Model;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.Arrangement;
using System.Collections.Generic;
using System.Linq;

namespace A
{
	internal sealed class CZ : BZ
	{
		public override string Name
		{
			get
			{
				return IQ.Name;
			}
			set
			{
				IQ.Name = value;
				QQ();
			}
		}

		public CZ(SceneModel a, Scene b, MZ d, DesignTimeContent e)
			: base(a)
        {
			IQ = b;
			Editor = d;
			PreviewContent = e;
			Group = b.TargetGroup;
			DeviceFunctions = b.DeviceFunctions;
			// The touched devices go into a new set, so adding to this set leaves the scene's own
			// collection unchanged.
			TouchedDevices = new HashSet<IDeviceFunction>(IQ.TouchedDevices.ToArray());
		}
	}
}
