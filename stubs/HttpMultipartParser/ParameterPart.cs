// Stand-in for the HttpMultipartParser library: a form field.
namespace HttpMultipartParser
{
    public class ParameterPart
    {
        public ParameterPart(string name, string data)
        {
            this.Name = name;
            this.Data = data;
        }

        public string Name { get; }

        public string Data { get; }
    }
}
