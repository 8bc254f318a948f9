// Stand-in for tusdotnet: keeps each upload as a file named by its id in one directory, with its
// length, metadata and expiry in files beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using tusdotnet.Interfaces;
using tusdotnet.Models;

namespace tusdotnet.Stores
{
    public class TusDiskStore : ITusStore, ITusReadableStore, ITusTerminationStore, ITusExpirationStore
    {
        private readonly string directoryPath;

        public TusDiskStore(string directoryPath)
        {
            this.directoryPath = directoryPath;
        }

        public Task<string> CreateFileAsync(long uploadLength, string metadata, CancellationToken cancellationToken)
        {
            var fileId = Guid.NewGuid().ToString("N");
            File.Create(DataPath(fileId)).Dispose();
            File.WriteAllText(DataPath(fileId) + ".uploadlength", uploadLength.ToString(CultureInfo.InvariantCulture));
            File.WriteAllText(DataPath(fileId) + ".metadata", metadata ?? string.Empty);
            return Task.FromResult(fileId);
        }

        public Task<bool> FileExistAsync(string fileId, CancellationToken cancellationToken)
            => Task.FromResult(IsValidId(fileId) && File.Exists(DataPath(fileId)));

        public Task<long?> GetUploadLengthAsync(string fileId, CancellationToken cancellationToken)
        {
            var path = DataPath(fileId) + ".uploadlength";
            return Task.FromResult(File.Exists(path) ? long.Parse(File.ReadAllText(path), CultureInfo.InvariantCulture) : (long?)null);
        }

        public Task<long> GetUploadOffsetAsync(string fileId, CancellationToken cancellationToken)
            => Task.FromResult(new FileInfo(DataPath(fileId)).Length);

        public Task<string> GetUploadMetadataAsync(string fileId, CancellationToken cancellationToken)
        {
            var path = DataPath(fileId) + ".metadata";
            return Task.FromResult(File.Exists(path) ? File.ReadAllText(path) : null);
        }

        public async Task<long> AppendDataAsync(string fileId, Stream stream, CancellationToken cancellationToken)
        {
            var uploadLength = await GetUploadLengthAsync(fileId, cancellationToken);
            long written = 0;
            using (var file = new FileStream(DataPath(fileId), FileMode.Append, FileAccess.Write))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    if (uploadLength.HasValue && file.Length + read > uploadLength.Value)
                    {
                        throw new InvalidOperationException("Request contains more data than the file's upload length.");
                    }

                    await file.WriteAsync(buffer, 0, read, cancellationToken);
                    written += read;
                }
            }

            return written;
        }

        public Task<ITusFile> GetFileAsync(string fileId, CancellationToken cancellationToken)
            => Task.FromResult<ITusFile>(File.Exists(DataPath(fileId)) ? new TusDiskFile(this, fileId) : null);

        public Task DeleteFileAsync(string fileId, CancellationToken cancellationToken)
        {
            foreach (var path in new[] { DataPath(fileId), DataPath(fileId) + ".uploadlength", DataPath(fileId) + ".metadata", DataPath(fileId) + ".expiration" })
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            return Task.CompletedTask;
        }

        public Task SetExpirationAsync(string fileId, DateTimeOffset expires, CancellationToken cancellationToken)
        {
            File.WriteAllText(DataPath(fileId) + ".expiration", expires.ToString("O", CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        public Task<DateTimeOffset?> GetExpirationAsync(string fileId, CancellationToken cancellationToken)
        {
            var path = DataPath(fileId) + ".expiration";
            return Task.FromResult(File.Exists(path) ? DateTimeOffset.Parse(File.ReadAllText(path), CultureInfo.InvariantCulture) : (DateTimeOffset?)null);
        }

        private string DataPath(string fileId) => Path.Combine(directoryPath, fileId);

        private static bool IsValidId(string fileId) => Guid.TryParseExact(fileId, "N", out _);

        private sealed class TusDiskFile : ITusFile
        {
            private readonly TusDiskStore store;

            public TusDiskFile(TusDiskStore store, string id)
            {
                this.store = store;
                Id = id;
            }

            public string Id { get; }

            public Task<Stream> GetContentAsync(CancellationToken cancellationToken)
                => Task.FromResult<Stream>(File.OpenRead(store.DataPath(Id)));

            public async Task<Dictionary<string, Metadata>> GetMetadataAsync(CancellationToken cancellationToken)
                => Metadata.Parse(await store.GetUploadMetadataAsync(Id, cancellationToken));
        }
    }
}
