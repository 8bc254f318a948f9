namespace SympholightCore.WebApi.Backup
{
    /// <summary>
    /// Base class of the <see cref="BackupErrorTablelTemplate"/> template: the text template writer.
    /// </summary>
    internal class BackupErrorTablelTemplateBase : SympholightCore.Templates.TextTemplateBase
    {
    }
}
