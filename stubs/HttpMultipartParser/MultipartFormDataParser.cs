// Stand-in for the HttpMultipartParser library: parses a whole multipart/form-data body at once,
// keeping its files in memory.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace HttpMultipartParser
{
    public class MultipartFormDataParser
    {
        public MultipartFormDataParser(Stream stream)
            : this(stream, Encoding.UTF8)
        {
        }

        public MultipartFormDataParser(Stream stream, Encoding encoding)
        {
            this.Files = new List<FilePart>();
            this.Parameters = new List<ParameterPart>();
            var streams = new Dictionary<string, MemoryStream>();
            var parser = new StreamingMultipartFormDataParser(stream, encoding);
            parser.ParameterHandler += part => this.Parameters.Add(part);
            parser.FileHandler += (name, fileName, contentType, disposition, buffer, bytes) =>
            {
                string key = name + "\n" + fileName;
                if (!streams.TryGetValue(key, out MemoryStream data))
                {
                    data = new MemoryStream();
                    streams.Add(key, data);
                    this.Files.Add(new FilePart(name, fileName, data, contentType));
                }
                data.Write(buffer, 0, bytes);
            };
            parser.Run();
            foreach (MemoryStream data in streams.Values)
            {
                data.Position = 0;
            }
        }

        public List<FilePart> Files { get; }

        public List<ParameterPart> Parameters { get; }

        /// <summary>The value of the first field of that name, or null.</summary>
        public string GetParameterValue(string name)
        {
            return this.Parameters.FirstOrDefault(p => p.Name == name)?.Data;
        }
    }
}
