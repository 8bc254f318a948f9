/*
 * Script keeps one script's code in two copies: the edited text, which an editor changes through
 * EditedCode and which marks the owning ScriptModel dirty, and the saved text in Code, which only
 * Save updates and which raises CodeChanged. Class names are derived from the saved code by
 * stripping comments and matching "class " declarations, with names in KeyWords dropped.
 * ExecutableClassNames narrows those names to public types with public static methods in the
 * owner's compiled ShowScriptsAssembly. None of the derived values are cached; each read strips
 * and searches the code again.
 */
namespace SympholightCore.Scripting.Model
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;

    using Torverex.Contracts.Internal;

    #endregion

    /// <summary> Script for script model that aggregates information for a single script such as unique ID and code. </summary>
    public sealed class Script
    {
        #region Static Fields

        /// <summary> The key words. </summary>
        public static readonly string[] KeyWords =
            {
                "AbstractField", "AttributeName", "AttributeTypes", "AttributeValues", "BaseType", "CheckExaminationMenuControlStatus", "CheckPreviewMenuControlStatus", "Name", "ClassCreationTime", "ClassID", "ClassModificationTime", "CreationLocation", "CreationTime", "CustomView", "DependentConnection", "DescriptiveName", "DisplayProperties", "DriverInfoFields", "DriverRate", "DynamicDispatchTable", "EditViewClass", "EditViewOptions", "FieldDescriptors", "Guid", "Id", "IdAlias", "Index", "InstanceType", "Location", "SystemProperty", "ModificationTime", "ModificationCount", "ModificationLocation", "MonitorConnection", "MonitorView", "Name", "NameFormList", "NamingTemplate", "NamingTemplateAttributes", "Namespace", "ObjDebugMode", "ObjOutputCurrency", "ObjOutputErrors", "ObjOutputMode", "ObjReentrancy", "ObjServerName", "ObjType", "Optional", "Owner", "OwningView", "PinInfo", "PinLabels", "ProgrammingData", "Ready", "Resource", "Runnable", "Runtime", "Source", "StatusLED", "TranslationDescriptors", "Value", "X", "Y", "Z", "_AddToTemplate", "_ApplicationFolderCreationTime", "_ApplicationVersion", "_AttributeName", "_AttributeTypes", "_AttributeValues", "_BaseType", "_ClassCreationTime", "_ClassID", "_ClassLocation", "_ClassModificationTime", "_ClassName", "_ClassVersion", "_CreationLocation", "_CreationTime", "_DatabaseVersion", "_DelegateClasses", "_DeviceClasses", "_DistributedSystemGuid", "_DistributedSystemLocation", "_DistributedSystemName", "_DriverClasses", "_ExecutableFullPath", "_ExecutablePath", "_FileCreationTime", "_FileModificationTime", "_FileName", "_FilePath", "_FilePathLocal", "_FilePathNetwork", "_GetObject", "_GetObjectReference", "_Guid", "_HostName", "_Hours", "_IAdditionalReadd", "_ICoreAssociation", "_ICoreNode", "_ICoreObject", "_ICoreRelationship", "_Id", "_IdAlias", "_Index", "_InstanceType", "_IsRunningAsService", "_Lang", "_LogActivity", "_LogError", "_LogException", "_Minutes", "_Month", "_Name", "_NamingAttribute", "_NamingTemplate", "_NamingTemplateAttributes", "_NamingTemplateLocation", "_NamingTemplateName", "_NamingTemplateVersion", "_OperatingSystemPlatform", "_OperatingSystemRelease", "_OperatingSystemVersion", "_OwningViewTemplateRevision", "_ProjectBaseName", "_ProjectName", "_ScriptCreationTime", "_ScriptFileCreationTime", "_ScriptFileModificationTime", "_ScriptFileName", "_ScriptFilePath", "_ScriptFilePathLocal", "_ScriptFilePathNetwork", "_ScriptLocation", "_ScriptModificationTime", "_ScriptName", "_ScriptSource", "_ScriptType", "_ScriptVersion", "_Seconds", "_Session", "_SessionName", "_SystemProperty", "_TemplateName", "abs", "abstract", "add_", "add_Associate", "add_Dissociate", "add_ListItem", "add_MaskItem", "add_Parameter", "arccos", "arcsin", "arctan", "array", "bool", "break", "build_UUID", "byte", "case", "CAST", "cos", "cossin", "default", "delete", "deltaT", "diff_array", "do", "double", "eval", "event", "exp", "float", "for", "get_", "get_AdditionalReadd", "get_all_channels_state", "get_assoc_names", "get_assoc_values", "get_associations", "get_attr_names", "get_attr_value", "get_attr_values", "get_attribute", "get_attributes", "get_ChannelDesignSpace", "get_ChannelHueSpace", "get_Channels", "get_ChannelState", "get_channel_color", "get_channel_intensity", "get_channel_state", "get_ColorDesignSpace", "get_ColorHueSpace", "get_Colors", "get_ColorStateValues", "get_colors", "get_colors_intensity", "get_colors_state", "get_Condition", "get_Condition_channel", "get_Condition_color", "get_Condition_colors", "get_Condition_dimmer", "get_Condition_fixture", "get_Condition_groupname", "get_Condition_shutter", "get_Condition_state", "get_Condition_top", "get_ConsistencyData", "get_context_channel", "get_context_color_intensity", "get_context_colors_intensity", "get_context_dimmer", "get_context_dimmer_intensity", "get_context_group", "get_context_shutter", "get_context_shutter_intensity", "get_delegates", "get_device_connections", "get_DeviceClass", "get_devices", "get_DimmerDesignSpace", "get_Dimmers", "get_DimmerStateValues", "get_DriverClass", "get_DriverRate", "get_drivers", "get_DynamicDispatchTable", "get_element", "get_GroupIndexAdjustments", "get_groups", "get_ImplicitGroups", "get_Index", "get_Info_channel", "get_Info_color", "get_Info_colors", "get_Info_dimmer", "get_Info_fixture", "get_Info_groupname", "get_Info_shutter", "get_Info_state", "get_Info_top", "get_Intensity_channel", "get_LampState", "get_Lamps", "get_LampStateValues", "get_LeftObject", "get_LeftRelationship", "get_ListItems", "get_master_dimmer_intensity", "get_MaximumDriverRate", "get_MaximumFrameRate", "get_MaximumSlice", "get_MaximumStackSize", "get_MethodCallStack", "get_methods", "get_minCount", "get_maxCount", "get_member", "get_model_name", "get_model_path", "get_Name", "get_NamedConditions", "get_num_associations", "get_ObjDebugMode", "get_ObjOutputCurrency", "get_ObjOutputErrors", "get_ObjOutputMode", "get_ObjReentrancy", "get_ObjServer", "get_ObjServerName", "get_ObjType", "get_PortCount", "get_properties", "get_Rate", "get_relationship_names", "get_relationships", "get_RelativeLocation", "get_RelativeOrientation", "get_RightObject", "get_RightRelationship", "get_RunningMode", "get_Runtime", "get_Shutters", "get_ShutterStateValues", "get_ShutterState", "get_ShutterValueRanges", "get_ShutterValueRange", "get_SizeConstraints", "get_StateRange", "get_Status", "get_State", "get_Text", "get_to_STRING", "get_Parameter_value", "get_Value", "get_Type", "get_value", "get_Version", "get_Visibility", "getLabel", "getName", "getValue", "getCurrency", "getObject", "getDistributedObject", "getElement", "getInstance", "getState", "goto", "has_attribute", "has_uuid", "hasNext", "hasPrevious", "HTTP_get", "HTTP_post", "hue_to_rgb_design", "idx", "if", "import", "instance", "int", "is_attr_complement", "is_change", "is_float", "is_fresh", "is_fresh_array", "is_integer", "is_null_attr", "is_nullset", "is_set", "is_static", "lbl_instance", "lbl_table_element", "lbl_uuid", "lc", "linearx_to_logy", "linex", "list", "logx", "long", "map", "math_func", "mathvar", "max", "min", "mod", "multi_parameter_function", "new", "NEXT", "next_val", "nullset", "nullvar", "numerical_integral", "P_p_h", "PREVIOUS", "print_arr", "private", "protected", "public", "random_index", "remove_ListItem", "remove_TransformItem", "remove", "rendering_transform", "return", "rgb_to_hsv", "rgb_to_hue_design", "sin", "sinh", "short", "spatial_interpolate", "SpecialProperty", "srandom", "standard_deviation", "static", "status_check", "struct", "subPercentage", "swap", "tagent", "timespan", "timewatch", "unix_timestamp", "unlock", "unsigned", "valueOf", "virtual", "void", "while", "__start", "__startInitScripts", "__INIT_START", "__end", "__finish", "__finishShutdownProcesses", "__public_method_interface_start", "__get_Status", "setName", "setValue", "defaultValueOf", "getPinLabelValue", "isMask", "set_ExaminationMode", "set_Object", "set_Object_highlight", "set_Parameter", "set_pixel_channel_state", "setAcknowledge", "setActionIndex", "setAll", "set_attribute", "setAttributes", "setChannel", "setChannelIntensity", "setChannelStates", "set_channel_values", "setChannelState", "setChannels_intensity", "setColor", "setColorIntensity", "setColorState", "setColorStates", "setColorsIntensity", "setColors_intensity", "setColors_state", "setCondition", "setCondition_channel", "setCondition_color", "setCondition_colors", "setCondition_dimmer", "setCondition_fixture", "setCondition_groupname", "setCondition_shutter", "setCondition_state", "setCondition_top", "set_debug", "set_default_intensity", "set_delegate", "set_DeviceClass", "setDimmerIntensity", "setDimmerState", "setDriverRate", "setDriverTickRate", "set_DynamicDispatchTable", "setFieldValues", "setID", "setId", "setInfo_channel", "setIndex", "setInfo_color", "setInfo_colors", "setInfo_dimmer", "setInfo_fixture", "setInfo_groupname", "setInfo_shutter", "setInfo_state", "setInfo_top", "setIntensity_channel", "setItemText", "setLampState", "setMask", "setMaximumDriverRate", "setMaximumFrameRate", "setMaximumStackSize", "setMaximumSliceSize", "setMasterDimmerIntensity", "setMethod", "setMethodCallStack", "setName", "setObjDebugMode", "setObjOutputCurrency", "setObjOutputErrors", "setObjOutputMode", "setObjReentrancy", "setObjServer", "setObjServerName", "setObjType", "setParameter", "setPinLabelValue", "setRate", "setRefId", "setResource", "setResult", "setRunningMode", "setShutterState", "setShutterValue", "setShutterValueRange", "setSizeConstraints", "setStateRange", "setStatus", "setState", "setString_value", "setText", "setUuId", "setValue", "START", "stop_time", "stopwatch", "strftime", "string", "subsystem", "switch", "systimestamp", "template", "toLowerCase", "toUpperCase", "uint", "ulong", "union", "unit_time_from_timestamp", "Unlock", "Unlock_global", "written_number", "x_log", "xscale", "xval", "Y", "yscale", "yval", "getUniqueId", "this", "IdRef", "Object_sw", "setPinValue", "throw", "const", "applyMask", "debug_out", "Reset", "ClearState", "operator", "NoParentExists", "cout", "endl", "append", "inctimer", "ToString", "to_string", "std", "stoi", "atoi", "c_str", "Application", "HostName", "find", "rand", "dynamic_cast", "tolower", "substr", "degTime", "ArrayToString", "multimap", "LastCalled", "LastSliceDebugOutput", "getMaxAttributeLength", "ModulateArrayToSingleValue", "DetermineInstancePropertiesFromString", "RevertInstanceState", "UpdateTimesInSeconds", "GetTimeOfDay", "ElapsedMicroseconds", "GetCPUTicks", "GetSystemUpTime"
            };

        #endregion
        

        #region Fields
        
        /// <summary>The script's ID.</summary>
        private readonly Guid id;

        /// <summary>The editable code.</summary>
        private string editedCode;

        /// <summary>The saved code.</summary>
        private string savedCode;

        #endregion

        #region Constructors and Destructors

        /// <summary> Initializes a new instance of the <see cref="Script"/> class.</summary>
        /// <param name="owner">The owning script object.</param>
        /// <param name="id">The ID.</param>
        /// <param name="code">The editable code.</param>
        internal Script(ScriptModel owner, Guid id, string code)
        {
            // Owner is not checked here; setting EditedCode dereferences it, so a script built
            // with a null owner throws on its first edit.
            this.Owner = owner;
            this.id = id;
            // The saved code is assigned directly rather than through Code, so no CodeChanged is
            // raised at construction; both copies start equal, so a new script has no pending
            // edits.
            this.savedCode = code;
            this.editedCode = this.savedCode;
        }

        #endregion

        #region Public Events

        /// <summary>Occurs when the code is changed.</summary>
        public event EventHandler CodeChanged;

        #endregion

        #region Public Properties

        /// <summary>Gets the owning script model.</summary>
        public ScriptModel Owner { get; }

        /// <summary>Gets the script's ID.</summary>
        public Guid Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>Gets the saved code.</summary>
        public string Code
        {
            get
            {
                return this.savedCode;
            }

            // Private, and Save is the only writer, so the saved code changes only when edits are
            // committed.
            private set
            {
                this.savedCode = value;
                // Raised on every assignment, even when the text is unchanged; calling Save twice
                // with no edits in between raises it twice.
                this.CodeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        /// <summary>Gets the class name if it can be determined from code.</summary>
        public string ClassName
        {
            get
            {
                // The stripped text is not kept; ClassNames strips the same code again below.
                var code = CommentRemoveQuoteAwareRegexEvaluator(this.Code);
                if (string.IsNullOrEmpty(code))
                {
                    return "<UNKNOWN>";
                }

                string[] classNames = ClassNames;
                if (classNames.Length == 0)
                {
                    return "<UNNAMED SCRIPT>";
                }

                bool first = true;
                string retVal = string.Empty;
                // Joins the names in source order with ", ": code declaring class Blink and class
                // Fade yields "Blink, Fade", and a name declared twice appears twice. The
                // persisted script's Name is taken from this value by PersistentScriptModelWriter.
                for (int i = 0; i < classNames.Length; i++)
                {
                    if (!first)
                    {
                        retVal += ", ";
                    }

                    retVal += classNames[i];
                    first = false;
                }

                return retVal;
            }
        }

        /// <summary>The classes we can execute.</summary>
        public string[] ExecutableClassNames
        {
            get
            {
                List<string> list = new List<string>();
                // With no compiled assembly on the owner, nothing is executable, whatever the code
                // declares.
                if (Owner.ShowScriptsAssembly == null)
                {
                    return new string[0];
                }

                Type[] types;
                try
                {
                    types = Owner.ShowScriptsAssembly.GetTypes();
                }
                catch (Exception)
                {
                    // GetTypes can throw when some types fail to load; any exception is treated as
                    // an assembly with no types, so the result is empty rather than an error.
                    types = new Type[0];
                }

                for (int i = 0; i < types.Length; i++)
                {
                    Type type = types[i];
                    // IsPublic is false for nested types, so a public class nested inside another
                    // class is never listed.
                    if (type.IsPublic)
                    {
                        try
                        {
                            // Only public static methods count; a type whose methods are all
                            // instance methods is skipped. Type.Name carries no namespace, so the
                            // match below is by simple name.
                            var methods = type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                            if (methods.Length == 0)
                            {
                                continue;
                            }

                            list.Add(type.Name);
                        }
                        catch (System.Reflection.AmbiguousMatchException)
                        {
                            continue;
                        }
                    }
                }

                // Keeps only assembly types that this script's own code declares. For example, if
                // the assembly has a public Blink with a static Run and a Helper with only
                // instance methods, code declaring Blink and Other gives ["Blink"]. Intersect also
                // drops duplicates. The reflection runs again on every read, and ScriptModel reads
                // this for each script when it looks up a class or collects executable classes.
                return list.Intersect(ClassNames).ToArray();
            }
        }

        /// <summary>Gets the class name if it can be determined from code.</summary>
        public string[] ClassNames
        {
            get
            {
                // Only comments are removed; string and character literals are left in place, so
                // text inside them is still searched.
                var code = CommentRemoveQuoteAwareRegexEvaluator(this.Code);
                if (string.IsNullOrEmpty(code))
                {
                    return new string[0];
                }

                // The lookbehind needs "class" followed by exactly one space and takes the word
                // characters after it. "class Fade<T>" gives "Fade", while "class  Fade" with two
                // spaces, or with a tab, gives nothing. There is no word boundary before "class",
                // so an identifier ending in "class" followed by a space also matches.
                MatchCollection matches =
                    Regex.Matches(code, @"(?<=class )\w+", RegexOptions.Singleline | RegexOptions.CultureInvariant);
                if (matches.Count == 0)
                {
                    return new string[0];
                }

                List<string> l = new List<string>();
                for (int i = 0; i < matches.Count; i++)
                {
                    string s = matches[i].Value.Trim();
                    if (s.Length > 0)
                    {
                        // Names listed in KeyWords are dropped, so a class literally named "Index"
                        // or "Value" never appears in ClassNames, ClassName or
                        // ExecutableClassNames.
                        if (!IsKeyword(s))
                        {
                            l.Add(s);
                        }
                    }
                }

                return l.ToArray();
            }
        }

        /// <summary>Gets or sets the editable code.</summary>
        public string EditedCode
        {
            get
            {
                return this.editedCode;
            }

            set
            {
                // Only the edited copy changes; Code keeps its value until Save.
                // PersistentScriptModelWriter calls Save before reading Code, so pending edits are
                // committed when the show is persisted.
                this.editedCode = value;
                // Marks the owner dirty on every set, even when the text is unchanged, which also
                // moves the owner's LastChange forward.
                this.Owner.IsDirty = true;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Tests whether the given text is a keyword.</summary>
        /// <param name="text">The text.</param>
        /// <returns>Whether the text is a keyword.</returns>
        public static bool IsKeyword(string text)
        {
            // A linear, case-sensitive ordinal scan: "switch" is a keyword and "Switch" is not. A
            // null text compares unequal to every entry and gives false, and entries listed twice
            // change nothing.
            for (int i = 0; i < KeyWords.Length; i++)
            {
                if (string.Compare(text, KeyWords[i], StringComparison.Ordinal) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Saves the edited code to the saved code.</summary>
        public void Save()
        {
            // Goes through the private setter, so CodeChanged fires. EditedCode keeps its value,
            // so the edited and saved code are equal afterwards. ScriptModel.AddScript uses
            // EditedCode followed by Save to replace an existing script's code.
            this.Code = this.EditedCode;
        }

        /// <summary>
        /// Used by ClassName and ClassNames to blank out comments before they search for class
        /// declarations.
        /// </summary>
        static string CommentRemoveQuoteAwareRegexEvaluator(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                // Null and empty input come back unchanged, so null stays null for the
                // IsNullOrEmpty checks in the callers.
                return input;
            }
            else
            {
                // A line comment becomes a newline so the following code keeps its line; a block
                // comment is removed without a space. With Multiline, $ matches at each line end,
                // so "//.*?$" stops at the end of its own line.
                return Regex.Replace(input, @"//.*?$|/\*.*?\*/|'(?:\\.|[^\\'])*'|""(?:\\.|[^\\""])*""", m =>
                {
                    if (m.Value.StartsWith("/*", StringComparison.Ordinal) || m.Value.StartsWith("//", StringComparison.Ordinal))
                        return m.Value.StartsWith("//", StringComparison.Ordinal) ? Environment.NewLine : String.Empty;                    
                    // Keep the literal strings
                    return m.Value;
                },RegexOptions.Singleline | RegexOptions.Multiline);
            }
        }

        #endregion
    }
}
