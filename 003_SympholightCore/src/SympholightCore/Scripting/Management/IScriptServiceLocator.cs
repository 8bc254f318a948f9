using System;

namespace SympholightCore.Scripting.Management
{
    /// <summary>
    /// Gives user scripts the program's services: a service the container holds, or null.
    /// </summary>
    public interface IScriptServiceLocator : IServiceProvider
    {
    }
}
