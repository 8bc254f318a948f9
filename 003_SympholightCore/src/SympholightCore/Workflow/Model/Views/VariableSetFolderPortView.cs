using System;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.Views
{
    /// <summary>
    /// Represents a port that is capable of sending a single variable set to another terminal object.
    /// </summary>
    internal sealed class VariableSetFolderPortView : DesignTimeDataPort, DesignTimeDataPortView
    {
        public VariableSetFolderPortView(DataPortDescriptor modelDescriptor, IDesignTimeBlock owningBlock)
            : base(modelDescriptor, owningBlock)
        {
            // Only the number of data types is checked, so any single data type passes even though
            // the message names only one.
            if (modelDescriptor.DataTypes.Length != 1)
                throw new ArgumentException("The view is only supported for ports of the data type 'System.Guid[]'.");
        }
    }
}
