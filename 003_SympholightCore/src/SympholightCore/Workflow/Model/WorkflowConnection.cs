using System;
using Torverex.Contracts.Internal;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Base implementation of a workflow connection between two ports.
    /// </summary>
    public abstract class WorkflowConnection<TPortType>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowConnection{T}"/> class.
        /// </summary>
        /// <param name="inPort">The input port of the connection.</param>
        /// <param name="outPort">The output port of the connection.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="inPort"/> or <paramref name="outPort"/> is null</exception>
        protected WorkflowConnection(TPortType inPort, TPortType outPort)
        {
            // Both ports are required; for value-type ports the null checks never fail.
            if (inPort == null) throw new ArgumentNullException(A.OPS.K(10008));
            if (outPort == null) throw new ArgumentNullException(A.OPS.K(10021));

            m_inPort = inPort;
            m_outPort = outPort;
        }
        
        #endregion

        /// <summary>
        /// Set once in the constructor, so a connection's ends never change; reconnecting means
        /// creating a new connection.
        /// </summary>
        private readonly TPortType m_inPort;
        private readonly TPortType m_outPort;

        #region Properties

        /// <summary>
        /// Gets the input port of the connection.
        /// </summary>
        public TPortType InPort { get { return m_inPort; } }

        /// <summary>
        /// Gets the output port of the connection.
        /// </summary>
        public TPortType OutPort { get { return m_outPort; } }

        #endregion
    }
}
