/*
 * Creates script blocks for the workflow designer and keeps the designer's script target instances
 * matched to the assembly held by ScriptModel. The constructor subscribes to that model's
 * assembly-change event, and Dispose unsubscribes. On each change the handler collects every
 * public type in the assembly that has a public static method. It renames matching instances, adds
 * instances for new types and removes instances left without a type. If the assembly or the
 * per-class id map is null, every script instance is cleared instead.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using log4net;
using SympholightCore.Workflow.Model;
using SympholightCore.Model;
using SympholightCore.Scripting.Model;

namespace A
{
    internal sealed class ScriptDesignTimeBlockFactory : DesignTimeBlockFactory, IDisposable
    {
        private static readonly HierarchyElement HierarchyElement = new HierarchyElement(OPS.K(87246), OPS.K(84544), 110, 12, string.Empty, OPS.K(87265), true, false, false);

        private readonly IDesignTimeWorkflowModel workflowModel;

        private readonly ScriptModel scriptsModel;

        private readonly ILog logger = LogManager.GetLogger(OPS.K(4360), OPS.K(87246));

        /// <summary>
        /// scriptsModel must not be null, because the constructor subscribes to its event right
        /// away.
        /// </summary>
        public ScriptDesignTimeBlockFactory(IDesignTimeWorkflowModel workflowModel, ScriptModel scriptsModel) : base(ScriptDescriptors.Block, A.ScriptDesignTimeBlockFactory.HierarchyElement)
        {
            if (workflowModel == null)
            {
                throw new ArgumentNullException(OPS.K(71448));
            }
            this.workflowModel = workflowModel;
            this.scriptsModel = scriptsModel;
            this.scriptsModel.ShowScriptsAssemblyChanged += this.OnShowScriptsAssemblyChanged;
        }

        public void Dispose()
        {
            if (this.scriptsModel != null)
            {
                this.scriptsModel.ShowScriptsAssemblyChanged -= this.OnShowScriptsAssemblyChanged;
            }
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return true;
            }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new ScriptDesignTimeBlock(workflowModel, name, x, y, tabView, blockId, this.scriptsModel, scheduleMode, scheduleInstance);
        }

        private void OnShowScriptsAssemblyChanged(object sender, EventArgs e)
        {
            if (this.scriptsModel.ShowScriptsAssembly != null && this.scriptsModel.ShowScriptIdPerClass != null)
            {
                List<TargetInstance> allInstances;
                // The handler works on a copy of the current instance list, so matched entries can
                // be taken off the copy without touching the model's own list. Whatever remains at
                // the end has no matching type.
                if (!this.workflowModel.AvailableTargetInstances.TryGetValue(ScriptDescriptors.Block, out allInstances))
                {
                    allInstances = new List<TargetInstance>();
                }
                else
                {
                    allInstances = new List<TargetInstance>(allInstances);
                }
                HashSet<Type> hashSet = new HashSet<Type>();
                Type[] array;
                // If the assembly's types cannot be read, the assembly counts as exposing no
                // types, and every existing script instance is then removed below.
                try
                {
                    array = this.scriptsModel.ShowScriptsAssembly.GetTypes();
                }
                catch (Exception)
                {
                    array = new Type[0];
                }
                for (int i = 0; i < array.Length; i++)
                {
                    Type type = array[i];
                    if (type.IsPublic)
                    {
                        try
                        {
                            MethodInfo[] methods = type.GetMethods();
                            for (int j = 0; j < methods.Length; j++)
                            {
                                MethodInfo methodInfo = methods[j];
                                // A type qualifies when at least one of its public methods is
                                // static. The HashSet keeps the type once, even when several
                                // methods match.
                                if (methodInfo.IsPublic && methodInfo.IsStatic)
                                {
                                    hashSet.Add(type);
                                }
                            }
                        }
                        catch (AmbiguousMatchException)
                        {
                            this.logger.Error(OPS.K(87114) + type.Name + OPS.K(87129));
                        }
                    }
                }
                foreach (Type current in hashSet)
                {
                    // A type matches an instance whose Id equals the type name. The match gets a
                    // fresh copy of its hierarchy element with the type name as display name, and
                    // it is taken off the leftover list.
                    bool flag = false;
                    int k = 0;
                    while (k < allInstances.Count)
                    {
                        TargetInstance targetInstance = allInstances[k];
                        if (targetInstance.Id == current.Name)
                        {
                            HierarchyElement treeHierarchy = new HierarchyElement(targetInstance.TreeHierarchy)
                            {
                                DisplayName = current.Name
                            };
                            targetInstance.TreeHierarchy = treeHierarchy;
                            targetInstance.DisplayName = current.Name;
                            allInstances.RemoveAt(k);
                            flag = true;
                            break;
                        }
                        else
                        {
                            k++;
                        }
                    }
                    // A type with no existing instance gets a new one whose id and display name
                    // are both the type name, placed under a copy of VisualHierarchy.
                    if (!flag)
                    {
                        HierarchyElement treeHierarchy2 = new HierarchyElement(VisualHierarchy)
                        {
                            DisplayName = current.Name
                        };
                        this.workflowModel.AddTargetInstance(ScriptDescriptors.Block, new TargetInstance(current.Name, current.Name, null, ScriptDescriptors.Block, treeHierarchy2, default(Guid)));
                    }
                }
                // Leftover instances have no exported type any more and are removed by their
                // display name.
                for (int l = 0; l < allInstances.Count; l++)
                {
                    this.workflowModel.RemoveTargetInstance(ScriptDescriptors.Block, allInstances[l].DisplayName);
                }
            }
            else
            {
                this.workflowModel.ClearAllTargetInstances(ScriptDescriptors.Block);
            }
        }
    }
}
