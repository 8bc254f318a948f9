/*
 * Event data naming an external DALI line and whether it was added or removed. The constructor
 * sets both values, and public setters can replace them.
 */
using System;

namespace A
{
    internal class ExternalDaliLineEventArgs : EventArgs
    {
        private SympholightCore.DaliSL.ExternalDaliLine externalLine;

        private ExternalDaliLineEventArgs.EventKind eventType;

        public ExternalDaliLineEventArgs(ExternalDaliLineEventArgs.EventKind eventType, SympholightCore.DaliSL.ExternalDaliLine externalLine)
        {
            this.EventType = eventType;
            this.ExternalLineEngine = externalLine;
        }

        public SympholightCore.DaliSL.ExternalDaliLine ExternalLineEngine
        {
            get
            {
                return this.externalLine;
            }

            set
            {
                this.externalLine = value;
            }
        }

        public ExternalDaliLineEventArgs.EventKind EventType
        {
            get
            {
                return this.eventType;
            }

            set
            {
                this.eventType = value;
            }
        }

        /// <summary>
        /// The explicit values 0 and 1 fix the numeric form of each kind.
        /// </summary>
        public enum EventKind : int
        {
            Added = 0,

            Removed = 1,
        }
    }
}
