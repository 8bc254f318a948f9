using System;
using System.IO;
using System.Linq;
using SympholightCore.Workflow.Blocks.Rdm.PersistentCommand;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.RdmCommand;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class RdmCommandTemplateTests
    {
        [Fact]
        public void ALibraryStoredWithTheProgramIsReadWithItsCommands()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            var root = Path.Combine(Path.GetTempPath(), "slt-rdm-" + Guid.NewGuid().ToString("N"));
            try
            {
                var paths = new PathHelper(root, null, null);
                var folder = paths.GetPath(RootPathKind.UserAppdata, VersionedPath.VersionedPath, "Design Time Data\\RdmCommand");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "library.xml"),
                    "<RdmCommandTemplateLibrary Version=\"1\" Id=\"5f0c1c3e-1111-4c5e-9a44-2b3c4d5e6f70\" DisplayName=\"Stage\"><Commands>" +
                    "<Command Version=\"1\" Id=\"5f0c1c3e-2222-4c5e-9a44-2b3c4d5e6f70\" Pid=\"240\" CommandClass=\"RdmSet\" DisplayName=\"Start\" Description=\"Sets the DMX start address\"><Items>" +
                    "<UInt16Field DisplayName=\"Address\" Description=\"1 to 512\" Occurrence=\"1\" Min=\"1\" Max=\"512\" Default=\"1\" />" +
                    "<ByteCombobox DisplayName=\"Mode\" Description=\"\" Occurrence=\"1\" Default=\"1\"><Entries><Entry DisplayName=\"On\" Description=\"\" Value=\"1\" /></Entries></ByteCombobox>" +
                    "</Items></Command></Commands></RdmCommandTemplateLibrary>");

                var library = Assert.Single(new RdmCommandTemplateLibraryReader(paths).ImportTemplateLibraries());

                Assert.Equal("Stage", library.DisplayName);
                var command = Assert.Single(library.RdmCommands);
                Assert.Equal(240, command.Pid);
                Assert.Equal(RdmCommandClass.RdmSet, command.CommandClass);
                var address = Assert.IsType<RdmCommandTemplateItemUInt16Field>(command.RdmItems[0]);
                Assert.Equal(512, address.Max);
                var mode = Assert.IsType<RdmCommandTemplateItemByteCombobox>(command.RdmItems[1]);
                Assert.Equal("On", mode.RdmEntries.Single().DisplayName);
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ALibraryTakesOnlyCompleteTemplatesWithIdsOfTheirOwn()
        {
            var library = new RdmCommandTemplateLibrary();
            var id = Guid.NewGuid();
            library.AddCommandTemplate(new RdmCommandTemplate { Id = id, Pid = 130, DisplayName = "Label", Description = "Device label" });

            Assert.Throws<ArgumentException>(() => library.AddCommandTemplate(new RdmCommandTemplate { Id = id, Pid = 130, DisplayName = "Again", Description = "Same id" }));
            Assert.Throws<ArgumentException>(() => library.AddCommandTemplate(new RdmCommandTemplate { Id = Guid.NewGuid(), Pid = 0, DisplayName = "No PID", Description = "x" }));
            Assert.Throws<ArgumentException>(() => library.AddCommandTemplate(new RdmCommandTemplate { Id = Guid.NewGuid(), Pid = 1, DisplayName = "", Description = "x" }));
            Assert.Single(((IRdmCommandTemplateLibrary) library).RdmCommands);
        }
    }
}
