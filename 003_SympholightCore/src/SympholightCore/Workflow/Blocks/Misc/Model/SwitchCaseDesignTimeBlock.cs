/*
 * Maintains the output ports of a design-time switch-case block. A dictionary keyed by case text
 * and output type tracks the case ports and is exposed through a read-only view. SetNewPortList
 * brings the dictionary and the ports in line with a new case list, and OnPortsLoaded refills it
 * from persisted ports. The ignored cases live in one text property, joined by a separator
 * character that occurs in no entry, and are cached in a field. Changing the default port mode
 * adds or removes the default event and boolean ports.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using A;

    using SympholightCore.Workflow.Blocks.Data;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;
    using SympholightCore.Workflow.Persistence;
	using SympholightCore.Workflow.Blocks.Filtering;

    public sealed class SwitchCaseDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// Tuple keys compare by value, so the same case text and output type always find the same
        /// entry.
        /// </summary>
        private readonly Dictionary<Tuple<string, SwitchCaseOutputTypes>, IDesignTimePort> portMap;
		/// <summary>
		/// Caches the ignored cases; it stays null until the IgnoredCasesList getter or setter
		/// first fills it.
		/// </summary>
		private List<string> IgnoredCasesInputs;

        /// <summary>
        /// This is a read-only version of <see cref="portMap"/>.
        /// </summary>
        /// <remarks>
        /// This allows callers to access the data in the dictionary in a safe fashion.
        /// </remarks>
        private readonly ReadOnlyDictionary<Tuple<string, SwitchCaseOutputTypes>, IDesignTimePort> readonlyExpressionPortMap;

		public SwitchCaseDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, SwitchCaseBlock.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80d)
        {
            this.portMap = new Dictionary<Tuple<string, SwitchCaseOutputTypes>, IDesignTimePort>();
            // The wrapper is a live view of portMap, so later additions and removals show through
            // without rebuilding it.
            this.readonlyExpressionPortMap = new ReadOnlyDictionary<Tuple<string, SwitchCaseOutputTypes>, IDesignTimePort>(this.portMap);
        }

        /// <summary>
        /// Returns a read-only version of the expression-to-port map.
        /// </summary>
        public ReadOnlyDictionary<Tuple<string, SwitchCaseOutputTypes>, IDesignTimePort> ExpressionToPortMap
        {
            get
            {
                return this.readonlyExpressionPortMap;
            }
        }
        
        /// <summary>
        /// Applies a new list of case outputs to the block.
        /// </summary>
        /// <param name="newPorts">the new port packet identifiers</param>
        public void SetNewPortList(List<Tuple<string, SwitchCaseOutputTypes>> newPorts)
        {
            bool changed = false;

            // Add new input packets.
            foreach (var packet in newPorts)
            {
                // Only event and boolean outputs get a port here. Entries of other types are
                // skipped, but because they stay in newPorts they are not treated as out-dated
                // below either.
                if(packet.Item2 == SwitchCaseOutputTypes.EventOut || packet.Item2 == SwitchCaseOutputTypes.BoolOut)
                {
                    IDesignTimePort port;
                    if (!this.portMap.TryGetValue(packet, out port))
                    {
                        string identifier = SwitchCaseBlock.GetPortIdentifier(packet.Item1, packet.Item2);

                        port = this.FindPortByIdentifier(identifier);

                        // check if the port already exists, if so we want to reuse it
                        if (port != null)
                        {
                            port.DisplayName = packet.Item1;
                            this.portMap.Add(packet, port);
                        }
                        else
                        {
                            // Otherwise go ahead and create the port
                            var descriptor = SwitchCaseBlock.GetEventPortDescriptors(packet.Item1, packet.Item2, packet.Item1 + SwitchCaseSuffix.unique);
                            List<IDesignTimePort> newPortList = this.CreateDesignTimePorts(new List<IPortDescriptor>() { descriptor });
                            newPortList[0].DisplayName = packet.Item1;
                            this.portMap.Add(packet, newPortList[0]);
                            this.AddPorts(newPortList);
                        }
                    }
                    else
                    {
                        port.DisplayName = packet.Item1;
                    }
                    // Set for every event or boolean entry even when nothing differed, so any list
                    // containing such an entry marks the owner dirty.
                    changed = true;
                }
            }

            // Remove out-dated input packets.
            var packetsToRemove = new List<Tuple<string, SwitchCaseOutputTypes>>();
            var portsToRemove = new List<IDesignTimePort>();

            // Keys are collected here and removed in a second loop, because removing from a
            // Dictionary while enumerating its Keys throws InvalidOperationException.
            foreach (var packet in this.portMap.Keys)
            {
                // Contains uses Tuple value equality, so a case whose text or output type changed
                // counts as removed and loses its port.
                bool notFound = !newPorts.Contains(packet);
                if (notFound)
                {
                    packetsToRemove.Add(packet);
                }
            }

            foreach (var packet in packetsToRemove)
            {
                this.portMap.Remove(packet);
                // The port is found again by its recomputed identifier rather than taken from the
                // map value. If no port matches, only the map entry goes.
                IDesignTimePort removedPort = this.FindPortByIdentifier(SwitchCaseBlock.GetPortIdentifier(packet.Item1, packet.Item2));

                if (removedPort != null)
                {
                    portsToRemove.Add(removedPort);
                }
            }

            // perform the actual port removal
            if (portsToRemove.Count > 0)
            {
                this.RemovePorts(portsToRemove);
                changed = true;
            }

            // Only set when changed, so a call that changes nothing leaves the dirty flag as it was.
            if (changed)
                this.Owner.IsDirty = true;
        }

		/// <summary>
		/// Splits the stored text on the current separator property and keeps empty entries, so
		/// "a;;b" with ";" gives "a", "" and "b". Empty text returns the cache itself; called from
		/// the getter, that is the freshly created empty list, so nothing gets added.
		/// </summary>
		private List<string> GetIgnoreList(string IgnoredCases)
        {
			List<string> IgnoredCasesList = new List<string>();
			if (IgnoredCases.Equals(String.Empty))
                return this.IgnoredCasesInputs;

			IgnoredCasesList.AddRange(IgnoredCases.Split(new string[] { this.GetPropertyValue(SwitchCaseBlock.Seperator) }, System.StringSplitOptions.None));
            return IgnoredCasesList;
        }

		public List<string> IgnoredCasesList
		{
			get 
			{
				// Filled once from the IgnoredCases property. After that the cache is returned
				// even if the property text changes some other way.
				if(this.IgnoredCasesInputs == null)
				{
					IgnoredCasesInputs = new List<string>();
					IgnoredCasesInputs.AddRange(GetIgnoreList(this.GetPropertyValue(SwitchCaseBlock.IgnoredCases)));
				}

				return this.IgnoredCasesInputs;
			}

			set
			{
				string ComiledIgnored = string.Empty;
                //Ensures we use a char that won't be used currently for the seperator
				GetIgnoredCasesSeperator(value);

                // Joins the entries with the separator just chosen, placing it only between items.
                // "a" and "b" with ";" give "a;b", and an empty list gives "".
                for(int i = 0; i < value.Count; i++)
                {
					ComiledIgnored += value[i];
                    if(i < value.Count-1)
                        ComiledIgnored += this.GetPropertyValue(SwitchCaseBlock.Seperator);
                }

				// The caller's own list object is cached, so later edits to it show in the getter
				// but reach the property only on the next assignment.
				this.IgnoredCasesInputs = value;
				this.SetPropertyValue(SwitchCaseBlock.IgnoredCases, ComiledIgnored);
				Owner.IsDirty = true;
			}
		}

        /// <summary>
        /// Concatenates all entries and picks the first of the seven candidate characters that
        /// occurs in none of them. It writes that character only if it differs from the current
        /// separator; for "a;b" and "c", ';' occurs, so ',' is chosen. If all seven occur, the
        /// separator stays as it was.
        /// </summary>
        private void GetIgnoredCasesSeperator(List<string> ignored)
        {
            char[] charSeperator = { ';', ',', '/', '|', '\\', '-', ':' };
			string combindedIgnored = "";

            foreach (string item in ignored)
                combindedIgnored += item;

			foreach (char seperator in charSeperator)
            {
                if (!combindedIgnored.Contains(seperator.ToString()))
                {
                    if (!this.GetPropertyValue(SwitchCaseBlock.Seperator).Equals(seperator.ToString()))
                    {
						string strSeperator = seperator.ToString();
                        this.SetPropertyValue(SwitchCaseBlock.Seperator, strSeperator);
                    }

                    return;
                }
            }
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // Base handling runs first, and only a change of the default port mode leads to port
            // changes here.
            base.OnPropertyChanged(property);

			if (property.Descriptor != SwitchCaseBlock.IgnoredCases)
			{
				if (property.Descriptor == SwitchCaseBlock.DefaultPortModeProperty)
				{
					List<IPortDescriptor> portsToAdd = new List<IPortDescriptor>();
					List<IPortDescriptor> portsToRemover = new List<IPortDescriptor>();
					// None removes both default ports. BoolOut and EventOut each keep one port and
					// drop the other, and Both keeps both. A port is added only after GetPort
					// finds it missing, so an existing default port is not added again; any other
					// mode value changes nothing.
					switch (this.GetPropertyValue(SwitchCaseBlock.DefaultPortModeProperty))
					{
						case SwitchCaseOutputTypes.None:
							{
								portsToRemover.AddRange(new IPortDescriptor[] { SwitchCaseBlock.DefaultEventPort, SwitchCaseBlock.DefaultBooleanPort });
								break;
							}
						case SwitchCaseOutputTypes.BoolOut:
							{
								portsToRemover.Add(SwitchCaseBlock.DefaultEventPort);

								if (this.GetPort(SwitchCaseBlock.DefaultBooleanPort) == null)
									portsToAdd.Add(SwitchCaseBlock.DefaultBooleanPort);

								break;
							}
						case SwitchCaseOutputTypes.EventOut:
							{
								portsToRemover.Add(SwitchCaseBlock.DefaultBooleanPort);

								if (this.GetPort(SwitchCaseBlock.DefaultEventPort) == null)
									portsToAdd.Add(SwitchCaseBlock.DefaultEventPort);

								break;
							}
						case SwitchCaseOutputTypes.Both:
							{
								if (this.GetPort(SwitchCaseBlock.DefaultEventPort) == null)
									portsToAdd.Add(SwitchCaseBlock.DefaultEventPort);

								if (this.GetPort(SwitchCaseBlock.DefaultBooleanPort) == null)
									portsToAdd.Add(SwitchCaseBlock.DefaultBooleanPort);

								break;
							}
					}

					if (portsToRemover.Count > 0)
					{
						var portsToRemove = new List<IDesignTimePort>();
						foreach (var portDescriptor in portsToRemover)
						{
							portsToRemove.Add(this.GetPort(portDescriptor));
						}

						RemovePorts(portsToRemove);
					}

					if (portsToAdd.Count > 0)
						this.AddPorts(CreateDesignTimePorts(portsToAdd));
				}
			}
        }

        protected override void OnPortsLoaded(IList<IPersistentWorkflowPort> persistentPorts)
        {
			// Base loading runs first, and any port that exists by then is skipped below.
			base.OnPortsLoaded(persistentPorts);

            var newPorts = new List<IPortDescriptor>();
            foreach (var persistentPort in persistentPorts)
            {
				// Excludes the fixed ports: the input, the default boolean and event ports, and
				// the filtering sample and trigger inputs. Every other persisted port is taken to
				// be a case output.
				if (persistentPort.Identifier != SwitchCaseBlock.InputPort.Identifier &&
					persistentPort.Identifier != SwitchCaseBlock.DefaultBooleanPort.Identifier &&
					persistentPort.Identifier != SwitchCaseBlock.DefaultEventPort.Identifier &&
					persistentPort.Identifier != DesignTimeFilteringDataBlock.SampleInput.Identifier &&
					persistentPort.Identifier != DesignTimeFilteringDataBlock.TriggerInput.Identifier )
                {
                    // A persisted port that is not yet present gets a descriptor built from its
                    // identifier and its saved display name with SwitchCaseSuffix.unique appended.
                    if (this.FindPortByIdentifier(persistentPort.Identifier) == null)
                        newPorts.Add(SwitchCaseBlock.GetEventPortDescriptors(persistentPort.Identifier, persistentPort.DisplayName + SwitchCaseSuffix.unique));
                }
            }

            List<IDesignTimePort> newDesignPorts = this.CreateDesignTimePorts(newPorts);
            this.AddPorts(newDesignPorts);

            // Only ports created here enter portMap. Ports skipped because they already existed
            // stay unmapped until SetNewPortList reuses them by identifier.
            foreach (IDesignTimePort port in newDesignPorts)
            {
                // SwitchCaseSuffix.unique is appended when the descriptor is built. Trailing underscores are
                // trimmed so the shown name matches the case text.
                port.DisplayName = port.DisplayName.TrimEnd('_');
                // The map key is parsed back from the identifier, not from the display name.
                string expressionText = SwitchCaseBlock.GetEventNameFromIdentifier(port.Identifier);
                SwitchCaseOutputTypes OutputType = SwitchCaseBlock.GetOutputTypeFromIdentifier(port.Identifier);
                // Dictionary.Add throws ArgumentException if two loaded ports parse to the same
                // text and output type.
                this.portMap.Add(new Tuple<string, SwitchCaseOutputTypes>(expressionText, OutputType), port);
            }
        }
    }
}
