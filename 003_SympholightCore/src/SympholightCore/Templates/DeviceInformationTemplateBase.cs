namespace SympholightCore.Templates
{
    /// <summary>
    /// Base class of the <see cref="DeviceInformationTemplate"/> template: the text template writer.
    /// </summary>
    internal class DeviceInformationTemplateBase : TextTemplateBase
    {
    }
}
