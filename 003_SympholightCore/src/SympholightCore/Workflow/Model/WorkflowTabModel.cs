using System;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// An implementation of a workflow tab model.
    /// </summary>
    public class WorkflowTabModel : IWorkflowTabModel
    {
        #region Members

        private string m_tabName;

        private readonly Guid m_identifier;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowTabModel"/> class.
        /// </summary>
        /// <param name="tabName">Name of the tab. Can be any string.</param>
        public WorkflowTabModel(string tabName)
        {
            // The name is stored as given; null is not rejected.
            m_tabName = tabName;
            // Each new tab gets a fresh identifier; the other constructor keeps an identifier that
            // was saved before.
            m_identifier = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowTabModel"/> class with an already set identifier.
        /// </summary>
        /// <param name="tabName">Name of the tab. Can be any string.</param>
        /// <param name="identifier">The identifier of the workflow tab.</param>
        public WorkflowTabModel(string tabName, Guid identifier)
        {
            m_tabName = tabName;
            m_identifier = identifier;
        }

        #region Implementation of IWorkflowTabModel

        /// <summary>
        /// Name of the tab. Can be any string.
        /// </summary>
        public string TabName
        { 
            get { return m_tabName; }
            set
            {
                // The event is raised on every assignment, even when the name is unchanged.
                var oldName = m_tabName;
                m_tabName = value;
                TabNameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldName, value));
            }
        }

        /// <summary>
        /// The identifier of the workflow tab.
        /// </summary>
        public Guid TabIdentifier
        {
            get { return m_identifier; }
        }

        /// <summary>
        /// Event invoked when <see cref="TabName"/> is changed to a new, valid value.
        /// Use <see cref="ValueChangedEventArgs{T}.OldValue"/> and <see cref="ValueChangedEventArgs{T}.NewValue"/> to find out what has been
        /// changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<string>> TabNameChanged;

        #endregion
    }
}
