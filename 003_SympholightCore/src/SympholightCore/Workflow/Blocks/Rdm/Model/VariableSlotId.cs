using Torverex.Content.Model;

namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    /// <summary>
    /// The contents the RDM blocks' variable slots refer to: set when the core builds its
    /// workflow engine, released when it stops.
    /// </summary>
    public static class VariableSlotId
    {
        public static DesignTimeContent DesignTimeContent { get; private set; }

        public static RuntimeContent RuntimeContent { get; private set; }

        public static void Initialize(DesignTimeContent designTimeContent, RuntimeContent runtimeContent)
        {
            DesignTimeContent = designTimeContent;
            RuntimeContent = runtimeContent;
        }

        public static void Cleanup()
        {
            DesignTimeContent = null;
            RuntimeContent = null;
        }
    }
}
