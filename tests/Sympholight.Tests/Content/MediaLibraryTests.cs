using System;
using System.IO;
using System.Linq;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Xunit;

namespace Sympholight.Tests.Content
{
    public class MediaLibraryTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "sympholight-media-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        private string SourceFile(string name, string content)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void AddedMediaIsStoredAndTheLibraryReadsBackWithItsTree()
        {
            var manager = new MediaManager(Path.Combine(_root, "lib"));
            var folder = manager.Add(this, "Images", null, Guid.Empty, MediaTopologyType.Node, MediaFileType.None);
            var image = (IMediaLibraryImageItemInternal)manager.Add(this, "Logo", SourceFile("logo.png", "png data"), folder.Id, MediaTopologyType.Leaf, MediaFileType.Image);

            Assert.True(File.Exists(Path.Combine(manager.LibraryRootPath, image.TranscodedFilePath)));

            var reopened = new MediaManager(Path.Combine(_root, "lib"));
            Assert.False(reopened.LibraryLoadError);
            var readImage = (IMediaLibraryImageItemInternal)reopened.FindById(image.Id);
            Assert.Equal("Logo", readImage.DisplayName);
            Assert.Equal(image.Hash, readImage.Hash);
            Assert.Equal(folder.Id, readImage.Parent.Id);
            Assert.Single(reopened.GetMediaItems());
        }

        [Fact]
        public void TidyUpRemovesUnusedMediaAndTheirFilesButKeepsUsedOnesAndFolders()
        {
            var manager = new MediaManager(Path.Combine(_root, "lib"));
            var folder = manager.Add(this, "Images", null, Guid.Empty, MediaTopologyType.Node, MediaFileType.None);
            var used = (IMediaLibraryImageItemInternal)manager.Add(this, "Used", SourceFile("a.png", "a"), folder.Id, MediaTopologyType.Leaf, MediaFileType.Image);
            var unused = (IMediaLibraryImageItemInternal)manager.Add(this, "Unused", SourceFile("b.png", "b"), folder.Id, MediaTopologyType.Leaf, MediaFileType.Image);

            manager.TidyUp(new[] { used });

            Assert.Null(manager.FindById(unused.Id));
            Assert.False(File.Exists(Path.Combine(manager.LibraryRootPath, unused.TranscodedFilePath)));
            Assert.NotNull(manager.FindById(used.Id));
            Assert.NotNull(manager.FindById(folder.Id));
        }

        [Fact]
        public void RemovingAFolderRemovesItsMediaAndOnlyTheFilesNoOtherMediumNames()
        {
            var manager = new MediaManager(Path.Combine(_root, "lib"));
            var folder = manager.Add(this, "Images", null, Guid.Empty, MediaTopologyType.Node, MediaFileType.None);
            var inFolder = (IMediaLibraryImageItemInternal)manager.Add(this, "A", SourceFile("a.png", "a"), folder.Id, MediaTopologyType.MediaFile, MediaFileType.Image);
            var only = (IMediaLibraryImageItemInternal)manager.Add(this, "B", SourceFile("b.png", "b"), folder.Id, MediaTopologyType.MediaFile, MediaFileType.Image);
            var sameFile = manager.Add(this, "A again", SourceFile("a.png", "a"), Guid.Empty, MediaTopologyType.MediaFile, MediaFileType.Image);

            manager.Remove(folder.Id);

            Assert.Null(manager.FindById(inFolder.Id));
            Assert.False(File.Exists(Path.Combine(manager.LibraryRootPath, only.TranscodedFilePath)));
            Assert.True(File.Exists(Path.Combine(manager.LibraryRootPath, inFolder.TranscodedFilePath)));
            Assert.Equal(new[] { sameFile.Id }, new MediaManager(manager.LibraryRootPath).Library.Elements.Select(e => e.Id));
        }

        [Fact]
        public void UnreadableLibraryIsReportedAndResetStartsAnEmptyOne()
        {
            Directory.CreateDirectory(_root);
            File.WriteAllText(Path.Combine(_root, MediaManager.LibraryFileName), "not xml");

            var manager = new MediaManager(_root);
            Assert.True(manager.LibraryLoadError);

            manager.ResetLibrary();
            Assert.False(new MediaManager(_root).LibraryLoadError);
            Assert.Empty(manager.Library.Elements);
        }

        [Fact]
        public void AnItemOfAnotherLibraryIsTheSameNodeOnlyUnderTheSameFolderPath()
        {
            // As the upload handlers match an uploaded library against this machine's one.
            var local = new MediaManager(Path.Combine(_root, "local"));
            var remote = new MediaManager(Path.Combine(_root, "remote"));
            var localFolder = local.Add(this, "Images", null, Guid.Empty, MediaTopologyType.Node, MediaFileType.None);
            var localLogo = local.Add(this, "Logo", SourceFile("logo.png", "png"), localFolder.Id, MediaTopologyType.Leaf, MediaFileType.Image);
            var remoteFolder = remote.Add(this, "Images", null, Guid.Empty, MediaTopologyType.Node, MediaFileType.None);
            var remoteLogo = remote.Add(this, "Logo", SourceFile("logo.png", "png"), remoteFolder.Id, MediaTopologyType.Leaf, MediaFileType.Image);
            var otherFolder = remote.Add(this, "Backgrounds", null, Guid.Empty, MediaTopologyType.Node, MediaFileType.None);
            var otherLogo = remote.Add(this, "Logo", SourceFile("logo.png", "png"), otherFolder.Id, MediaTopologyType.Leaf, MediaFileType.Image);

            Assert.NotEqual(localLogo.Id, remoteLogo.Id);
            Assert.True(localLogo.RepresentsSameNode(remoteLogo));
            Assert.False(localLogo.RepresentsSameNode(otherLogo));
            Assert.False(localLogo.RepresentsSameNode(remoteFolder));
        }
    }
}
