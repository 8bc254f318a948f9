// Stand-in for the HttpMultipartParser library: reads a multipart/form-data body part by part,
// handing file contents on in chunks as they arrive, so large uploads are never held whole.
using System;
using System.IO;
using System.Text;

namespace HttpMultipartParser
{
    public class StreamingMultipartFormDataParser
    {
        private const int BufferSize = 64 * 1024;
        private readonly Stream stream;
        private readonly Encoding encoding;
        private readonly byte[] buffer = new byte[BufferSize * 2];
        private int start;
        private int end;
        private bool endOfStream;

        public StreamingMultipartFormDataParser(Stream stream, Encoding encoding)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
            this.encoding = encoding ?? Encoding.UTF8;
        }

        public FileStreamDelegate FileHandler { get; set; }

        public ParameterDelegate ParameterHandler { get; set; }

        public StreamClosedDelegate StreamClosedHandler { get; set; }

        /// <summary>
        /// Parses the whole body, calling the handlers as parts arrive. The boundary is taken
        /// from the body's first line.
        /// </summary>
        public void Run()
        {
            string boundaryLine = this.ReadLine();
            while (boundaryLine != null && boundaryLine.Length == 0)
            {
                boundaryLine = this.ReadLine();
            }
            if (boundaryLine == null || !boundaryLine.StartsWith("--", StringComparison.Ordinal))
            {
                throw new InvalidDataException("The body does not start with a multipart boundary.");
            }
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n" + boundaryLine);

            while (true)
            {
                string name = null;
                string fileName = null;
                string contentType = null;
                string disposition = null;
                string line;
                while (!string.IsNullOrEmpty(line = this.ReadLine()))
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0)
                    {
                        continue;
                    }
                    string header = line.Substring(0, colon).Trim();
                    string value = line.Substring(colon + 1).Trim();
                    if (header.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                    {
                        disposition = value;
                        name = GetAttribute(value, "name");
                        fileName = GetAttribute(value, "filename");
                    }
                    else if (header.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = value;
                    }
                }
                if (line == null)
                {
                    throw new InvalidDataException("The body ends inside a part header.");
                }

                MemoryStream parameter = fileName == null ? new MemoryStream() : null;
                bool found = this.ReadUntil(delimiter, (data, offset, count) =>
                {
                    if (parameter != null)
                    {
                        parameter.Write(data, offset, count);
                    }
                    else if (this.FileHandler != null)
                    {
                        byte[] chunk = new byte[count];
                        Buffer.BlockCopy(data, offset, chunk, 0, count);
                        this.FileHandler(name, fileName, contentType ?? "text/plain", disposition, chunk, count);
                    }
                });
                if (!found)
                {
                    throw new InvalidDataException("The body ends inside a part.");
                }
                if (parameter != null && this.ParameterHandler != null)
                {
                    this.ParameterHandler(new ParameterPart(name, this.encoding.GetString(parameter.ToArray())));
                }

                // After the boundary: "--" closes the body, a line break starts the next part.
                string rest = this.ReadLine();
                if (rest == null || rest.StartsWith("--", StringComparison.Ordinal))
                {
                    break;
                }
            }

            this.StreamClosedHandler?.Invoke();
        }

        private static string GetAttribute(string header, string attribute)
        {
            foreach (string item in header.Split(';'))
            {
                string part = item.Trim();
                int equals = part.IndexOf('=');
                if (equals < 0 || !part.Substring(0, equals).Trim().Equals(attribute, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string value = part.Substring(equals + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                {
                    value = value.Substring(1, value.Length - 2);
                }
                return value;
            }
            return null;
        }

        private bool Fill()
        {
            if (this.endOfStream)
            {
                return false;
            }
            if (this.start > 0)
            {
                Buffer.BlockCopy(this.buffer, this.start, this.buffer, 0, this.end - this.start);
                this.end -= this.start;
                this.start = 0;
            }
            int read = this.stream.Read(this.buffer, this.end, this.buffer.Length - this.end);
            if (read <= 0)
            {
                this.endOfStream = true;
                return false;
            }
            this.end += read;
            return true;
        }

        /// <summary>A line without its CR LF, or null at the end of the body.</summary>
        private string ReadLine()
        {
            while (true)
            {
                for (int i = this.start; i < this.end - 1; i++)
                {
                    if (this.buffer[i] == '\r' && this.buffer[i + 1] == '\n')
                    {
                        string line = this.encoding.GetString(this.buffer, this.start, i - this.start);
                        this.start = i + 2;
                        return line;
                    }
                }
                if (this.end - this.start == this.buffer.Length)
                {
                    throw new InvalidDataException("A header line is longer than the buffer.");
                }
                if (!this.Fill())
                {
                    if (this.end == this.start)
                    {
                        return null;
                    }
                    string rest = this.encoding.GetString(this.buffer, this.start, this.end - this.start);
                    this.start = this.end;
                    return rest;
                }
            }
        }

        /// <summary>
        /// Hands on the bytes before the delimiter and consumes the delimiter; false when the body
        /// ends first.
        /// </summary>
        private bool ReadUntil(byte[] delimiter, Action<byte[], int, int> output)
        {
            while (true)
            {
                int index = IndexOf(this.buffer, this.start, this.end, delimiter);
                if (index >= 0)
                {
                    if (index > this.start)
                    {
                        output(this.buffer, this.start, index - this.start);
                    }
                    this.start = index + delimiter.Length;
                    return true;
                }
                // Everything but a possible beginning of the delimiter can go out now.
                int safe = this.end - delimiter.Length + 1;
                if (safe > this.start)
                {
                    output(this.buffer, this.start, safe - this.start);
                    this.start = safe;
                }
                if (!this.Fill())
                {
                    return false;
                }
            }
        }

        private static int IndexOf(byte[] data, int from, int to, byte[] pattern)
        {
            for (int i = from; i <= to - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
