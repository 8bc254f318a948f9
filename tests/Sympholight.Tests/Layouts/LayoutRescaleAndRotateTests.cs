using System;
using Torverex.Devices.Arrangement;
using Xunit;

namespace Sympholight.Tests.Layouts
{
    public class LayoutRescaleAndRotateTests
    {
        private static Layout TwoLabels()
        {
            var layout = new LayoutModel().CreateLayout(Guid.NewGuid(), "Stage", 3, 250, 250, false);
            layout.AddItems(false,
                new LayoutLabel(layout, "A", "", 10, 4, Guid.NewGuid(), 1, 2, 0, 0, 0, 0),
                new LayoutLabel(layout, "B", "", 10, 4, Guid.NewGuid(), 5, 5, 0, 0, 0, 0));
            return layout;
        }

        /// <summary>
        /// Rescaling (the stretch command's step) scales the position about the centre and the
        /// size; the reciprocal factor (its undo) brings both back.
        /// </summary>
        [Fact]
        public void RescaleScalesPositionAboutTheCentreAndSizeAndTheReciprocalRestoresThem()
        {
            var layout = TwoLabels();

            layout.Rescale(new[] { 0 }, 3, 2, 0, 2);

            Assert.Equal(-1, layout.Elements[0].PosX);
            Assert.Equal(2, layout.Elements[0].PosY);
            Assert.Equal(20, layout.Elements[0].Width);
            Assert.Equal(8, layout.Elements[0].Height);
            Assert.Equal(5, layout.Elements[1].PosX);

            layout.Rescale(new[] { 0 }, 3, 2, 0, 0.5);
            Assert.Equal(1, layout.Elements[0].PosX);
            Assert.Equal(10, layout.Elements[0].Width);
        }

        /// <summary>
        /// An absolute pan about a centre (the rotate-with-centre command's step) sets the angle and
        /// turns the position by the change; the earlier angle (its undo) turns it back.
        /// </summary>
        [Fact]
        public void RotateAbsoluteWithCenterSetsTheAngleAndTurnsThePositionByTheChange()
        {
            var layout = TwoLabels();

            layout.RotateAbsoluteWithCenter(new[] { 0 }, 1, 0, 0, new[] { Math.PI / 2 }, new[] { 0.0 }, new[] { 0.0 });

            Assert.Equal(Math.PI / 2, layout.Elements[0].RotZ);
            Assert.Equal(-1, layout.Elements[0].PosX, 9);
            Assert.Equal(0, layout.Elements[0].PosY, 9);
            Assert.Equal(5, layout.Elements[1].PosX);

            layout.RotateAbsoluteWithCenter(new[] { 0 }, 1, 0, 0, new[] { 0.0 }, new[] { 0.0 }, new[] { 0.0 });
            Assert.Equal(0, layout.Elements[0].RotZ);
            Assert.Equal(1, layout.Elements[0].PosX, 9);
            Assert.Equal(2, layout.Elements[0].PosY, 9);
        }
    }
}
