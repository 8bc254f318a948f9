/*
 * Extends IRuntimeContentObject with a read-only IsLivePreviewEnabled flag that scripts can check
 * but cannot set.
 */
namespace Scripting
{
    public  interface IProjectInformation : Scripting.IRuntimeContentObject
    {
        bool IsLivePreviewEnabled { get;  }
    }
}
