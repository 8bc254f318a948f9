namespace SympholightCore.Scripting.Management
{
    using Torverex.Content.Model;
    using Torverex.Sympholight.Engine.Runtime;

    /// <summary>
    /// Makes the scripting assembly of the runtime content: the interfaces and classes of the
    /// registered content classes, compiled into an assembly file.
    /// </summary>
    internal sealed class ScriptingAssemblyManager
    {
        private readonly RuntimeContent runtimeContent;

        public ScriptingAssemblyManager(RuntimeContent runtimeContent)
        {
            this.runtimeContent = runtimeContent;
        }

        /// <summary>
        /// Generates the content class code and compiles it into <paramref name="assemblyPath"/>;
        /// <paramref name="renamedAssemblyPath"/> receives the merged content file. True if the
        /// assembly was written without compiler errors.
        /// </summary>
        public bool RenameAssemblyInZip(string assemblyPath, string renamedAssemblyPath)
        {
            return new ContentClassCodeGenerator(this.runtimeContent).Generate(assemblyPath, renamedAssemblyPath);
        }
    }
}
