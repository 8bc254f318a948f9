/*
 * Defines the XML shape of the saved shortcut file. A KeyboardShortcutSettings root holds a
 * Commands array of Command elements, each with an ID attribute and a Shortcuts array of Shortcut
 * elements. Each Shortcut stores its Key and Modifiers enum values as attributes. CommandRegistry
 * builds and reads these objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Sympholight.KeyboardShortcutManager.Model
{
    [Serializable]
    public class CommandSettings
    {
        [XmlAttribute]
        public string ID;

        [XmlArray]
        [XmlArrayItem("Shortcut")]
        public List<CommandShortcut> Shortcuts;
    }

    [Serializable]
    public class CommandShortcut
    {
        [XmlAttribute]
        public Key Key;

        [XmlAttribute]
        public ModifierKeys Modifiers;
    }

    [Serializable]
    [XmlRoot("KeyboardShortcutSettings")]
    public class KeyboardShortcutSettings
    {
        [XmlArray]
        [XmlArrayItem("Command")]
        public List<CommandSettings> Commands;

        public static KeyboardShortcutSettings FromXml(Stream xmlStream)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(KeyboardShortcutSettings));
                // CheckCharacters is off, so characters invalid in XML do not stop reading. Any
                // failure, including a wrong root element, returns null rather than throwing.
                using (XmlReader reader = XmlReader.Create(xmlStream, new XmlReaderSettings() { CheckCharacters = false }))
                {
                    return (KeyboardShortcutSettings)serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike FromXml, this lets errors propagate, and CommandRegistry.SaveKeyGestures catches
        /// them.
        /// </summary>
        public void SaveToXml(Stream xmlStream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(KeyboardShortcutSettings));
            serializer.Serialize(xmlStream, this);
        }
    }
}
