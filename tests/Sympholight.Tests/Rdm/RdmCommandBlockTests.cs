using System;
using System.IO;
using A;
using SympholightCore.Workflow.Blocks.Rdm.PersistentCommand;
using Sympholight.Tests.Workflow;
using Torverex.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Rdm
{
    /// <summary>
    /// The RDM command block as CoreLifetimeManager registers it: the designer's
    /// <see cref="RdmSenderBlockFactory"/> over the program's template library manager, run by
    /// <see cref="RdmPersistentCommandBlockFactory"/>. A new block lists the loaded libraries and
    /// picks the default one by an id that is a hidden string, so placing it stops there.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class RdmCommandBlockTests
    {
        [Fact]
        public void PlacingTheBlockStopsOnTheHiddenDefaultLibraryId()
        {
            var root = Path.Combine(Path.GetTempPath(), "slt-rdmblock-" + Guid.NewGuid().ToString("N"));
            try
            {
                Torverex.Base.SympholightInitialization.Initialize();
                var paths = new PathHelper(root, null, null);
                var folder = paths.GetPath(RootPathKind.UserAppdata, VersionedPath.VersionedPath, "Design Time Data\\RdmCommand");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "library.xml"),
                    "<RdmCommandTemplateLibrary Version=\"1\" Id=\"5f0c1c3e-1111-4c5e-9a44-2b3c4d5e6f70\" DisplayName=\"Stage\"><Commands>" +
                    "<Command Version=\"1\" Id=\"5f0c1c3e-2222-4c5e-9a44-2b3c4d5e6f70\" Pid=\"130\" CommandClass=\"RdmGet\" DisplayName=\"Label\" Description=\"\"><Items /></Command>" +
                    "</Commands></RdmCommandTemplateLibrary>");
                var libraries = new RdmCommandTemplateLibraryManager(new RdmCommandTemplateLibraryReader(paths));
                libraries.LoadPersistentLibraries();
                Assert.NotEmpty(libraries.Libraries);

                using var bench = new BlockTestBench();
                bench.Design.RegisterBlockFactory(new RdmSenderBlockFactory(libraries));
                bench.Runtime.RegisterBlockFactory(new RdmPersistentCommandBlockFactory(libraries));

                Assert.Throws<FormatException>(() => bench.Place(RdmPersistentCommandBlockDescriptors.ManufacturedBlockType));
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
