// Stand-in for the product's renderer (Torverex.OldRenderEngine): a channel group as the renderer
// sees a layout group, with the device functions its elements carry; no channel mixing here.
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.OldRenderEngine.Engine.Channels.Specification
{
    /// <summary>
    /// The channels of one layout group: the functions of its class on the group's elements.
    /// </summary>
    public sealed class ChannelGroupSpec
    {
        public ChannelGroupSpec(Guid id, string name, IDeviceFunctionClass functionClass, IReadOnlyList<IDeviceFunction> items)
        {
            Id = id;
            Name = name;
            FunctionClass = functionClass;
            Items = items;
        }

        public Guid Id { get; }

        public string Name { get; internal set; }

        public IDeviceFunctionClass FunctionClass { get; }

        public IReadOnlyList<IDeviceFunction> Items { get; internal set; }
    }
}
