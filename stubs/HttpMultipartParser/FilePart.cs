// Stand-in for the HttpMultipartParser library: a file part read into memory.
using System.IO;

namespace HttpMultipartParser
{
    public class FilePart
    {
        public FilePart(string name, string fileName, Stream data, string contentType)
        {
            this.Name = name;
            this.FileName = fileName;
            this.Data = data;
            this.ContentType = contentType;
        }

        public string Name { get; }

        public string FileName { get; }

        public string ContentType { get; }

        /// <summary>The part's content, positioned at its start.</summary>
        public Stream Data { get; }
    }
}
