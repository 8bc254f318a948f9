using System;
using System.IO;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.DistributedData;
using Torverex.Controllers.DeviceManagement;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.ShowManagement
{
    public class LayoutImExPorterTests
    {
        /// <summary>
        /// A layout exported to a file and imported back becomes a new layout (a new ID, recorded
        /// for undo) with the same name, size and background label.
        /// </summary>
        [Fact]
        public void ALayoutExportedAndImportedBackIsANewLayoutWithTheSameLabel()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var layoutModel = new LayoutModel();
            var layout = layoutModel.CreateLayout(Guid.NewGuid(), "Stage", 2, 250, 250, false);
            layout.AddItems(true, new LayoutLabel(layout, "Bar", "", 100, 20, Guid.NewGuid(), 1, 2, 0, 0, 0, 0)
            {
                ForegroundColor = new ProPhotoColor(1f, 1f, 1f, 1f),
                BackgroundColor = new ProPhotoColor(0f, 0f, 0f, 1f)
            });
            var file = Path.GetTempFileName();
            try
            {
                var porter = new LayoutImExPorter(layoutModel, systemModel, devices);
                Assert.True(porter.ExportModelLayoutToFile(layout, file));

                var undo = new UndoRedoItems();
                Assert.True(porter.ImportFromFileToModelLayout(file, undo));

                Assert.Equal(2, layoutModel.Layouts.Count);
                var imported = layoutModel.Layouts.Single(l => l != layout);
                Assert.NotEqual(layout.ID, imported.ID);
                Assert.Equal("Stage", imported.Name);
                Assert.Equal(2, imported.Dimensions);
                var label = Assert.IsType<LayoutLabel>(Assert.Single(imported.Elements));
                Assert.Equal("Bar", label.Text);
                Assert.Equal(100, label.Width);
                Assert.Contains(undo.Items, item => item is UrAddLayoutItem);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
