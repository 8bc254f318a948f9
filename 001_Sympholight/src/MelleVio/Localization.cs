using System.Runtime.CompilerServices;
using Sympholight;

namespace MelleVio
{
    /// <summary>
    /// The script window's texts, looked up by their names in the tool's string resources; a name
    /// the resources do not hold is given back as it is.
    /// </summary>
    internal static class Localization
    {
        public static string BN_Generic_Error => Text();

        public static string BN_Generic_ErrorReadFromFile => Text();

        public static string BN_Scripting_Console_MsgCompilationStarted => Text();

        public static string BN_Scripting_DeleteScript_Caption => Text();

        public static string BN_Scripting_DeleteScript_Message => Text();

        public static string BN_Scripting_Export_Error => Text();

        public static string BN_Scripting_NewScript_DefaultScriptClassName => Text();

        public static string BN_Scripting_NewScript_UsingSection => Text();

        public static string BN_Scripting_ScriptItemHeader_ErrorOccured => Text();

        public static string BN_Scripting_ScriptItemHeader_NoError => Text();

        public static string BN_Scripting_ToolTip_CompileAndSave => Text();

        public static string BN_Scripting_ToolTip_CompileAndSave2 => Text();

        public static string BN_Scripting_ToolTip_ExportScript => Text();

        public static string BN_Scripting_ToolTip_ExportScript2 => Text();

        public static string BN_Scripting_ToolTip_ImportScript => Text();

        public static string BN_Scripting_ToolTip_ImportScript2 => Text();

        public static string BN_Scripting_ToolTip_NewScript => Text();

        public static string BN_Scripting_ToolTip_NewScript2 => Text();

        private static string Text([CallerMemberName] string name = null) => name.Localize();
    }
}
