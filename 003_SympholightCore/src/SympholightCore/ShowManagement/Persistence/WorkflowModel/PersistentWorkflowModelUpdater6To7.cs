/*
 * Migrates a version 6 workflow model to version 7 in place. Digital media player blocks lose the
 * interchangeable input for the test file name port, and human centric lighting blocks have the
 * separators in their time and value pair strings normalised to a single '.'. After that, every
 * connection whose input port identifier equals the test file name identifier is removed from the
 * model, whatever block it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.Workflow.Blocks.Device.DigitalMediaPlayer;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Blocks.Misc.DynamicSignal;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// This is the persistent workflow model updater for version 6 to version 7.
    /// </summary>
    public sealed class PersistentWorkflowModelUpdater6To7 : IPersistentModelUpdater
    {
        /// <inheritdoc />
        public PersistentWorkflowModelUpdater6To7()
        {
        }

        /// <inheritdoc />
        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        /// <inheritdoc />
        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Only a version 6 model is accepted. Any other model is returned unchanged by
            // UpdateModel.
            return new List<int> { 6 }.AsReadOnly();
        }

        /// <inheritdoc />
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var model = previousModel as PersistentWorkflowModel;
            if (model == null || previousModel.Version != 6)
            {
                return previousModel;
            }

            var updatedModel = model;
            updatedModel.Version = 7;

            foreach (var block in updatedModel.Blocks)
            {
                if (block.Type.Equals(DigitalMediaPlayerBlock.Type.Identifier))
                {
                    //check if the port is exist so that the removed ad testing block will not break the Showfile
                    PersistentWorkflowInterchangeableInput adTestFilePortToRemove = null;
                    // Only the first interchangeable input whose port has the test file name
                    // identifier is removed.
                    for (int i = 0; i < block.InterchangeableInputs.Count; ++i)
                    {
                        PersistentWorkflowInterchangeableInput candidate = block.InterchangeableInputs[i];
                        if (candidate.Port != null && candidate.Port.Identifier == AdTestBlock.TESTFILENAME)
                        {
                            adTestFilePortToRemove = candidate;
                            break;
                        }
                    }

                    //remove the port
                    if (adTestFilePortToRemove != null)
                    {
                        block.InterchangeableInputs.Remove(adTestFilePortToRemove);
                    }
                }
                else if (block.Type.Equals(HumanCentricLightingBlock.Type.Identifier))
                {
                    foreach (var property in block.Properties)
                    {
                        // Properties are chosen by value type name, not by identifier, so every
                        // time and value pair array property on the block is processed.
                        if (property.ValueType == TimeValuePairArrayDataType.Instance.Name)
                        {
                            if (property.Values != null)
                            {
                                for (int i = 0; i < property.Values.Count; i++)
                                {
                                    string value = property.Values[i];
                                    // Only values with exactly one '#' are changed. The part after
                                    // it is scanned from the end.
                                    string[] parts = value.Split('#');

                                    if (parts.Length == 2)
                                    {
                                        bool dash = false;
                                        // The last character that is neither a digit nor '-'
                                        // becomes '.', and every earlier such character is
                                        // deleted. For example "1,234,5" becomes "1.234.5" and
                                        // then "1234.5".
                                        for (int n = parts[1].Length - 1; n >= 0; n--)
                                        {
                                            char c = parts[1][n];
                                            if (!char.IsDigit(c) && c != '-')
                                            {
                                                if (!dash)
                                                {
                                                    dash = true;
                                                    // Replace changes every occurrence of that character
                                                    // in the string, not only the one at n. Those
                                                    // earlier copies, now '.', are then deleted by the
                                                    // branch below as the scan reaches them.
                                                    parts[1] = parts[1].Replace(parts[1][n], '.');
                                                }
                                                else
                                                {
                                                    parts[1] = parts[1].Remove(n, 1);
                                                }
                                            }
                                        }

                                        property.Values[i] = parts[0] + "#" + parts[1];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Check for the connection to the AD testing block's virtual "Filename" port, and remove it.
            List<PersistentWorkflowConnection> connectionsToRemove = new List<PersistentWorkflowConnection>();
            // Matching connections are collected first and removed afterwards, so the collection
            // is not changed while it is being enumerated.
            foreach (PersistentWorkflowConnection conn in updatedModel.Connections)
            {
                if (conn.InPortIdentifier == AdTestBlock.TESTFILENAME)
                {
                    connectionsToRemove.Add(conn);
                }
            }

            //remove the connection
            if (connectionsToRemove.Count > 0)
            {
                for (int i = 0; i < connectionsToRemove.Count; ++i)
                {
                    updatedModel.Connections.Remove(connectionsToRemove[i]);
                }

                connectionsToRemove.Clear();
            }

            return updatedModel;
        }
    }
}
