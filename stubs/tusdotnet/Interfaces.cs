// Stand-in for tusdotnet: the store and file contracts the web API uses.
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using tusdotnet.Models;

namespace tusdotnet.Interfaces
{
    public interface ITusStore
    {
        Task<string> CreateFileAsync(long uploadLength, string metadata, CancellationToken cancellationToken);

        Task<bool> FileExistAsync(string fileId, CancellationToken cancellationToken);

        Task<long?> GetUploadLengthAsync(string fileId, CancellationToken cancellationToken);

        Task<long> GetUploadOffsetAsync(string fileId, CancellationToken cancellationToken);

        Task<string> GetUploadMetadataAsync(string fileId, CancellationToken cancellationToken);

        Task<long> AppendDataAsync(string fileId, Stream stream, CancellationToken cancellationToken);
    }

    public interface ITusReadableStore
    {
        Task<ITusFile> GetFileAsync(string fileId, CancellationToken cancellationToken);
    }

    public interface ITusTerminationStore
    {
        Task DeleteFileAsync(string fileId, CancellationToken cancellationToken);
    }

    public interface ITusExpirationStore
    {
        Task SetExpirationAsync(string fileId, System.DateTimeOffset expires, CancellationToken cancellationToken);

        Task<System.DateTimeOffset?> GetExpirationAsync(string fileId, CancellationToken cancellationToken);
    }

    public interface ITusFile
    {
        string Id { get; }

        Task<Stream> GetContentAsync(CancellationToken cancellationToken);

        Task<Dictionary<string, Metadata>> GetMetadataAsync(CancellationToken cancellationToken);
    }
}
