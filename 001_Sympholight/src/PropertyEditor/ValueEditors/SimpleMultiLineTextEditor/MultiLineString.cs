namespace Sympholight.PropertyEditor.ValueEditors.SimpleMultiLineTextEditor
{
    /// <summary>
    /// A text value shown in the property grid with the multi-line text editor; the data accessors
    /// wrap multi-line string properties in it and unwrap <see cref="Text"/> when storing.
    /// </summary>
    public sealed class MultiLineString
    {
        public MultiLineString(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}
