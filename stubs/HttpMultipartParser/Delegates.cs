// Stand-in for the HttpMultipartParser library: the callbacks of the streaming parser.
namespace HttpMultipartParser
{
    /// <summary>A chunk of a file part: bytes holds count bytes of the part's content.</summary>
    public delegate void FileStreamDelegate(string name, string fileName, string contentType, string contentDisposition, byte[] buffer, int bytes);

    /// <summary>A complete form field.</summary>
    public delegate void ParameterDelegate(ParameterPart part);

    /// <summary>The end of the body was reached.</summary>
    public delegate void StreamClosedDelegate();
}
