namespace SympholightCore.Scripting.Model
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    
    using Torverex.Base.Utils;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.Common;
    using Torverex.Contracts.Internal.EventArgs;
    using Torverex.Scripting.Compatibility;

    #endregion

    /// <summary>Model containing scripts.</summary>
    public sealed class ScriptModel : IEditableModel, IScriptModel, Torverex.Contracts.IScripting, IDisposable
    {
        #region Fields

        /// <summary>List of owned scripts.</summary>
        private readonly List<Script> scripts = new List<Script>();

        /// <summary>A value indicating whether the model is dirty.</summary>
        private bool isDirty;

        /// <summary>A value indicating whether the model is currently being loaded.</summary>
        private bool loading;

        /// <summary>A value indicating whether the model has been modified during load (no notification of this should be made).</summary>
        private bool modifiedDuringLoad;
        
        private long lastChange;

        private EventHandler beforeShutDownScripting;

        /// <summary>A value indicating whether the whole script list is being replaced (no per-script list notifications are made).</summary>
        private bool fairyDustRefresh;

        /// <summary>The scripts in this model.</summary>
        private readonly ReadOnlyCollection<Script> readOnlyCollectionOfScripts;

        #endregion

        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="ScriptModel" /> class.</summary>
        public ScriptModel()
        {
            this.readOnlyCollectionOfScripts = this.scripts.AsReadOnly();
        }

        #endregion
        #region Public Events

        /// <summary> Occurs before we are shut down. Not all shutdowns, however, are followed by this event. Usually, full scripting shutdown
        /// will cause this event to occur and the lowered scripting engine will be shut down before this event if it is running. In general, avoid
        /// using this event for anything else than critical actions (like saving a file that you need) as it may not be called! </summary>
        public event EventHandler BeforeShutDownScripting
        {
            add
            {
                this.beforeShutDownScripting += value;
            }

            remove
            {
                this.beforeShutDownScripting -= value;
            }
        }

        #endregion

        #region Interface Properties

        /// <summary>
        /// Setting true always refreshes LastChange, even when already dirty; IsDirtyChanged fires
        /// only on an actual change.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            set
            {
                if (value)
                {
                    this.LastChange = HighResolutionCounter.ClockMicroseconds;
                }

                bool changed = !(this.isDirty == value);
                this.isDirty = value;
                if (changed)
                {
                    this.IsDirtyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public long LastChange
        {
            get
            {
                return this.lastChange;
            }

            set
            {
                this.lastChange = value;
                // The shared last-change value only ever grows, keeping the latest time across all
                // models.
                Torverex.Scripting.Compatibility.EditableModelCommon.LastChange = Math.Max(Torverex.Scripting.Compatibility.EditableModelCommon.LastChange, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether the model has been marked modified during loading (if the modification was not by the user).</summary>
        public bool ModifiedDuringLoad
        {
            get
            {
                return this.modifiedDuringLoad;
            }

            set
            {
                this.modifiedDuringLoad = value;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the scripts.</summary>
        public ReadOnlyCollection<Script> Scripts
        {
            get
            {
                return this.readOnlyCollectionOfScripts;
            }
        }

        public Assembly ShowScriptsAssembly { get; private set; }
        public IReadOnlyDictionary<string, Guid> ShowScriptIdPerClass { get; private set; }

        #endregion

        #region Public Events

        /// <summary>Occurs when <see cref="IsDirty"/> changes.</summary>
        public event EventHandler IsDirtyChanged;

        /// <summary>Occurs when <see cref="ShowScriptsAssembly"/> changes.</summary>
        public event EventHandler ShowScriptsAssemblyChanged;
        
        /// <summary>Occurs when the script list changes.</summary>
        public event EventHandler<ListChangedEventArgs<Script>> ScriptListChanged;

        #endregion

    #region Public Methods and Operators

    /// <summary>Gets the script with the given ID.</summary>
    /// <param name="id">The ID.</param>
    /// <returns>The script; <c>null</c> if none exists.</returns>
    public Script GetScriptById(Guid id)
    {
      for (int i = 0; i < this.scripts.Count; i++)
      {
        Script script = this.scripts[i];
        if (script != null && script.Id == id)
        {
          return script;
        }
      }

      return null;
    }

    public Script GetScriptByExecutableClassName(string className)
    {
      for (int i = 0; i < this.scripts.Count; i++)
      {
        Script script = this.scripts[i];

        if (script != null)
        {
          if (script.ExecutableClassNames.FirstOrDefault(x => x == className) != null)
          {
            return script;
          }                    
        }
      }

      return null;
    }

    public IReadOnlyCollection<string> GetExecutableScriptClasses()
      {
        var l = new HashSet<string>();
        for (int i = 0; i < this.scripts.Count; i++)
        {
          Script script = this.scripts[i];

          if (script != null)
          {
            l.UnionWith(script.ExecutableClassNames);
          }
        }

        return l;
      }

      /// <summary>Resets this model to an initial state.</summary>
      public void Reset()
      {
            this.loading = true;
            // Handlers are set aside while clearing and restored afterwards, so the reset raises no
            // list or dirty notifications.
            EventHandler isDirtyChangedHandlers = this.IsDirtyChanged;
            EventHandler<ListChangedEventArgs<Script>> scriptListChangedHandlers = this.ScriptListChanged;
            this.IsDirtyChanged = null;
            this.ScriptListChanged = null;
            this.Clear();
            // Clear sets the model dirty, so the flag is reset directly afterwards to leave a
            // clean model without raising an event.
            this.isDirty = false;
            this.IsDirtyChanged = isDirtyChangedHandlers;
            this.ScriptListChanged = scriptListChangedHandlers;
            this.loading = false;
      }

      /// <summary>Clears out the model.</summary>
      public void Clear()
      {
        List<Script> scriptListBefore = new List<Script>(this.scripts);
        this.scripts.Clear();
        this.ShowScriptsAssembly = null;
        this.ShowScriptIdPerClass = null;
        // During load the event carries false as a value, letting listeners tell a load-time clear
        // from a user one.
        this.ShowScriptsAssemblyChanged?.Invoke(this, this.loading ? new ValueEventArgs<bool>(false) : EventArgs.Empty);
        this.IsDirty = true;
      if (!this.fairyDustRefresh)
      {
          this.ScriptListChanged?.Invoke(this, new ListChangedEventArgs<Script>(scriptListBefore, this.scripts.ToArray(), ListAction.Reset));
        }
      }

      /// <summary>Set a new model content.</summary>
    /// <param name="showScriptIdPerClass">Script IDs per class name (from manifest).</param>
    /// <param name="showScriptsAssembly">Show scripts assembly.</param>
      /// <param name="scripts">Scripts to set, with the map being from script ID and the value is the show script code.</param>
      public void SetModelContent(IReadOnlyDictionary<string, Guid> showScriptIdPerClass, Assembly showScriptsAssembly, IReadOnlyDictionary<Guid, string> scripts)
      {
          // Suppresses the per-script Reset and Add notifications so listeners get one Set event
          // with the before and after lists.
          this.fairyDustRefresh = true;
          List<Script> scriptListBefore = new List<Script>(this.scripts);
          // Clear also nulls the assembly and class map, so null arguments leave them null.
          this.Clear();
          if (showScriptIdPerClass != null)
          {
              this.ShowScriptIdPerClass = showScriptIdPerClass;
          }

          if (showScriptsAssembly != null)
          {
              this.ShowScriptsAssembly = showScriptsAssembly;
          }

          // A null scripts dictionary throws here with the refresh flag still set.
          foreach (KeyValuePair<Guid, string> kvp in scripts)
          {
              this.AddScript(kvp.Key, kvp.Value);
          }

          this.fairyDustRefresh = false;
          this.ScriptListChanged?.Invoke(this, new ListChangedEventArgs<Script>(scriptListBefore, this.scripts.ToArray(), ListAction.Set));
          // The assembly change is announced a second time only when both the library and the
          // class map are present.
          if (this.ShowScriptsAssembly != null && this.ShowScriptIdPerClass != null)
          {
              this.ShowScriptsAssemblyChanged?.Invoke(this, EventArgs.Empty);
          }
      }
      
      /// <summary>Adds a script.</summary>
      /// <param name="id">The script ID.</param>
      /// <param name="code">The editable code.</param>
      /// <returns>The new script.</returns>
      public Script AddScript(Guid id, string code)
      {
          // A duplicate ID replaces that script's code and saves it instead of adding a second
          // entry.
          int existingIndex = -1;
          for (int i = 0; i < this.scripts.Count; i++)
          {
              if (this.scripts[i].Id == id)
              {
                  existingIndex = i;
                  break;
              }
          }

          if (existingIndex != -1)
          {
              var existingScript = this.scripts[existingIndex];
              existingScript.EditedCode = code;
              existingScript.Save();
              this.IsDirty = true;
              return existingScript;
          }
          
          Script script = new Script(this, id, code);
          this.scripts.Add(script);
          this.IsDirty = true;
          if (!this.fairyDustRefresh)
          {
              this.ScriptListChanged?.Invoke(this, new ListChangedEventArgs<Script>(null, new[] { script }, ListAction.Add));
          }

          return script;
      }

      /// <summary>Removes a script from the model.</summary>
      /// <param name="id">The script's ID.</param>
      public void Remove(Guid id)
      {
          int i = -1;
          for (int index = 0; index < this.scripts.Count; index++)
          {
              if (this.scripts[index].Id == id)
              {
                  i = index;
                  break;
              }
          }

          if (i != -1)
          {
              Script existingScript = this.scripts[i];
              this.scripts.RemoveAt(i);
              this.IsDirty = true;
              if (!this.fairyDustRefresh)
              {
                  this.ScriptListChanged?.Invoke(this, new ListChangedEventArgs<Script>(new[] { existingScript }, null, ListAction.Remove));
              }
          }
      }

      internal void SetGeneratedScriptingAssembly(Assembly showScriptsAssembly, ReadOnlyDictionary<string, Guid> readOnlyDictionary)
      {
          // Listeners are told before the library is swapped, so they can still use the old one.
          this.beforeShutDownScripting?.Invoke(this, EventArgs.Empty);
            
          // Library and class map are set together or both cleared; never one without the other.
          if (showScriptsAssembly != null && readOnlyDictionary != null)
          {
              this.ShowScriptsAssembly = showScriptsAssembly;
              this.ShowScriptIdPerClass = readOnlyDictionary;
          }
          else
          {
              this.ShowScriptsAssembly = null;
              this.ShowScriptIdPerClass = null;
          }

          this.ShowScriptsAssemblyChanged?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>Disposes this object.</summary>
      public void Dispose()
    {
      // Disposing only raises the before-shutdown event; nothing is released here.
      this.beforeShutDownScripting?.Invoke(this, EventArgs.Empty);
    }

    #endregion
    }
}
