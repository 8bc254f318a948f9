/*
 * Base for input content owned by a design-time block, holding an identifier plus display name,
 * prefix and postfix texts. The three texts go through ChangeProperty, which stores the value and
 * raises the matching change event unless the owner's workflow model is in silent update.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using EventArgs = Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>;

namespace SympholightCore.Workflow.Model;

/// <summary>
/// Desktop client specific implementation of <see cref="IInterchangeableInputContent"/>.
/// </summary>
[ExcludeFromCodeCoverage]
[PublicAPI]
#pragma warning disable MSML009
public abstract class InterchangeableInputContent : IInterchangeableInputContent
#pragma warning restore MSML009
{
    #region Local Fields
    private readonly IDesignTimeWorkflowModel _workflowModel;
    private string _displayName;
    private string _prefix;
    private string _postfix;
    private readonly IDesignTimeBlock _owner;
    private string _identifier;
    #endregion Local Fields

    #region c'tor
    protected InterchangeableInputContent(IDesignTimeBlock owner, string identifier, string displayName)
    {
        // Must run before any text property is set, because ChangeProperty reads SilentUpdate from
        // this model; a null owner throws here.
        _workflowModel = owner.Owner;
        _owner = owner;
        // Identifier is a plain field and raises no change event.
        Identifier = identifier;
        DisplayName = displayName;

        // Additional parameters
        Prefix = string.Empty;
        // Prefix and postfix start as empty strings, not null; no handler can be attached during
        // construction, so no events are raised.
        Postfix = string.Empty;
    }
    #endregion ctor()

    #region Public Properties
    public virtual IDesignTimeBlock Owner => _owner;

    /// <summary>
    /// Provides the prefix content is shown beneath.
    /// </summary>
    public string Prefix
    {
        get => _prefix;
        set => ChangeProperty(ref _prefix, PrefixChanged, value);
    }

    /// <summary>
    /// The display name of the widget content.
    /// </summary>
    public string DisplayName
    {
        get => _displayName;
        set => ChangeProperty(ref _displayName, DisplayNameChanged, value);
    }

    /// <summary>
    /// Provides the postfix content is shown beneath.
    /// </summary>
    public string Postfix
    {
        get => _postfix;
        set => ChangeProperty(ref _postfix, PostfixChanged, value);
    }

    /// <summary>
    /// Unique identifier of the exchangeable block containing the input.
    /// </summary>
    public string Identifier { get => _identifier; set => _identifier = value; }
    #endregion Public Properties

    #region Public Events

    public event EventHandler<EventArgs> DisplayNameChanged;

    public event EventHandler<EventArgs> PrefixChanged;

    public event EventHandler<EventArgs> PostfixChanged;

    #endregion Public Events

    #region Methods
    /// <summary>
    /// Always stores newValue with no equality check, so setting the same text again still raises
    /// the event when not silent.
    /// </summary>
    protected void ChangeProperty<TValueType>(ref TValueType target,
        EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<TValueType>> handler,
        TValueType newValue)
    {
        var oldValue = target;
        target = newValue;

        // With SilentUpdate on, the value still changes but listeners are not told.
        if (!_workflowModel.SilentUpdate &&
            handler != null)
        {
            handler(this,
                new Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<TValueType>(oldValue,
                    newValue));
        }
    }
    #endregion Methods
}
