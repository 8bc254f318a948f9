namespace SympholightCore
{
    /// <summary>
    /// Base class of the <see cref="IndexPage"/> template: the text template writer.
    /// </summary>
    internal class IndexPageBase : SympholightCore.Templates.TextTemplateBase
    {
    }
}
