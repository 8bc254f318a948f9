using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Http;

/// <summary>
/// Descriptor of the HTTP request block; PersistentWorkflowModelUpdater12To13 sets its
/// follow-redirects property. Holds only what the workflow model updaters read. The block's own
/// type identifier is not in the repository, so the class name stands in for it.
/// </summary>
public static class HttpRequest
{
    public const string Identifier = "HttpRequest";

    public static readonly BoolBlockPropertyDescriptor FollowRedirectsProperty = new BoolBlockPropertyDescriptor("FollowRedirects", "Follow redirects", true, WorkflowPropertyAccess.DesignTimeOnly, "Follows HTTP redirects of the response");

    public static readonly IBlockType Type = new BlockType(Identifier, "HTTP request", false, null, new BlockPropertyDescriptor[] { FollowRedirectsProperty });
}
