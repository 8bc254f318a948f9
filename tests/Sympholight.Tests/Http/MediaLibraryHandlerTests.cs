using System;
using System.IO;
using System.Net;
using System.Net.Http;
using SympholightCore.Http.Content;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Threading;
using Xunit;

namespace Sympholight.Tests.Http
{
    public class MediaLibraryHandlerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "sympholight-http-" + Guid.NewGuid().ToString("N"));

        public MediaLibraryHandlerTests()
        {
            Torverex.Base.SympholightInitialization.Initialize();
        }

        private sealed class CallingThread : ISynchronizationTarget
        {
            public void ExecuteSynchronized(Action action) => action();
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void APostedLibraryIsAnsweredWithTheMediaWhoseFilesAreMissing()
        {
            // the sending side's library: a folder with one image
            var sender = new MediaManager(Path.Combine(root, "sender"));
            var folder = sender.Add(this, "Images", null, Guid.Empty, MediaTopologyType.Node, MediaFileType.None);
            string source = Path.Combine(root, "logo.png");
            File.WriteAllText(source, "png data");
            var image = sender.Add(this, "Logo", source, folder.Id, MediaTopologyType.Leaf, MediaFileType.Image);

            // as SetupRestApi joins it: the media handler over the program's (empty) library
            var receiver = new MediaManager(Path.Combine(root, "receiver"));
            var server = HttpServerTests.StartServer(new HttpMediaLibraryHandler(null, receiver, new CallingThread(), null, null));
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    Assert.Equal(HttpStatusCode.BadRequest, client.GetAsync("/media/medialib").Result.StatusCode);

                    var library = new ByteArrayContent(File.ReadAllBytes(Path.Combine(sender.LibraryRootPath, MediaManager.LibraryFileName)));
                    var answer = client.PostAsync("/media/medialib", library).Result;
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    Assert.Equal(image.Id.ToString(), answer.Content.ReadAsStringAsync().Result.Trim());
                    Assert.Null(receiver.FindById(image.Id));
                    Assert.NotNull(receiver.FindById(folder.Id));
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
