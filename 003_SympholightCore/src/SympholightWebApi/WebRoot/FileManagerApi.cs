/*
 * Holds FileUploadResult, a settable record of one uploaded file's local path, file name and
 * length in bytes.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using HttpMultipartParser;
using Newtonsoft.Json.Linq;
using SympholightCore;

namespace SympholightWebApi.WebRoot
{
    public class FileManagerApi
    {
        public class FileUploadResult
        {
            public string LocalPath { get; set; }
            public string FileName { get; set; }
            public long FileLength { get; set; }
        }
    }
}
