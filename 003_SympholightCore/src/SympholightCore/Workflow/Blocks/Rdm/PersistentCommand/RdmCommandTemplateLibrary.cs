using Torverex.Base.Data.Serialization;
using Torverex.Contracts.Internal.RdmCommand;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// Represents the default <see cref="IRdmCommandTemplateLibrary"/> implementation.
    /// </summary>
    [Serializable]
    public class RdmCommandTemplateLibrary : IRdmCommandTemplateLibrary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateLibrary"/> class.
        /// </summary>
        public RdmCommandTemplateLibrary()
        {
            // The list is created here so AddCommandTemplate can count and add from the start.
            // XmlSerializer fills the same public field when it loads a library.
            Commands = new List<RdmCommandTemplate>();
        }

        /// <summary>
        /// Defines the library file version.
        /// </summary>
        [XmlAttribute]
        public int Version { get; set; }


        /// <summary>
        /// A <see cref="Guid"/> that uniquely defines the library.
        /// </summary>
        [XmlAttribute]
        public Guid Id { get; set; }


        /// <summary>
        /// The library display name.
        /// </summary>
        [XmlAttribute]
        public string DisplayName { get; set; }


        /// <summary>
        /// A list of defined RDM commands.
        /// </summary>
        [XmlArrayItem("Command")]
        [XmlArray]
        public List<RdmCommandTemplate> Commands;


        /// <summary>
        /// A list of defined RDM commands.
        /// </summary>
        [XmlIgnore]
        IReadOnlyList<IRdmCommandTemplate> IRdmCommandTemplateLibrary.RdmCommands => Commands;


        /// <summary>
        /// Adds a new command template to this library.
        /// </summary>
        /// <param name="commandTemplate">The command template to add.</param>
        public void AddCommandTemplate(IRdmCommandTemplate commandTemplate)
        {
            // Null is checked before the cast, so a missing argument gives ArgumentNullException
            // rather than the type error below.
            if (commandTemplate == null)
                throw new ArgumentNullException("commandTemplate");

            // Only the concrete RdmCommandTemplate type can be stored, because Commands is a List
            // of that type for XML serialization. Other implementations of the interface are
            // rejected.
            RdmCommandTemplate cmd = commandTemplate as RdmCommandTemplate;
            if (cmd == null)
                throw new ArgumentException("The commandTemplate is invalid.", "commandTemplate");

            // Validation must finish before the add, so a template that fails any rule leaves the
            // library unchanged.
            ValidateTemplate(cmd);
            Commands.Add(cmd);
        }


        /// <summary>
        /// Every failure is reported against the "commandTemplate" parameter of AddCommandTemplate,
        /// because this method is only reached from there.
        /// </summary>
        private void ValidateTemplate(IRdmCommandTemplate template)
        {
            // Parameters need PIDs
            if (template.Pid < 1)
                throw new ArgumentException("All command templates must have a valid PID.", "commandTemplate");

            // Null and empty text both fail. Whitespace-only text passes.
            if (string.IsNullOrEmpty(template.Description))
                throw new ArgumentException("All command templates must have a valid description.", "commandTemplate");

            // Same rule as for the description: null or empty fails, whitespace passes.
            if (string.IsNullOrEmpty(template.DisplayName))
                throw new ArgumentException("All command templates must have a valid display name.", "commandTemplate");

            // Rejects any template whose Id is already in the library. Each add scans the whole
            // list, so adding n templates costs O(n²) comparisons. Templates loaded by
            // XmlSerializer go straight into the list and never pass through this check.
            if (Commands.Count(c => { return c.Id == template.Id; }) > 0)
                throw new ArgumentException($"The command template id must be unique in the library (id={template.Id}).", "commandTemplate");
        }
    }
}
