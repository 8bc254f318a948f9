/*
 * Page information contract exposing PageNumber as a read-write mode enum rather than an integer.
 */
namespace Scripting
{
    public interface IActionPadPageInformation : IRuntimeContentObject
    {
        Torverex.Content.ActionPad.Controls.ContentModel.ApPageInformationMode PageNumber { get; set; }
    }
}
