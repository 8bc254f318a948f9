/*
 * Event data that carries a name plus a settable validity flag, so whoever receives the event can
 * report back whether that name is acceptable.
 */
using SympholightCore.Workflow.Model;
using System;
using System.Windows;

namespace Sympholight.Workflow.View
{
    public class NameChangedEventArgs : EventArgs
    {
        private string currentName;
        private bool isNameValid;

        public NameChangedEventArgs(string currentName)
        {
            this.CurrentName = currentName;
            // The flag starts false, so the name stays marked invalid unless a handler sets it to
            // true.
            this.IsNameValid = false;
        }

        public string CurrentName 
        {
            get { return currentName; }
            set { currentName = value; }
        }

        public bool IsNameValid
        {
            get { return isNameValid; }
            set { isNameValid = value; }
        }
    }
}
