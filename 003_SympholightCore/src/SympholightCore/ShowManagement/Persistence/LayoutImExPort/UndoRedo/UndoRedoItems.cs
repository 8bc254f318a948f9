/*
 * Holds a list of recorded add operations and a map of substituted GUIDs, and reads and writes
 * both as one XML file with XmlSerializer. The dictionary is ignored by the serializer and travels
 * through a single string property in "key,value;" form. A model read from an existing file is
 * flagged so that Add stops accepting items. The import can also skip the item list and read only
 * the GUID map.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    /// <summary>
    /// Each concrete item type is listed here so that XmlSerializer can write and read it inside a
    /// list typed by the base class.
    /// </summary>
    [XmlInclude(typeof(UrAddSystemDeviceItem))]
    [XmlInclude(typeof(UrAddControllerItem))]
    [XmlInclude(typeof(UrAddLayoutItem))]
    [XmlInclude(typeof(UrAddLayoutGroupItem))]
    [XmlInclude(typeof(UrAddBusItem))]
    [XmlInclude(typeof(UrAddUiElementItem))]
    [XmlInclude(typeof(UndoRedoItem))]
    [XmlRoot("UndoRedo")]
    [Serializable]
    public class UndoRedoItems
    {
        [XmlIgnore]
        public readonly Dictionary<System.Guid, System.Guid> SubstitutedIds = new Dictionary<System.Guid, System.Guid>();

        [XmlElement("UndoRedoItems")]
        public readonly List<UndoRedoItem> Items = new List<UndoRedoItem>(500);

        /// <summary>
        /// While this is true, Add discards every item, so a model read from a file keeps only the
        /// items it was loaded with.
        /// </summary>
        [XmlIgnore]
        public bool IsFileSavedModel;

        public UndoRedoItems()
        {

        }

        /// <summary>
        /// The serializer writes SubstitutedIds through this string. On reading, the setter refills
        /// the dictionary and replaces its previous content.
        /// </summary>
        [XmlElement("SubstitutedIds")]
        public string XmlSubstitutedIds
        {
            get { return GuidDictToString(SubstitutedIds); }
            set { StringToGuidDict(value, SubstitutedIds); }
        }

        public void Add(UndoRedoItem item)
        {
            if (IsFileSavedModel || item == null || item.IsEmpty()) return;

            Items.Add(item);
        }

        public void Clear()
        {
            Items.Clear();

            // Clearing leaves IsFileSavedModel as it is, so a cleared model that came from a file
            // still rejects Add.
            SubstitutedIds.Clear();
        }


        /// <summary>
        /// Returns false for a null model, a blank file name, or a failure while writing, which is
        /// caught and printed.
        /// </summary>
        public static bool ExportToFile(UndoRedoItems exportData, string fileName)
        {
            if (exportData == null || string.IsNullOrWhiteSpace(fileName))
                return false;

            try
            {
                var ser = new XmlSerializer(typeof(UndoRedoItems));
                System.IO.TextWriter textWriter = new System.IO.StreamWriter(fileName);
                ser.Serialize(textWriter, exportData);
                textWriter.Close();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return false;
            }

            return true;
        }

        public static UndoRedoItems ImportFromFile(string fileName, bool onlySubstitutedIds)
        {
            var items = new UndoRedoItems();
            if (!System.IO.File.Exists(fileName))
            {
                items.IsFileSavedModel = false;
                return items;// empty
            }

            items.IsFileSavedModel = true;
            XmlSerializer ser = null;

            if (onlySubstitutedIds)
            {
                // The override marks Items as XmlIgnore, so only SubstitutedIds is read and the
                // returned model has an empty item list.
                var attrOverrides = new XmlAttributeOverrides();
                var attrs = new XmlAttributes();

                attrs.XmlElements.Add(new XmlElementAttribute("UndoRedoItems"));
                attrs.XmlIgnore = true;
                attrOverrides.Add(typeof(UndoRedoItems), "Items", attrs);

                ser = new XmlSerializer(typeof(UndoRedoItems), attrOverrides);
            }
            else
                ser = new XmlSerializer(typeof(UndoRedoItems));

            // Unlike ExportToFile, this method does not catch errors from opening or deserializing
            // the file; they reach the caller.
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open))
            {
                // The object created above is replaced here, and the deserialized one gets
                // IsFileSavedModel false because the field is XmlIgnore, so the flag is set
                // again.
                items = (UndoRedoItems)ser.Deserialize(fs);
                items.IsFileSavedModel = true;
                fs.Close();
            }
            return items;
        }

        public static string GuidDictToString(Dictionary<System.Guid, System.Guid> guidDict)
        {
            // Each pair is appended as key, comma, value, semicolon, so two pairs give
            // "k1,v1;k2,v2;".
            var sb = new System.Text.StringBuilder(64000);
            foreach (var guidPair in guidDict)
            {
                sb.Append(guidPair.Key.ToString() + "," + guidPair.Value.ToString() + ";");
            }
            return sb.ToString();
        }

        public static void StringToGuidDict(string srcDict, Dictionary<System.Guid, System.Guid> destDict)
        {
            destDict.Clear();
            // Empty pieces are dropped, so the trailing semicolon is harmless. A piece without
            // exactly two parseable GUIDs is skipped, and a repeated key makes Add throw
            // ArgumentException.
            var substituteStrings = srcDict.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var str in substituteStrings)
            {
                var twoGuids = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Guid d;
                Guid s;
                if (twoGuids.Length == 2 &&
                    Guid.TryParse(twoGuids[0], out d) &&
                    Guid.TryParse(twoGuids[1], out s))
                {
                    destDict.Add(d, s);
                }
            }
        }
    }
}
