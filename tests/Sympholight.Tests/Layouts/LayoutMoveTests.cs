using System;
using System.Collections.Generic;
using Torverex.Devices.Arrangement;
using Xunit;

namespace Sympholight.Tests.Layouts
{
    public class LayoutMoveTests
    {
        /// <summary>
        /// Moving elements by an offset (the layout move command's step) shifts only those elements
        /// and announces it between LayoutChanging and LayoutChanged, naming their indices.
        /// </summary>
        [Fact]
        public void MovedElementsShiftAndAreAnnouncedByIndexBetweenChangingAndChanged()
        {
            var layout = new LayoutModel().CreateLayout(Guid.NewGuid(), "Stage", 2, 250, 250, false);
            layout.AddItems(false,
                new LayoutLabel(layout, "A", "", 10, 10, Guid.NewGuid(), 1, 2, 0, 0, 0, 0),
                new LayoutLabel(layout, "B", "", 10, 10, Guid.NewGuid(), 5, 5, 0, 0, 0, 0));
            var events = new List<string>();
            layout.LayoutChanging += (s, e) => events.Add("changing");
            layout.LayoutElementsMoved += (s, e) => events.Add("moved " + string.Join(",", e.AffectedItems));
            layout.LayoutChanged += (s, e) => events.Add("changed");

            layout.Move(new[] { 1 }, 10, -5, 0);

            Assert.Equal(new[] { "changing", "moved 1", "changed" }, events);
            Assert.Equal(15, layout.Elements[1].PosX);
            Assert.Equal(0, layout.Elements[1].PosY);
            Assert.Equal(1, layout.Elements[0].PosX);
        }
    }
}
