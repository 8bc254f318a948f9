/*
 * Holds one compiler message for a script: its severity, when it was produced, its text, the
 * script's name, and the line and column it refers to. The constructor sets every value once, and
 * each property only reads its backing field. The timestamp is turned into display text at
 * construction, so the original DateTime is not kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelleVio
{
    public class ScriptCompilerMessage : INotifyPropertyChanged
    {
        /// <summary>
        /// Readonly, so these values cannot change after the constructor runs.
        /// </summary>
        private readonly MessageType messageType;
        private readonly string timestamp;
        private readonly string messageText;
        private readonly string scriptName;
        private readonly int lineNo;
        private readonly int columnNo;

        public enum MessageType
        {
            Info,
            Warning,
            Error
        }

        public MessageType MType
        {
            get { return messageType; }
        }

        public string Timestamp
        {
            get { return timestamp; }
        }

        public string MessageText
        {
            get { return messageText; }
        }

        public string ScriptName
        {
            get { return scriptName; }
        }

        public int LineNo
        {
            get { return lineNo; }
        }

        public int ColumnNo
        {
            get { return columnNo; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raising the event with no subscribers does nothing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value under the type's default comparer leaves the field unchanged, raises
            // no event and returns false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        public ScriptCompilerMessage(MessageType type, DateTime timestamp, string messageText, string scriptName, int lineNo, int columNo)
        {
            this.messageType = type;
            // Custom format using the current culture, so ':' becomes that culture's time
            // separator.
            this.timestamp = timestamp.ToString("dd.MM.yyyy HH:mm:ss");
            this.messageText = messageText;
            this.scriptName = scriptName;
            this.lineNo = lineNo;
            this.columnNo = columNo;
        }
    }
}
