/*
 * Root scripting contract, with a read-only DisplayName and a method returning the Torverex
 * RuntimeContentObject behind the object.
 */
namespace Scripting
{
    public  interface IRuntimeContentObject
    {
        string DisplayName { get;  }
        Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject();
    }
}
