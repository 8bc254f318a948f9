/*
 * Edits the named ports and groups of a network sender or receiver block in the workflow designer.
 * The constructor decodes the block's stored comma-separated Base64 properties into observable
 * item and group view models. The user edits those collections, and UpdateDesignTime writes them
 * back by recording a BlockMarkUpdateCommand with the undo/redo manager. ImportFromFile and
 * ExportToFile move the same lists through a text format with one tagged, quoted name per line.
 * Every path that loads, imports or saves the lists goes through CleanList, so the result holds no
 * empty or repeated identifiers.
 */
using ActiproSoftware.Windows.Extensions;
using ActiproSoftware.Windows.Input;
using Torverex.Base.Utils;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;

namespace Sympholight.Workflow.ViewModel
{
    public partial class NetworkTransferBlockViewModel : AbstractModelBase
    {
        private readonly IDesignTimeBlock block;
        /// <summary>
        /// The focus delegate, undo/redo manager and workflow model are kept here only to build the
        /// BlockMarkUpdateCommand in UpdateDesignTime.
        /// </summary>
        private readonly CommandManager.FocusDelegate focusDelegate;
        private readonly CommandManager undoRedoManager;
        private readonly IDesignTimeWorkflowModel parentWorkflowModel;
        private bool hasErrors;
        private readonly ObservableCollection<NetworkTransferItemVM> portEntries;
        private readonly ObservableCollection<NetworkTransferGroupVM> groupEntries;

        public NetworkTransferBlockViewModel(IDesignTimeBlock block, CommandManager.FocusDelegate focus, CommandManager undoRedoManager, IDesignTimeWorkflowModel workflowModel)
        {
            this.block = block;
            this.focusDelegate = focus;
            this.undoRedoManager = undoRedoManager;
            this.parentWorkflowModel = workflowModel;

            this.portEntries = new ObservableCollection<NetworkTransferItemVM>();
            // The handlers are attached before any entries are added, so the AddRange calls below
            // also reach them.
            this.PortEntries.CollectionChanged += PortEntriesCollectionChanged;
            this.groupEntries = new ObservableCollection<NetworkTransferGroupVM>();
            this.GroupEntries.CollectionChanged += GroupEntriesOnCollectionChanged;

            List<NetworkTransferItemVM> items = new List<NetworkTransferItemVM>();
			// Any block type other than NetworkSenderBlock.Type reads the receiver's property
			// keys.
			string ports = block.Type == NetworkSenderBlock.Type
				? block.GetPropertyValue(NetworkSenderBlock.ConfiguredPorts)
				: block.GetPropertyValue(NetworkReceiverBlock.ConfiguredPorts);
            foreach (var line in ports.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Entries are comma-separated, as BlockMarkUpdateCommand writes them: "output" marks
                // a port that carries data, "input" one that does not, followed by the Base64-encoded
                // UTF-8 name, so "output" + Base64("Dim") loads as a data port named "Dim".
                bool containsData = line.StartsWith("output", StringComparison.Ordinal);
                // Skips the 6 characters of "output", or 5 for any other entry, before decoding
                // the rest as the name.
                string desc = Base64.Decode(line.Substring(containsData ? 6 : 5), Encoding.UTF8);
                items.Add(new NetworkTransferItemVM(this.PortEntries, desc, containsData));
            }
            // Entries whose decoded name is empty, or repeats an earlier name, are dropped before
            // they reach the observable collection.
            this.PortEntries.AddRange(CleanList(items).ToList());

            List<NetworkTransferGroupVM> groups = new List<NetworkTransferGroupVM>();
			string groups2 = block.Type == NetworkSenderBlock.Type
				? block.GetPropertyValue(NetworkSenderBlock.ConfiguredGroups)
				: block.GetPropertyValue(NetworkReceiverBlock.ConfiguredGroups);
            // Groups are stored as Base64 names separated by ',', with no flag character; empty
            // segments between separators are skipped.
            foreach (var line in groups2.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                groups.Add(new NetworkTransferGroupVM(this.GroupEntries, Base64.Decode(line, Encoding.UTF8)));
            }
            this.GroupEntries.AddRange(CleanList(groups).ToList());
        }

        public bool HasErrors
        {
            get { return this.hasErrors; }
            private set { this.hasErrors = value; this.OnPropertyChanged("HasErrors"); }
        }

        public ObservableCollection<NetworkTransferItemVM> PortEntries
        {
            get { return portEntries; }
        }

        public ObservableCollection<NetworkTransferGroupVM> GroupEntries
        {
            get { return groupEntries; }
        }

        public void UpdateDesignTime()
        {
            // The lists are cleaned again because edits made through the UI may have introduced
            // blank or duplicate identifiers.
            var newPortList = CleanList(PortEntries);
            var newGroupList = CleanList(GroupEntries);
            List<Tuple<string, bool>> ports = new List<Tuple<string, bool>>(newPortList.Select(p => new Tuple<string, bool>(p.Identifier, p.ContainsData)));
            List<string> groups = new List<string>(newGroupList.Select(g => g.Identifier));

            // The change is recorded as a command, so writing the ports and groups back to the
            // block goes through the undo/redo history.
            undoRedoManager.RecordCommand(new BlockMarkUpdateCommand(this.parentWorkflowModel, this.block.Id, this.focusDelegate, ports, groups));
        }

