using System;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A model of the show that is edited, cleared, loaded and saved as a whole.
    /// </summary>
    public interface IEditableModel
    {
        bool IsDirty { get; set; }

        bool ModifiedDuringLoad { get; set; }

        event EventHandler IsDirtyChanged;

        void Reset();

        void Clear();
    }
}
