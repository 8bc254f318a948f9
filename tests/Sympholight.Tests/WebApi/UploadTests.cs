using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Sympholight.Tests.WebApi
{
    public class UploadTests
    {
        private static HttpRequestMessage Tus(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("Tus-Resumable", "1.0.0");
            return request;
        }

        /// <summary>
        /// Creates an upload of the text's length with one more header, sends the text in one part
        /// and returns the upload's location.
        /// </summary>
        private static async Task<string> UploadAsync(WebApiHost host, string text, string header, string value)
        {
            var create = Tus(HttpMethod.Post, "/engineBase/media/upload");
            create.Headers.Add("Upload-Length", text.Length.ToString());
            create.Headers.Add(header, value);
            var created = await host.Client.SendAsync(create);
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            var location = created.Headers.Location.ToString();
            var patch = Tus(new HttpMethod("PATCH"), location);
            patch.Headers.Add("Upload-Offset", "0");
            patch.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(text));
            patch.Content.Headers.ContentType = new MediaTypeHeaderValue("application/offset+octet-stream");
            Assert.Equal(HttpStatusCode.NoContent, (await host.Client.SendAsync(patch)).StatusCode);
            return location;
        }

        [Fact]
        public async Task ATusUploadLandsInTheMediaFolder()
        {
            using (var host = new WebApiHost())
            {
                var create = Tus(HttpMethod.Post, "/engineBase/media/upload");
                create.Headers.Add("Upload-Length", "5");
                create.Headers.Add("Upload-Metadata", "name " + Convert.ToBase64String(Encoding.UTF8.GetBytes("../clip.txt")));
                Assert.Equal(HttpStatusCode.Unauthorized, (await host.Client.SendAsync(create)).StatusCode);

                await host.AuthorizeAsync();
                var unnamed = Tus(HttpMethod.Post, "/engineBase/media/upload");
                unnamed.Headers.Add("Upload-Length", "5");
                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.SendAsync(unnamed)).StatusCode);

                create = Tus(HttpMethod.Post, "/engineBase/media/upload");
                create.Headers.Add("Upload-Length", "5");
                create.Headers.Add("Upload-Metadata", "name " + Convert.ToBase64String(Encoding.UTF8.GetBytes("../clip.txt")));
                var created = await host.Client.SendAsync(create);
                Assert.Equal(HttpStatusCode.Created, created.StatusCode);
                var location = created.Headers.Location.ToString();

                foreach (var (offset, part) in new[] { (0, "hel"), (3, "lo") })
                {
                    var patch = Tus(new HttpMethod("PATCH"), location);
                    patch.Headers.Add("Upload-Offset", offset.ToString());
                    patch.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(part));
                    patch.Content.Headers.ContentType = new MediaTypeHeaderValue("application/offset+octet-stream");
                    Assert.Equal(HttpStatusCode.NoContent, (await host.Client.SendAsync(patch)).StatusCode);
                }

                var media = Path.Combine(host.Configuration.UserStorageDirectory, "Media");
                Assert.Equal("hello", File.ReadAllText(Path.Combine(media, "clip.txt")));
                Assert.Empty(Directory.GetFiles(Path.Combine(media, "upload")));
                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.SendAsync(Tus(HttpMethod.Head, location))).StatusCode);
            }
        }

        [Fact]
        public async Task APartialUploadWithoutANameIsKeptForConcatenation()
        {
            using (var host = new WebApiHost())
            {
                await host.AuthorizeAsync();
                var location = await UploadAsync(host, "hello", "Upload-Concat", "partial");
                var head = await host.Client.SendAsync(Tus(HttpMethod.Head, location));
                Assert.Equal(HttpStatusCode.OK, head.StatusCode);
                Assert.Equal("5", head.Headers.GetValues("Upload-Offset").Single());
            }
        }

        [Fact]
        public async Task AnUploadThatCannotBeMovedStaysInTheStore()
        {
            using (var host = new WebApiHost())
            {
                await host.AuthorizeAsync();
                // A folder of the upload's name in the media folder makes the move fail.
                Directory.CreateDirectory(Path.Combine(host.Configuration.UserStorageDirectory, "Media", "clip.txt"));
                var location = await UploadAsync(host, "hello", "Upload-Metadata", "name " + Convert.ToBase64String(Encoding.UTF8.GetBytes("clip.txt")));
                Assert.Equal(HttpStatusCode.OK, (await host.Client.SendAsync(Tus(HttpMethod.Head, location))).StatusCode);
            }
        }
    }
}
