namespace Sympholight.PropertyEditor
{
    /// <summary>
    /// A path of a file as the property grid edits it, so a path gets a file editor rather than a
    /// text box.
    /// </summary>
    public sealed class FilePath
    {
        public FilePath(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public override bool Equals(object obj) => obj is FilePath other && other.Path == Path;

        public override int GetHashCode() => Path?.GetHashCode() ?? 0;

        public override string ToString() => Path;
    }
}
