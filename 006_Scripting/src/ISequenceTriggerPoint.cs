using Torverex.Content.Model;
using Torverex.Content.Model.Sequence;
using System;

namespace Scripting
{
    /// <summary>
    /// Marks the trigger point of a sequence item.
    /// </summary>
    public interface ISequenceTriggerPoint : IRuntimeContentObject
    {
    	/// <summary>
    	/// Position of the trigger point, held as a 64-bit frame value.
    	/// </summary>
    	Int64 Position { get; set; }
    }
}
