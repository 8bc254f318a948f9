/*
 * Stores a workflow template for XML: the tab, template and template block ids, three version
 * numbers, the name and category, and lists of blocks, connections and signal flags. The explicit
 * interface members expose the same fields, except that reading the target model version maps a
 * stored 0 to 9. GetDeepCopy builds a separate template and rebuilds each block, connection and
 * signal flag through its copy constructor. HasUnsavedUpdaterChanges lives in memory only and is
 * not written to XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    [Serializable]
    public class PersistentWorkflowTemplate : IPersistentWorkflowTemplate
    {
        /// <summary>
        /// Every instance uses the template block type. Because the field is readonly,
        /// XmlSerializer neither writes nor reads it.
        /// </summary>
        public readonly IBlockType Type = TemplateBlock.Type;

        [XmlAttribute]
        public Guid TabId;

        [XmlAttribute]
        public Guid TemplateId;

        [XmlAttribute]
        public Guid TemplateBlockId;

        [XmlAttribute]
        public int PersistentWorkflowTemplateVersion;

        [XmlAttribute]
        public int TargetWorkflowModelVersion;

        [XmlAttribute]
        public int Version;

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public string Category;

        [XmlArray("Blocks")]
        [XmlArrayItem("Block")]
        public List<PersistentWorkflowBlock> Blocks;

        [XmlArray("Connections")]
        [XmlArrayItem("Connection")]
        public List<PersistentWorkflowConnection> Connections;

        [XmlArray("SignalFlags")]
        [XmlArrayItem("SignalFlag")]
        public List<PersistentWorkflowSignalFlag> SignalFlags;

        #region IPersistentWorkflowTemplate Members (explicit)

        /// <summary>
        /// Read-only through the interface, and it returns the fixed template block type.
        /// </summary>
        IBlockType IPersistentWorkflowTemplate.Type => Type;

        Guid IPersistentWorkflowTemplate.TabId
        {
            get => TabId;
            set => TabId = value;
        }

        Guid IPersistentWorkflowTemplate.TemplateId
        {
            get => TemplateId;
            set => TemplateId = value;
        }

        Guid IPersistentWorkflowTemplate.TemplateBlockId
        {
            get => TemplateBlockId;
            set => TemplateBlockId = value;
        }

        string IPersistentWorkflowTemplate.Name
        {
            get => Name;
            set => Name = value;
        }

        string IPersistentWorkflowTemplate.Category
        {
            get => Category;
            set => Category = value;
        }

        int IPersistentWorkflowTemplate.PersistentWorkflowTemplateVersion
        {
            get => PersistentWorkflowTemplateVersion;
            set => PersistentWorkflowTemplateVersion = value;
        }

        int IPersistentWorkflowTemplate.TargetWorkflowModelVersion
        {
            // The getter writes 9 back into the field, so after the first interface read the
            // public field also holds 9 and is saved that way. Reading the public field directly
            // before that still shows 0.
            get
            {
                //Still have a few legacy templates with a target model version of 0.
                if (TargetWorkflowModelVersion == 0)
                    TargetWorkflowModelVersion = 9;

                return TargetWorkflowModelVersion;
            }
            set => TargetWorkflowModelVersion = value;
        }

        int IPersistentWorkflowTemplate.Version
        {
            get => Version;
            set => Version = value;
        }

        List<PersistentWorkflowBlock> IPersistentWorkflowTemplate.Blocks
        {
            get => Blocks;
            set => Blocks = value;
        }

        List<PersistentWorkflowConnection> IPersistentWorkflowTemplate.Connections
        {
            get => Connections;
            set => Connections = value;
        }

        List<PersistentWorkflowSignalFlag> IPersistentWorkflowTemplate.SignalFlags
        {
            get => SignalFlags;
            set => SignalFlags = value;
        }

        #endregion

        /// <summary>
        /// Only the name, the category, the three ids and the three version fields are carried over.
        /// HasUnsavedUpdaterChanges starts as false. A stored target model version of 0 still reads
        /// as 9 through the interface on the copy. Blocks, Connections and SignalFlags
        /// must be non-null, or the copy throws.
        /// </summary>
        public IPersistentWorkflowTemplate GetDeepCopy()
        {
            // The raw field is copied, so a stored 0 stays 0 in the copy's field until its
            // interface getter is read.
            IPersistentWorkflowTemplate workflowCopy = new PersistentWorkflowTemplate()
            {
                Name = Name,
                Category = Category,
                TemplateId = TemplateId,
                TabId = TabId,
                TemplateBlockId = TemplateBlockId,
                PersistentWorkflowTemplateVersion = PersistentWorkflowTemplateVersion,
                TargetWorkflowModelVersion = TargetWorkflowModelVersion,
                Version = Version
            };

            // Each list is rebuilt with one new item per source item, made by that item type's
            // copy constructor, so the count and order match the source.
            List<PersistentWorkflowBlock> WorkflowBlocks = new List<PersistentWorkflowBlock>();
            for(int i=0; i<Blocks.Count; ++i)
                WorkflowBlocks.Add(new PersistentWorkflowBlock( Blocks[i] ));

            List<PersistentWorkflowConnection> WorkflowConnections = new List<PersistentWorkflowConnection>();
            for(int i=0; i<Connections.Count; ++i)
                WorkflowConnections.Add(new PersistentWorkflowConnection(Connections[i]));

            List<PersistentWorkflowSignalFlag> WorkflowSignalFlags = new List<PersistentWorkflowSignalFlag>();
            for(int i=0; i<SignalFlags.Count; ++i)
                WorkflowSignalFlags.Add(new PersistentWorkflowSignalFlag(SignalFlags[i]));

            // The lists are assigned through the interface setters, which store them in the copy's
            // public fields.
            workflowCopy.Blocks = WorkflowBlocks;
            workflowCopy.Connections = WorkflowConnections;
            workflowCopy.SignalFlags = WorkflowSignalFlags;

            return workflowCopy;
        }

        /// <summary>
        /// Marked XmlIgnore, so it is never saved and is false on every instance read back from
        /// XML.
        /// </summary>
        [XmlIgnore]
        public bool HasUnsavedUpdaterChanges { get; set; }
    }
}
