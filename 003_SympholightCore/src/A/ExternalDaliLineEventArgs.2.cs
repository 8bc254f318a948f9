/*
 * Wraps an external DALI line together with a flag that says whether that line was added or
 * removed, for passing to event handlers.
 */
using System;
using SympholightCore.DaliSL;

namespace A
{
    internal class ExternalDaliLineEventArgs : EventArgs
    {
        #region Enums

        /// <summary>
        /// There are only two kinds, so EventType tells an added line apart from a removed one.
        /// </summary>
        public enum ExternalDaliLineEventType
        {
            LineAdded, LineRemoved
        }
        #endregion

        #region struct

        private SympholightCore.DaliSL.ExternalDaliLine _externalLineEngine;
        private ExternalDaliLineEventType _eventType;



        #endregion

        #region C'tors
        public ExternalDaliLineEventArgs(ExternalDaliLineEventType type, ExternalDaliLine lineEngine)
        {
            // The constructor goes through the public setters, so a handler can still replace both
            // values after construction.
            EventType = type;
            ExternalLineEngine = lineEngine;
        }
        #endregion
        #region properties
        public ExternalDaliLine ExternalLineEngine
        {
            get { return _externalLineEngine; }
            set { _externalLineEngine = value; }
        }

        public ExternalDaliLineEventType EventType
        {
            get { return _eventType; }
            set { _eventType = value; }
        }
        #endregion
    }
}
