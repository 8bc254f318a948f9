/*
 * Answers, for each property name, whether that property is read-only.
 */
namespace Sympholight.PropertyEditor
{
    public interface IPropertyReadOnly
    {
        bool GetPropertyReadOnly(string propertyName);
    }
}
