/*
 * Migrates a version 4 workflow model to version 5 in place. Every block position is scaled, DDS
 * assembling blocks get type, max and min properties for each field, and vertical and horizontal
 * movement blocks are rebuilt as showrail blocks with their connections retargeted. Blocks that
 * need an absolute port get one. UpdateConfigurableMovementBlock does not change the block list
 * while UpdateModel is looping over it by index. Instead it records old and new block pairs in the
 * bpf field, and UpdateModel swaps them in after the loop and then empties the field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using SympholightCore.Workflow.Blocks.Device.Johnson;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Blocks.Misc.DynamicSignal;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Network;
using SympholightCore.Workflow.Blocks.Network.Model;
using SympholightCore.Workflow.Blocks.Parser.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using PortAttribute = SympholightCore.Workflow.Model.PortAttribute;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// This is the persistent workflow model updater for version 4 to version 5.
    /// </summary>
    public sealed class PersistentWorkflowModelUpdater4To5 : IPersistentModelUpdater
    {
        /// <summary>
        /// Pairs of old movement block and its showrail replacement.
        /// UpdateConfigurableMovementBlock fills it during the block loop, and UpdateModel swaps
        /// the pairs into the model and empties it after the loop.
        /// </summary>
        private readonly List<Tuple<PersistentWorkflowBlock, PersistentWorkflowBlock>> bpf =
            new List<Tuple<PersistentWorkflowBlock, PersistentWorkflowBlock>>();

        /// <inheritdoc />
        public PersistentWorkflowModelUpdater4To5()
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
            // Only a version 4 model is accepted, which matches the version check in UpdateModel.
            return new List<int> {4}.AsReadOnly();
        }

        /// <inheritdoc />
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            // A model that is not a workflow model, or is not at version 4, comes back unchanged,
            // so this updater can be offered any model.
            var model = previousModel as PersistentWorkflowModel;
            if (model == null || previousModel.Version != 4)
            {
                return previousModel;
            }

            // No copy is made: the caller's model object is changed and returned.
            var updatedModel = model;
            updatedModel.Version = 5;

            for (var index = 0; index < updatedModel.Blocks.Count; ++index)
            {
                var block = updatedModel.Blocks[index];
                // Scales the existing coordinates, for example PosX 100 becomes 165 and PosY 100
                // becomes 130.
                block.PosX *= 1.65;
                block.PosY *= 1.30;

                if (block.Type.Equals(DdsAssemblingBlock.Type.Identifier))
                {
                    // Fields are numbered from 1 up to the highest trailing number found, with at
                    // least one field. The loop condition recounts over Properties on every pass,
                    // and Properties grows inside the loop.
                    for (var i = 1; i <= GetNumberOfDdsFields(block.Properties); i++)
                    {
                        // The identifier is formatted with the field counter i, so each pass of
                        // this loop writes its own three identifiers for this block.
                        block.Properties.Add(new PersistentWorkflowProperty
                        {
                            Identifier = string.Format(DdsPropertyMigrateHelper.DdsFieldIdentifierTemplate,
                                DdsAssemblingBlock.Ddstype.Identifier, i),
                            Value = DdsAssemblingBlock.Ddstype.InitialValue,
                            ValueType = typeof(string).Name
                        });
                        // The value is written as the text "512" and marked with the long value
                        // type, so it is stored as a string like every other persisted value.
                        block.Properties.Add(new PersistentWorkflowProperty
                        {
                            Identifier = string.Format(DdsPropertyMigrateHelper.DdsFieldIdentifierTemplate,
                                DdsAssemblingBlock.Ddsmax.Identifier, i),
                            Value = 512.ToString(),
                            ValueType = typeof(long).Name
                        });
                        block.Properties.Add(new PersistentWorkflowProperty
                        {
                            Identifier = string.Format(DdsPropertyMigrateHelper.DdsFieldIdentifierTemplate,
                                DdsAssemblingBlock.Ddsmin.Identifier, i),
                            Value = 500.ToString(),
                            ValueType = typeof(long).Name
                        });
                    }
                }
                else if (block.Type.Equals(VerticalMovementBlock.Type.Identifier))
                {
                    // The vertical case passes upwards as true, and that flag selects
                    // ConvertDownwards, which is the plus and minus conversion.
                    UpdateConfigurableMovementBlock(block, updatedModel, VerticalMovementBlock.Moveheight.Identifier,
                        VerticalMovementBlock.Position.Identifier, JohnsonShowrailBlock.MOVEHEIGHT, true);
                }
                else if (block.Type.Equals(HorizontalMovementBlock.Type.Identifier))
                {
                    // The horizontal case leaves upwards false, which selects ConvertUpwards, the
                    // multiply and divide conversion.
                    UpdateConfigurableMovementBlock(block, updatedModel, HorizontalMovementBlock.Movelength.Identifier,
                        HorizontalMovementBlock.Position.Identifier, JohnsonShowrailBlock.MOVELENGTH);
                }

                // The absolute port is checked and added separately from the branches above, so a
                // replaced movement block gets it on the old block and on its showrail
                // replacement.
                if (DynamicSignalUtil.NeedsAbsolutePort(block.Type))
                {
                    // The port is built from the EcAbsolute port descriptor and forced to active
                    // mode.
                    var targets = new PersistentWorkflowPort
                    {
                        Type = EcAbsolute.Port.PortClass,
                        Direction = EcAbsolute.Port.Direction,
                        DisplayName = EcAbsolute.Port.DisplayName,
                        Identifier = EcAbsolute.Port.Identifier,
                        Mode = PortMode.Active,
                        ValueType = EcAbsolute.Port.DataType.Name,
                        Attributes = new List<PersistentWorkflowModelAttribute>()
                    };

                    // The resume behaviour is stored on the port as a plain name and value
                    // attribute pair.
                    PortAttribute resumeAttribute =
                        new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue);

                    targets.Attributes.Add(new PersistentWorkflowModelAttribute
                    {
                        Name = resumeAttribute.Name,
                        Value = resumeAttribute.ValueText
                    });
                    block.Ports.Add(targets);

                    // For a movement block, UpdateConfigurableMovementBlock has already recorded
                    // the pair in this same pass, so the lookup by reference finds it. The same
                    // port object is then added to the replacement as well.
                    var replacement = bpf.Find(p => p.Item1 == block);
                    if (replacement != null)
                    {
                        replacement.Item2.Ports.Add(targets);
                    }
                }
            }

            // Each replacement is appended at the end of Blocks, so replaced blocks move after all
            // the others in the list.
            for (var i = 0; i < bpf.Count; i++)
            {
                updatedModel.Blocks.Remove(bpf[i].Item1);
                updatedModel.Blocks.Add(bpf[i].Item2);
            }

            // The list is emptied so the next call on this instance starts with no pairs.
            bpf.Clear();

            return updatedModel;
        }

        /// <summary>
        /// Builds a showrail block from a movement block. It keeps only the pulse mode property and
        /// a converted device property, renames the position input port, and renumbers
        /// interchangeable inputs and matching incoming connections down by one. It then records
        /// the old and new pair in bpf and leaves the model's block list untouched.
        /// </summary>
        private void UpdateConfigurableMovementBlock(
            PersistentWorkflowBlock block,
            PersistentWorkflowModel wfModel,
            string movementBlockPropIdentifier,
            string movementBlockInPortIdentifier,
            string deviceBlockPropIdentifier,
            bool upwards = false)
        {
            // If the block has no pulse mode property, this empty property is still copied into
            // the new block.
            var deviceModeProperty = new PersistentWorkflowProperty();
            // If no alias property is found, both converters return an empty string because their
            // loops never run.
            var deviceAlias = string.Empty;

            // Get device alias from movement block property that contains the alias of the device property id
            for (var propIndex = 0; propIndex < block.Properties.Count; ++propIndex)
            {
                var property = block.Properties[propIndex];
                if (property.Identifier.Equals(movementBlockPropIdentifier))
                {
                    // If the alias property appears more than once, the last one wins.
                    deviceAlias = property.Value;
                }

                if (property.Identifier.Equals(BlockEventInputDescriptor.PulseMode.Identifier))
                {
                    deviceModeProperty = property;
                }
            }

            // The flag is inverted here: true selects ConvertDownwards and false selects
            // ConvertUpwards.
            var updPropVal = upwards
                ? ConvertDownwards(deviceAlias, block.DisplayName)
                : ConvertUpwards(deviceAlias, block.DisplayName);

            // This list replaces all of the old block's properties, so anything other than pulse
            // mode and the device property is dropped.
            var properties = new List<PersistentWorkflowProperty>
            {
                new PersistentWorkflowProperty(deviceModeProperty),
                new PersistentWorkflowProperty
                {
                    Identifier = Showrail.Deviceprops.Identifier,
                    Value = updPropVal,
                    ValueType = Showrail.Deviceprops.Type.DesignTimeValueType.Name
                }
            };

            // Only the input port matching the movement identifier is carried over, retyped as the
            // showrail amount port. Every other port is dropped.
            var ports = new List<PersistentWorkflowPort>();
            for (var outPortIndex = 0; outPortIndex < block.Ports.Count; ++outPortIndex)
            {
                if (block.Ports[outPortIndex].Identifier.Equals(movementBlockInPortIdentifier))
                {
                    ports.Add(new PersistentWorkflowPort(block.Ports[outPortIndex])
                    {
                        Type = Showrail.Showrailamount.PortClass,
                        ValueType = Showrail.Showrailamount.DataType.DesignTimeValueType.Name,
                        Identifier = Showrail.Showrailamount.Identifier,
                        Direction = Showrail.Showrailamount.Direction
                    });
                }
            }

            var interchangeableInputs =
                new List<PersistentWorkflowInterchangeableInput>();
            foreach (var interchangeableInput in block.InterchangeableInputs)
            {
                var updInterchangeableInput =
                    new PersistentWorkflowInterchangeableInput(interchangeableInput);

                if (updInterchangeableInput.Type == InterchangeableInputType.Port)
                {
                    // The identifier is renumbered down by one, for example a trailing 3 is
                    // formatted with 2. An identifier with no trailing digits makes
                    // GetParameterNumber throw a FormatException.
                    updInterchangeableInput.Port.Identifier =
                        string.Format(BlockPortDescriptor.DynamicPortDisplayNameTemplate,
                            GetParameterNumber(updInterchangeableInput.Port.Identifier) - 1);
                }
                else if (updInterchangeableInput.Type == InterchangeableInputType.Property)
                {
                    updInterchangeableInput.Property.Identifier =
                        string.Format(BlockPortDescriptor.DynamicPortDisplayNameTemplate,
                            GetParameterNumber(updInterchangeableInput.Property.Identifier) - 1);
                }

                interchangeableInputs.Add(updInterchangeableInput);
            }

            //MovementBlock deprecated so we create a showrail block
            var bl = new PersistentWorkflowBlock(block)
            {
                DisplayName = Showrail.Type.DisplayName,
                Type = Showrail.Type.Identifier,
                Ports = ports,
                Properties = properties,
                InterchangeableInputs = interchangeableInputs
            };
            // Connections keep pointing at block.Id and only their port identifiers change.
            // Outgoing links from the position port move to the showrail amount port, and incoming
            // links whose port identifier contains the device property identifier are renumbered
            // down by one.
            for (var connIndex = 0; connIndex < wfModel.Connections.Count; ++connIndex)
            {
                if (wfModel.Connections[connIndex].OutBlockId == block.Id &&
                    wfModel.Connections[connIndex].OutPortIdentifier.Equals(movementBlockInPortIdentifier))
                {
                    wfModel.Connections[connIndex].OutPortIdentifier = Showrail.Showrailamount.Identifier;
                }
                else if (wfModel.Connections[connIndex].InBlockId == block.Id &&
                         wfModel.Connections[connIndex].InPortIdentifier.Contains(deviceBlockPropIdentifier))
                {
                    wfModel.Connections[connIndex].InPortIdentifier =
                        string.Format(BlockPortDescriptor.DynamicPortDisplayNameTemplate,
                            GetParameterNumber(wfModel.Connections[connIndex].InPortIdentifier) - 1);
                }
            }

            // Only the first block in the model with a matching Id is paired, and nothing is
            // recorded if there is no such block.
            for (var blIndex = 0; blIndex < wfModel.Blocks.Count; ++blIndex)
            {
                if (wfModel.Blocks[blIndex].Id != block.Id)
                {
                    continue;
                }

                bpf.Add(new Tuple<PersistentWorkflowBlock, PersistentWorkflowBlock>(wfModel.Blocks[blIndex], bl));
                break;
            }
        }

        private static string ConvertUpwards(string inWfConnection, string inWfDisplayName)
        {
            var upwardsConn = string.Empty;
            for (var i = 0; i < inWfConnection.Length; ++i)
            {
                // The initial value is set only inside the loop, so an empty input gives an empty
                // string and not the initial value.
                if (i == 0)
                {
                    upwardsConn = Showrail.Deviceprops.InitialValue;
                }

                if (inWfConnection[i] == '*')
                {
                    upwardsConn += string.Format(LocalwfVelocityPropConverter.MultiplierTemplate, i);
                }
                else if (inWfConnection[i] == '/')
                {
                    upwardsConn += string.Format(LocalwfVelocityPropConverter.DividerTemplate, i);
                }
                else
                {
                    throw new InvalidDataException(string.Format(LocalwfVelocityPropConverter.ErrorDescriptionTemplate,
                        inWfConnection[i], HorizontalMovementBlock.Movelength.Identifier, inWfDisplayName));
                }
            }

            return upwardsConn;
        }

        /// <summary>
        /// Turns a string of '+' and '-' into the plus and minus templates, each formatted with its
        /// index. The boolean operator is placed between entries, so "+-" gives Mult(0), the
        /// operator, then Div(1), with nothing after the last entry. Any other character throws
        /// InvalidDataException.
        /// </summary>
        private static string ConvertDownwards(string inWfConnection, string inWfDisplayName)
        {
            var downConn = string.Empty;
            for (var i = 0; i < inWfConnection.Length; ++i)
            {
                if (inWfConnection[i] == '+')
                {
                    downConn += string.Format(PlusMinusPropConverter.MultiplierTemplate, i);
                }
                else if (inWfConnection[i] == '-')
                {
                    downConn += string.Format(PlusMinusPropConverter.DividerTemplate, i);
                }
                else
                {
                    throw new InvalidDataException(string.Format(LocalwfVelocityPropConverter.ErrorDescriptionTemplate,
                        inWfConnection[i], VerticalMovementBlock.Moveheight.Identifier,
                        inWfDisplayName));
                }

                if (i != inWfConnection.Length - 1)
                {
                    downConn += LocalwfPropValueConverter<bool>.Operator;
                }
            }

            return downConn;
        }

        /// <summary>
        /// Returns the largest trailing number among property identifiers that contain the DDS
        /// default value text, with a minimum of 1. For example, matching identifiers ending in 2
        /// and 4 give 4.
        /// </summary>
        private static int GetNumberOfDdsFields(List<PersistentWorkflowProperty> bpProperties)
        {
            var maxNumberOfDdsFields = 1;
            for (var propIndex = 0; propIndex < bpProperties.Count; ++propIndex)
            {
                if (!bpProperties[propIndex].Identifier.Contains(DdsPropertyMigrateHelper.DdsDefaultValue))
                {
                    continue;
                }

                maxNumberOfDdsFields = Math.Max(maxNumberOfDdsFields,
                    GetParameterNumber(bpProperties[propIndex].Identifier));
            }

            return maxNumberOfDdsFields;
        }

        /// <summary>
        /// Parses the run of digits at the end of the string, for example "Input12" gives 12. The
        /// scan stops at 't' at index 4, and the substring starting at 5 with length 2 is "12".
        /// </summary>
        private static int GetParameterNumber(string input)
        {
            var match = input.Length - 1;

            while (match >= 0)
            {
                if (!char.IsNumber(input[match]))
                {
                    break;
                }

                // The index may reach -1, so an all-digit string is parsed whole.
                match--;
            }

            // When there are no trailing digits the length is 0, so int.Parse gets an empty string
            // and throws a FormatException.
            input = input.Substring(match + 1, (input.Length - 1) - match);

            return int.Parse(input);
        }
    }
}
