using Torverex.Content.Model;

namespace Scripting
{
    /// <summary>
    /// This interface has to be implemented by all model objects that represent a user accessible effect, animation or configuration.
    /// The idea is that the user gets an object that implements this interface from someplace and gets the real model object
    /// calling GetRuntimeContentObject().
    /// </summary>
    public interface IRuntimeContentObject
    {
    	/// <summary>
    	/// Name shown for this object; read-only, so scripts cannot rename it through this
    	/// interface.
    	/// </summary>
    	string DisplayName { get; }
    	
        /// <summary>
        /// Returns a RuntimeContentObject from this object.
        /// </summary>
        RuntimeContentObject GetRuntimeContentObject();
    }
}
