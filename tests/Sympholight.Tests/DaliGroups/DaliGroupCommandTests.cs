using System;
using System.Collections.Generic;
using System.Threading;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dali;
using Xunit;

namespace Sympholight.Tests.DaliGroups
{
    [Collection(nameof(StandInNetwork))]
    public class DaliGroupCommandTests
    {
        [Fact]
        public void AGroupCommandReachesTheBallastsOfTheGroupOnly()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var first = new DaliBallastStandIn(3);
                var second = new DaliBallastStandIn(17);
                var outside = new DaliBallastStandIn(63);
                standIn.DaliLines[1] = new List<DaliBallastStandIn> { first, second, outside };
                var outsideLevel = outside.Level;

                using (var layer = new ControllerLayer(network, 1))
                using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                using (var daliManager = new DaliManager())
                {
                    daliInterfaces.Initialize();
                    var lineId = Guid.NewGuid();
                    var line = daliManager.AddDaliLine(lineId, DaliLineInputType.Poll, TaskManageType.External);
                    line.Interface = Assert.Single(daliInterfaces.Interfaces);
                    line.Connect(1);
                    line.StartEngineThread();

                    var ids = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
                    daliManager.AddVirtualDevice(ids[0], lineId, DaliBallastColorType.None, DaliProtocolType.Ballast, 3, "Left", false);
                    daliManager.AddVirtualDevice(ids[1], lineId, DaliBallastColorType.None, DaliProtocolType.Ballast, 17, "Right", false);
                    daliManager.AddVirtualDevice(ids[2], lineId, DaliBallastColorType.None, DaliProtocolType.Ballast, 63, "Hall", false);
                    var groupId = Guid.NewGuid();
                    daliManager.AddVirtualGroup(groupId, "Stage", false);
                    daliManager.UpdateVirtualGroupMembers(groupId, new HashSet<Guid> { ids[0], ids[1] }, true);
                    double target = -1;
                    daliManager.RegisterVirtualGroupTargetLightLevelChangedAction(groupId, (group, level) => target = level);

                    daliManager.ExecuteInstantGroupCommand(new DaliInstantGroupCommand(groupId, DaliInstantGroupCommand.GroupCommandType.DirectArcValue, 120, Guid.Empty, true));

                    for (var i = 0; i < 100 && (first.Level != 120 || second.Level != 120); i++)
                        Thread.Sleep(20);
                    Assert.Equal(120, first.Level);
                    Assert.Equal(120, second.Level);
                    Assert.Equal(outsideLevel, outside.Level);
                    Assert.Equal(120.0, target);
                    Assert.Equal(new HashSet<Guid> { ids[0], ids[1] }, daliManager.GetVirtualDeviceIdsFromVirtualGroup(groupId));
                }
            }
        }
    }
}
