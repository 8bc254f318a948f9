using System;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// What an interchangeable input can hold: a port or a property of a block.
    /// </summary>
    public interface IInterchangeableInputContent
    {
        IDesignTimeBlock Owner { get; }
        string Prefix { get; set; }
        string DisplayName { get; set; }
        string Postfix { get; set; }
        string Identifier { get; set; }
        event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;
        event EventHandler<ValueChangedEventArgs<string>> PrefixChanged;
        event EventHandler<ValueChangedEventArgs<string>> PostfixChanged;
    }
}