        public void ImportFromFile(string fileName, bool doMerge)
        {
            string[] lines = System.IO.File.ReadAllLines(fileName, Encoding.UTF8);
            List<NetworkTransferGroupVM> newGroupEntries = new List<NetworkTransferGroupVM>();
            List<NetworkTransferItemVM> newPortEntries = new List<NetworkTransferItemVM>();
            // Merging puts the existing entries first, and CleanList keeps the first of any equal
            // names, so on a name clash the existing entry wins over the imported one.
            if (doMerge)
            {
                newGroupEntries.AddRange(GroupEntries);
                newPortEntries.AddRange(PortEntries);
            }

            foreach (string line in lines)
            {
                // The split is limited to two parts, so a name may itself contain '|': the line
                // D|"a|b" gives the tag "D" and the name a|b. Lines with no '|' or an unknown tag
                // are ignored.
                var trimmedLine = line.Split(new char[] { '|' }, 2);
                if (trimmedLine.Length == 2)
                {
                    switch (trimmedLine[0])
                    {
                        case "D":
                            // Trim removes every leading and trailing double quote, so ""x"" also
                            // becomes x.
                            newPortEntries.Add(new NetworkTransferItemVM(this.PortEntries, trimmedLine[1].Trim(new char[] { '"' }), true));
                            break;
                        case "P":
                            newPortEntries.Add(new NetworkTransferItemVM(this.PortEntries, trimmedLine[1].Trim(new char[] { '"' }), false));
                            break;
                        case "G":
                            newGroupEntries.Add(new NetworkTransferGroupVM(this.GroupEntries, trimmedLine[1].Trim(new char[] { '"' })));
                            break;
                    }
                }
            }

            // Both collections are rebuilt in full, so an import without merging replaces
            // everything, and a file with no valid lines leaves both lists empty.
            GroupEntries.Clear();
            PortEntries.Clear();
            GroupEntries.AddRange(CleanList(newGroupEntries));
            PortEntries.AddRange(CleanList(newPortEntries));
        }

        /// <summary>
        /// Exports the entries to a file
        /// </summary>
        public void ExportToFile(string fileName)
        {
            // FileMode.Create overwrites any existing file. Ports are written first, then groups,
            // each line as D|"name", P|"name" or G|"name", which is the format ImportFromFile
            // reads back.
            using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                foreach (NetworkTransferItemVM entry in this.PortEntries)
                {
                    byte[] entryBytes = Encoding.UTF8.GetBytes((entry.ContainsData ? "D" : "P") + "|\"" + entry.Identifier + "\"" + Environment.NewLine);
                    fs.Write(entryBytes, 0, entryBytes.Length);
                }
                foreach (NetworkTransferGroupVM group in this.GroupEntries)
                {
                    byte[] groupBytes = Encoding.UTF8.GetBytes("G|\"" + group.Identifier + "\"" + Environment.NewLine);
                    fs.Write(groupBytes, 0, groupBytes.Length);
                }
            }
        }

        /// <summary>
        /// Detaches the collection and per-entry handlers and clears each entry's Parent, undoing
        /// the wiring set up in the constructor so the entries no longer refer back to their
        /// collections.
        /// </summary>
        public void Destroy()
        {
            this.PortEntries.CollectionChanged -= PortEntriesCollectionChanged;
            foreach (NetworkTransferItemVM entry in this.PortEntries)
            {
                entry.PropertyChanged -= EntryOnPropertyChanged;
                entry.Parent = null;
            }
            this.GroupEntries.CollectionChanged -= GroupEntriesOnCollectionChanged;
            foreach (NetworkTransferGroupVM entry in this.GroupEntries)
            {
                entry.PropertyChanged -= EntryOnPropertyChanged;
                entry.Parent = null;
            }
        }

        /// <summary>
        /// Loops through entry list and removes duplicates, entries with identical identifiers and invalid identifiers
        /// </summary>
        private static ICollection<NetworkTransferItemVM> CleanList(IEnumerable<NetworkTransferItemVM> list)
        {
            List<NetworkTransferItemVM> newList = new List<NetworkTransferItemVM>();

            foreach (var item in list)
            {
                // Null items and empty identifiers are skipped. Because the comparison is ordinal
                // and case-sensitive, the list ["A", "", "A", "a"] cleans to ["A", "a"]. Each item
                // is checked against every item already kept, so the first occurrence of a name
                // survives and order is preserved.
                if (!String.IsNullOrEmpty(item?.Identifier) && !newList.Exists(delegate(NetworkTransferItemVM obj) { return String.Compare(item.Identifier, obj.Identifier, StringComparison.Ordinal) == 0; }))
                {
                    newList.Add(item);
                }
            }
            return newList;
        }
        private static ICollection<NetworkTransferGroupVM> CleanList(IEnumerable<NetworkTransferGroupVM> list)
        {
            List<NetworkTransferGroupVM> newList = new List<NetworkTransferGroupVM>();

            foreach (var item in list)
            {
                // Applies the same rules to groups: nulls and empty names are skipped, matching is
                // ordinal and case-sensitive, and the first occurrence of a name is kept.
                if (!String.IsNullOrEmpty(item?.Identifier) && !newList.Exists(delegate(NetworkTransferGroupVM obj) { return String.Compare(item.Identifier, obj.Identifier, StringComparison.Ordinal) == 0; }))
                {
                    newList.Add(item);
                }
            }
            return newList;
        }
    }
}
