/*
 * Builds one output string from a user-set format text in which "<token N>" markers stand for
 * input ports. When the format property changes, OnResultFormatChanged rewrites each marker into a
 * numbered string.Format item, sizes tokenValues to one slot per distinct token number and maps
 * each token's port key to its slot. RunInternal then reads every input data port and fills the
 * slots of ports that have a value. It writes the formatted text to the result port only when no
 * upstream block is still awaited and the trigger condition holds. RunInternal relies on
 * tokenPortDataTable and resultFormat, which OnResultFormatChanged builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Concatenation
{
    internal sealed partial class ConcatenateRuntimeBlock : LongExecutingRuntimeBlock
    {
        private readonly RuntimeDataPort<string> resultPort;
        private readonly RuntimeBlockProperty<string> resultFormatProp;
        /// <summary>
        /// Format text with each token replaced by "{index}", ready for string.Format with
        /// tokenValues.
        /// </summary>
        private string resultFormat;
        /// <summary>
        /// Maps an input port identifier to its slot in tokenValues; ports missing from it are
        /// ignored by RunInternal.
        /// </summary>
        private Dictionary<string, int> tokenPortDataTable;
        /// <summary>
        /// One value per distinct token number, ordered by first appearance in the format;
        /// reallocated, and so emptied, on every format change.
        /// </summary>
        private object[] tokenValues;

        /// <summary>
        /// Regex to identify all tokens inside a string.
        /// </summary>
        private static readonly Regex REGEX = new Regex(@"\<token ([0-9]+)\/?\>", RegexOptions.IgnoreCase);

        protected override bool RunInternal(
                                            object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule
                                            )
        {
            waitingForBlocks = null;

            // Every input data port is read on each run, so a value is taken fresh from its port
            // rather than kept from an earlier run.
            for (int i = 0; i < base.Ports.Count; i++)
            {
                RuntimeDataPort port = Ports[i] as RuntimeDataPort;
                if (port != null && port.PortDescriptor.Direction == PortDirection.In)
                {
                    List<RuntimeBlock> blocks;
                    object value;
                    port.GetValue(port, out value, out blocks);
                    // A non-null list means the port has no value yet; the blocks of all such
                    // ports are gathered so that every awaited block is reported, not only the
                    // first port's.
                    if (blocks != null)
                    {
                        if (waitingForBlocks == null)
                        {
                            waitingForBlocks = new List<RuntimeBlock>(blocks);
                        }
                        else
                        {
                            waitingForBlocks.AddRange(blocks);
                        }
                    }
                    else
                    {
                        int index;
                        // Several markers with the same token number share one slot, so the port's
                        // value fills every marker of that number.
                        if (tokenPortDataTable.TryGetValue(port.Identifier, out index))
                        {
                            tokenValues[index] = value;
                        }
                    }
                }
            }
            if (waitingForBlocks == null)
            {
                // Output is produced when exactly one case holds: value-prepending mode with a run
                // started by the trigger port, or normal mode with a run started by anything else.
                if ((IsValuePrepending() && initiatorDescriptor == DynamicArgumentBlock.TriggerPort) ||
                    (!IsValuePrepending() && initiatorDescriptor != DynamicArgumentBlock.TriggerPort))
                {
                    resultPort.SetValueFromOwner(this, string.Format(resultFormat, tokenValues));
                }
            }
            // Returns true even while waiting; the pending blocks travel out in waitingForBlocks.
            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == Concatenate.ResultFormatProperty)
            {
                // The format is rebuilt before the block is scheduled, so the scheduled run
                // already formats with the new slots.
                OnResultFormatChanged(resultFormatProp.Value);
                // Make the block reschedule itself
                this.Owner.ScheduleBlock(this);
            }
        }

        /// <summary>
        /// Called when the result format property changes.
        /// </summary>
        /// <param name="resultFormatValue">New result format.</param>
        private void OnResultFormatChanged(string resultFormatValue)
        {
            Match match = REGEX.Match(resultFormatValue);

            // Token numbers in order of appearance, repeats included, e.g. [3, 1, 3] for "A<token
            // 3> B<token 1/> C<token 3>".
            List<int> tokens = new List<int>();
            for (; match.Success; match = match.NextMatch())
            {
                // The token's number is the match's group; each token becomes the format item of
                // its value's slot ("{0}"), so string.Format fills it in.
                string temp = match.Groups[1].Value;
                // int.Parse throws OverflowException for a digit run beyond int range, before any
                // of the block's state has been replaced.
                int tokenId = int.Parse(temp);
                tokens.Add(tokenId);
            }
            // Distinct keeps first-appearance order, so [3, 1, 3] gives [3, 1]: token 3 takes slot
            // 0 and token 1 takes slot 1.
            List<int> distinctTokens = tokens.Distinct().ToList();
            tokenValues = new object[distinctTokens.Count];
            tokenPortDataTable = new Dictionary<string, int>();
            StringBuilder sb = new StringBuilder(resultFormatValue);
            // Running length change from earlier replacements, since match.Index refers to the
            // unchanged source text.
            int delta = 0;
            // A second scan of the unchanged text: all slots are known now, so every marker can be
            // replaced with its final index.
            match = REGEX.Match(resultFormatValue);
            for (; match.Success; match = match.NextMatch())
            {
                string tokenString = match.Value;
                int tokenId = int.Parse(match.Groups[1].Value);
                int index = distinctTokens.IndexOf(tokenId);
                // Gives the key that RunInternal compares with each input port's identifier.
                string portString = Concatenate.TranslateTokenString(tokenId);
                tokenPortDataTable[portString] = index;
                string indexString = "{" + index + "}";
                // Example: "<token 3>" at index 1 has 9 characters and becomes "{0}", so delta
                // drops to -6; "<token 1/>" at source index 12 is replaced at 6 with "{1}", delta
                // -13; the result is "A{0} B{1} C{0}".
                sb.Remove(match.Index + delta, tokenString.Length);
                sb.Insert(match.Index + delta, indexString);
                delta += indexString.Length - tokenString.Length;
            }
            // Text without any token passes through unchanged, and tokenValues is then empty.
            resultFormat = sb.ToString();
        }
    }

    internal sealed class ConcatenateRuntimeBlockFactory : RuntimeBlockFactory
    {
        private ConcatenateRuntimeBlockFactory() : base(Concatenate.Descriptor)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(
                                                          RuntimeWorkflowModel owner,
                                                          INotifyInitialized notifier,
                                                          Guid blockID,
                                                          object blockDescriptorInstance,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid scheduleModeGroupId)
        {
            return new ConcatenateRuntimeBlock(owner, notifier, blockID, blockDescriptorInstance, scheduleMode, scheduleModeGroupId);
        }

        /// <summary>
        /// The single shared factory; its private constructor allows no other instance.
        /// </summary>
        public static ConcatenateRuntimeBlockFactory Instance = new ConcatenateRuntimeBlockFactory();
    }
}
