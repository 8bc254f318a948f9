/*
 * Loads a pre-generated scripting assembly, compiles the show's scripts against it, and publishes
 * each successful build to the script model. The constructor first tries the assembly beside the
 * executable. If that file is missing or fails to load, it clears old temp DLLs, has
 * ScriptingAssemblyManager write a renamed copy into the temp folder, and loads that copy instead.
 * Loading also uses reflection to inject the content objects and both loggers into static
 * properties of the generated assembly. Compile reports every error and warning through events.
 * Resynchronize runs on every script-list change and only logs. OnInitialize handles a
 * command-line mode that renames the assembly in a given folder and stops the instance.
 */
namespace SympholightCore.Scripting.Management
{
	using System;
	using System.Globalization;
	using System.Reflection;
	using System.IO;
	using System.Collections.Generic;
	using System.Linq;
	using System.CodeDom.Compiler;
	using System.Collections.ObjectModel;

	using Torverex.Contracts.Content;
	using Torverex.Contracts.Internal.Common;
	using Torverex.Contracts.Internal.EventArgs;
	using Torverex.Content.Model;
	using SympholightCore.Scripting.Model;
	using SympholightCore.AppConfiguration;
	using System.Diagnostics.CodeAnalysis;
	using SympholightCore.Properties;
	using SympholightCore.A_.B_;

	/// <summary>
	/// 'ScriptManager' is responsible for compiling scripts. And it is also responsible for executing pre-compiled ones.
	/// </summary>
	public sealed class ScriptManager : IRuntimeTask, Torverex.Contracts.Internal.ShowManagement.Persistence.IModelObserver
	{
		#region Constants and fields

		/// <summary>
		/// Namespace of deprecated scripting assemblies.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible", Justification = "Class is not thread safe; hence there is no other way to guarantee thread safety.")]
		public static string ScriptingAssemblyNamespaceDeprecated;

		/// <summary>
		/// HS external scripting methods namespace
		/// </summary>
		public static string ScriptingAssemblyNamespaceSystem;

		/// <summary>
		/// HS scripting API namespace.
		/// </summary>
		public static string ScriptingAssemblyNamespaceMelleVioApi;

		/// <summary>
		/// Supplies the script list for both compile paths and receives each successful build
		/// through SetGeneratedScriptingAssembly; its ScriptListChanged event drives Resynchronize.
		/// </summary>
		private readonly ScriptModel scriptModel;

		private readonly RuntimeContent runtimeContent;
		private readonly DesignTimeContent designTimeContent;
		private readonly CommandLineOptions commandLineOptions;
		/// <summary>
		/// Built from runtimeContent in the constructor; its RenameAssemblyInZip is used both for
		/// the temp-folder fallback and for the command-line generation mode.
		/// </summary>
		private readonly ScriptingAssemblyManager scriptingAssemblyManager;

		/// <summary>
		/// Path of the generated scripting assembly.
		/// </summary>
		private readonly string scriptingAssemblyPath;

		#region logging
		/// <summary>
		/// Logging facility for user messages.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "This is statically allocated and managed by log4net")]
		private readonly log4net.ILog genericlogger = log4net.LogManager.GetLogger("Sympholight_UserInfo", "HK_Melderix_User_Logging");

		/// <summary>
		/// Logging facility for detailed execution information
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "This is statically allocated and managed by log4net")]
		private readonly log4net.ILog executionLogger = log4net.LogManager.GetLogger("Sympholight", "HK_Melderix_User_Logging");
		#endregion //logging


		/// <summary>
		/// Namespaces of all types in the content contracts assembly. Use for determining namespaces that need to be used in scripts/dlls
		/// </summary>
		private readonly List<string> scriptingNamespaces = (from scriptAssembly in Assembly.GetAssembly(typeof(ISequence)).GetTypes() select scriptAssembly.Namespace).Distinct().ToList();

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="scriptModel">ScriptModel object.</param>
		/// <param name="runtimeContent">Runtime content object.</param>
		/// <param name="designTimeContent">Design-time content object.</param>
		/// <param name="commandLineOptions">Command line options</param>
		public ScriptManager(ScriptModel scriptModel, RuntimeContent runtimeContent, DesignTimeContent designTimeContent, CommandLineOptions commandLineOptions)
		{
			// Field initializers run before this body, so the list already holds the distinct
			// namespaces of the contracts assembly; these two are appended with Add, which does
			// not check for duplicates.
			this.ScriptingNamespaces.Add(Constants.SCRIPTING_ASSEMBLY_NAMESPACE_DEPRECATED);
			this.ScriptingNamespaces.Add(Constants.SCRIPTING_ASSEMBLY_NAMESPACE_MELLEVIO_API);

			this.scriptModel = scriptModel;
			this.runtimeContent = runtimeContent;
			this.designTimeContent = designTimeContent;
			this.commandLineOptions = commandLineOptions;

			this.scriptingAssemblyManager = new ScriptingAssemblyManager(this.runtimeContent);

			// Falls back to an empty directory when Location has no directory part, in which case
			// Path.Combine returns just the assembly file name.
			string currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
			this.scriptingAssemblyPath = Path.Combine(currentDirectory, Constants.GENERATED_ASSEMBLY_NAME);

			string tempDirectory = Path.GetTempPath();
			// The || short-circuits, so a load is attempted only when the file exists.
			// FindGeneratedScriptingAssembly also sets GeneratedScriptingAssembly as a side
			// effect.
			if (!File.Exists(this.scriptingAssemblyPath) ||
					!FindGeneratedScriptingAssembly()) // if assembly is not found by load from generator folder: try to load from temp folder
			{
				// delete old assemblies
				try
				{
					// The whole loop shares one try, so the first file that cannot be deleted ends
					// the cleanup and the remaining matches are left in place.
					foreach (
						FileInfo file in new DirectoryInfo(tempDirectory).GetFiles(Constants.HS_APPLICATION_TEMP_NAME + "*.dll",
						                                                           SearchOption.TopDirectoryOnly))
					{
						file.Delete();
					}
				}
				catch (Exception)
				{
				}

				// A fresh GUID gives each run its own pair of temp file names, and both names are
				// built from the same id.
				var id = Guid.NewGuid();
				// Reassigning the readonly field is allowed here in the constructor. From this
				// point the later load attempt and the AssemblyResolve handler both use this temp
				// path.
				this.scriptingAssemblyPath =
						Path.Combine(tempDirectory, String.Format(Constants.GENERATED_ASSEMBLY_NAME_FORMAT_TEMP, id));
				string renamedGeneratedScriptingAssemblyPathTemp =
						Path.Combine(tempDirectory, String.Format(Constants.GENERATED_ASSEMBLY_NAME_FORMAT_TEMP_RENAMED, id));
				// The source and target paths are passed to ScriptingAssemblyManager. A false
				// result is only logged, and construction carries on without a loaded temp copy.
				bool result = this.scriptingAssemblyManager.RenameAssemblyInZip(this.scriptingAssemblyPath,
				                                                               renamedGeneratedScriptingAssemblyPathTemp);
				if (!result)
				{
					genericlogger.Error(Strings.ScriptManagerUnableToRenameDLL);
				}
				else // load from temp dir
				{
					// Second load attempt, this time reading the temp path assigned above.
					if (!this.FindGeneratedScriptingAssembly())
					{
						genericlogger.Error(Strings.ScriptManagerUnableToLoadScriptingDLLTemp);
					}
				}
			}

			// delete old merged assemblies
			foreach (
				FileInfo file in new DirectoryInfo(tempDirectory).GetFiles(Constants.HS_APPLICATION_TEMP_NAME + "*.DLL",
				                                                           SearchOption.TopDirectoryOnly))
			{
				// Unlike the earlier cleanup, each delete has its own try, so a file that cannot
				// be removed, for example one still in use, is skipped silently and the loop
				// continues.
				try
				{
					file.Delete();
				}
				catch (Exception)
				{
				}
			}

			// force a callback if scripting assembly was not found
			AppDomain.CurrentDomain.AssemblyResolve += this.OnCurrentDomainOnAssemblyResolve;

			// From here on, every change to the script list triggers Resynchronize with notify set
			// to false, which rebuilds the assembly without writing log messages.
			scriptModel.ScriptListChanged += this.OnScriptModelOnScriptListChanged;
		}

		#endregion

		#region Events

		/// <summary>
		/// Backing delegates for the custom event accessors below. Each raise site checks for null
		/// first, so events with no subscribers are skipped.
		/// </summary>
		private EventHandler<ValueEventArgs<Script>> clearCompileMessages;
		private EventHandler<ScriptMessageEventArgs> compileMessage;
		private EventHandler beforeShowSave;
		private EventHandler<ValueEventArgs<bool>> hasCompileErrors;

		/// <summary>
		/// Fires when the compiled messages should be cleared.
		/// </summary>
		public event EventHandler<ValueEventArgs<Script>> ClearCompileMessages
		{
			add { this.clearCompileMessages += value; }
			remove { this.clearCompileMessages -= value; }
		}

		/// <summary>
		/// Fires when there is a compiler message that needs to be displayed.
		/// </summary>
		public event EventHandler<ScriptMessageEventArgs> CompileMessage
		{
			add { this.compileMessage += value; }
			remove { this.compileMessage -= value; }
		}

		/// <summary>
		/// Fires before an attempt to save the show.
		/// </summary>
		public event EventHandler BeforeShowSave
		{
			add { this.beforeShowSave += value; }
			remove { this.beforeShowSave -= value; }
		}

		/// <summary>
		/// Fires when the compiling is finished, telling whether there were compiler errors.
		/// </summary>
		public event EventHandler<ValueEventArgs<bool>> HasCompileErrors
		{
			add { this.hasCompileErrors += value; }
			remove { this.hasCompileErrors -= value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Compiles the script.
		/// </summary>
		/// <param name="script">The script.</param>
		/// <param name="testCompileOnly">if set to <c>true</c> [test compile only].</param>
		public void Compile(Script script, bool testCompileOnly)
		{
			// Only a real compile persists the script; a test compile leaves the saved code as it
			// is.
			if (!testCompileOnly)
			{
				script.Save();
			}

			if (this.clearCompileMessages != null)
			{
				// Passes the script being compiled, whereas Resynchronize passes null here.
				this.clearCompileMessages(this, new ValueEventArgs<Script>(script));
			}

			if (this.compileMessage != null)
			{
				this.compileMessage(this,
				                    new ScriptMessageEventArgs(
						                    ScriptMessageEventArgs.MessageType.InfoMessage,
						                    script.ClassName,
						                    string.Format(CultureInfo.CurrentCulture, Strings.ScriptManagerMessageCompilingStarted,
						                                  DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString())));
			}

			// compile all scripts (this is due to dependencies)
			var testCodeToCompile = new string[this.scriptModel.Scripts.Count];
			// Despite its name, this array holds class names, at the same indices as the sources,
			// and is used only to label compiler messages.
			var codeToCompile = new string[this.scriptModel.Scripts.Count];
			var scriptIds = new Dictionary<string, Guid>();
			for (int i = 0; i < testCodeToCompile.Length; i++)
			{
				Script s = this.scriptModel.Scripts[i];
				// A test compile builds the unsaved EditedCode, while a real compile builds the
				// saved Code. Every script is included either way, not only the one passed in.
				testCodeToCompile[i] = testCompileOnly ? s.EditedCode : s.Code;
				codeToCompile[i] = s.ClassName;
				string[] classNames = s.ClassNames;
				if (classNames.Length != 0)
				{
					// Only the first class name of each script is mapped to its Id. If two scripts
					// share a first class name, the later script's Id wins.
					scriptIds[classNames[0]] = s.Id;
				}
			}

			Guid id = Guid.NewGuid();
			string sourceFiles;
			// Builds against GeneratedScriptingAssembly into a GUID-named temp DLL whose prefix
			// matches the constructor's cleanup pattern. sourceFiles is returned so that errors
			// can be traced back to a script index.
			CompilerResults compilerResults = ScriptCompiler.Compile(
					this.GeneratedScriptingAssembly,
					testCodeToCompile,
					Path.Combine(Path.GetTempPath(),
								 Constants.HS_APPLICATION_TEMP_NAME + "_" + id + ".dll"), out sourceFiles);

			if (compilerResults != null)
			{
				int errorCount = 0;
				int warningCount = 0;
				foreach (CompilerError error in compilerResults.Errors)
				{
					// Maps the error's file back to a script index. An index outside the array
					// range gives an empty script name rather than throwing.
					int scriptIndex = ScriptCompiler.GetScriptIndex(sourceFiles, error.FileName);
					string scriptName = scriptIndex >= 0 && scriptIndex < testCodeToCompile.Length ? codeToCompile[scriptIndex] : string.Empty;
					// Errors and warnings are numbered separately. For example, the sequence
					// warning, error, warning is shown as warning 1, error 1, warning 2.
					int messageNumber = error.IsWarning ? ++warningCount : ++errorCount;

					if (this.compileMessage != null)
					{
						if (!error.IsWarning)
						{
							this.compileMessage(this,
							                    new ScriptMessageEventArgs(
									                    ScriptMessageEventArgs.MessageType.ErrorMessage,
									                    scriptName,
									                    string.Format(CultureInfo.CurrentCulture,
									                                  Strings.ErrorIn,
									                                  scriptName, messageNumber, error.Line, error.ErrorText),
									                    error.Line, error.Column));
						}
						else
						{
							this.compileMessage(this,
							                    new ScriptMessageEventArgs(
									                    ScriptMessageEventArgs.MessageType.WarningMessage,
									                    scriptName,
									                    string.Format(CultureInfo.CurrentCulture,
									                                  Strings.WarningIn,
									                                  scriptName, messageNumber, error.Line, error.ErrorText),
									                    error.Line, error.Column));
						}
					}
				}

				// Warnings do not block success. Success needs zero errors and a loaded
				// CompiledAssembly; anything else falls to the failure branch below.
				if (errorCount == 0 && compilerResults.CompiledAssembly != null)
				{
					if (this.hasCompileErrors != null)
					{
						this.hasCompileErrors(this, new ValueEventArgs<bool>(false));
					}

					if (this.compileMessage != null)
					{
						this.compileMessage(this,
						                    new ScriptMessageEventArgs(
								                    ScriptMessageEventArgs.MessageType.InfoMessage,
								                    "",
								                    string.Format(CultureInfo.CurrentCulture,
								                                  Strings.ScriptManagerMessageCompilingSucceeded,
								                                  DateTime.Now.ToShortDateString(),
								                                  DateTime.Now.ToLongTimeString())));
					}
				}
				else
				{
					if (this.hasCompileErrors != null)
					{
						this.hasCompileErrors(this, new ValueEventArgs<bool>(true));
					}

					if (this.compileMessage != null)
					{
						this.compileMessage(this,
						                    testCompileOnly
								                    ? new ScriptMessageEventArgs(
										                    ScriptMessageEventArgs.MessageType.InfoMessage,
										                    "",
										                    string.Format(CultureInfo.CurrentCulture,
										                                  Strings.ScriptManagerMessageTestCompilingFailed,
										                                  DateTime.Now.ToShortDateString(),
										                                  DateTime.Now.ToLongTimeString()))
								                    : new ScriptMessageEventArgs(
										                    ScriptMessageEventArgs.MessageType.InfoMessage,
										                    "",
										                    string.Format(CultureInfo.CurrentCulture,
										                                  Strings.ScriptManagerMessageCompilingFailed,
										                                  DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString())));
					}
				}

				// Only a real, error-free compile replaces the model's assembly. A test compile
				// reports its results but leaves the model unchanged.
				if (!testCompileOnly && errorCount == 0 && compilerResults.CompiledAssembly != null)
				{
					this.scriptModel.SetGeneratedScriptingAssembly(compilerResults.CompiledAssembly, new ReadOnlyDictionary<string, Guid>(scriptIds));
				}
			}
			else
			{
				// A null CompilerResults counts as a failure and is reported as an abort, as
				// distinct from the compile-failed messages above.
				if (this.hasCompileErrors != null)
				{
					this.hasCompileErrors(this, new ValueEventArgs<bool>(true));
				}

				if (this.compileMessage != null)
				{
					this.compileMessage(this,
					                    testCompileOnly
							                    ? new ScriptMessageEventArgs(
									                    ScriptMessageEventArgs.MessageType.InfoMessage,
									                    "",
									                    string.Format(CultureInfo.CurrentCulture,
									                                  Strings.ScriptManagerMessageTestCompilingAborted,
									                                  DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString()))
							                    : new ScriptMessageEventArgs(
									                    ScriptMessageEventArgs.MessageType.InfoMessage,
									                    "",
									                    string.Format(CultureInfo.CurrentCulture,
									                                  Strings.ScriptManagerMessageCompilingAborted,
									                                  DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString())));
				}
			}
		}


		/// <summary>
		/// This and PrepareModelChange are empty model-observer callbacks; only Resynchronize and
		/// PrepareSaveToStream act on model events.
		/// </summary>
		public void BeforePrepareModelChange()
		{
		}

		public void PrepareModelChange()
		{
		}

		/// <summary>
		/// This overload always passes true, so failures are written to the loggers.
		/// </summary>
		public bool Resynchronize()
		{
			return this.Resynchronize(true);
		}

		public bool Resynchronize(bool notify)
		{
			// With no scripts there is nothing to compile: subscribers are told there are no
			// errors, and the model's assembly and id map are both cleared to null.
			if (this.scriptModel.Scripts.Count == 0)
			{
				if (this.hasCompileErrors != null)
				{
					this.hasCompileErrors(this, new ValueEventArgs<bool>(false));
				}

				this.scriptModel.SetGeneratedScriptingAssembly(null, null);
				return true;
			}
			var codeToCompile = new string[this.scriptModel.Scripts.Count];
			var scriptIds = new Dictionary<string, Guid>();
			for (int i = 0; i < codeToCompile.Length; i++)
			{
				Script s = this.scriptModel.Scripts[i];
				codeToCompile[i] = s.Code;
				string[] classNames = s.ClassNames;
				if (classNames.Length != 0)
				{
					scriptIds[classNames[0]] = s.Id;
				}
			}

			if (this.clearCompileMessages != null)
			{
				// A null script is passed here, unlike Compile, which passes the script it is
				// compiling.
				this.clearCompileMessages(this, new ValueEventArgs<Script>(null));
			}

			Guid id = Guid.NewGuid();
			// Always builds the saved Code, never EditedCode. The source-file list is discarded
			// because this path does not map errors back to scripts.
			CompilerResults compilerResults = ScriptCompiler.Compile(
					this.GeneratedScriptingAssembly,
					codeToCompile,
					Path.Combine(Path.GetTempPath(),
								 Constants.HS_APPLICATION_TEMP_NAME + "_" + id + ".dll"), out _);


			if (compilerResults != null)
			{
				int errorCount = 0;
				// Only non-warning entries are counted; warnings alone never cause a failure here.
				foreach (CompilerError error in compilerResults.Errors)
				{
					if (!error.IsWarning)
					{
						errorCount++;
					}
				}

				if (errorCount == 0 && compilerResults.CompiledAssembly != null)
				{
					if (this.hasCompileErrors != null)
					{
						this.hasCompileErrors(this, new ValueEventArgs<bool>(false));
					}

					this.scriptModel.SetGeneratedScriptingAssembly(compilerResults.CompiledAssembly, new ReadOnlyDictionary<string, Guid>(scriptIds));
				}
				else
				{
					if (this.hasCompileErrors != null)
					{
						this.hasCompileErrors(this, new ValueEventArgs<bool>(true));
					}

					// The list-change handler passes false, so the failure event still fires but
					// nothing is logged.
					if (notify)
					{
						foreach (CompilerError error in compilerResults.Errors)
						{
							// Logs every entry in Errors, warnings included, not only the errors
							// counted above.
							this.genericlogger.Warn(string.Format(CultureInfo.CurrentCulture, Strings.CompilerError, error, error.ErrorText));
						}

						this.executionLogger.Warn(Strings.ScriptManagerErrorDuringCompile);
					}
				}
			}
			else
			{
				// Unlike Compile, a null result here raises no HasCompileErrors event and only
				// logs when notify is true.
				if (notify)
				{
					this.executionLogger.Warn(Strings.ScriptManagerErrorDuringTestCompile);
				}
			}

			// Returns true on every path, whether the build succeeded, failed or was aborted.
			return true;
		}

		/// <summary>
		/// Wraps the given read-only dictionary in a fresh ReadOnlyDictionary before handing it to
		/// the model.
		/// </summary>
		private void SetScriptModelAssembly(Assembly assembly, ReadOnlyDictionary<string, Guid> scriptIds)
		{
			this.scriptModel.SetGeneratedScriptingAssembly(assembly, new ReadOnlyDictionary<string, Guid>(scriptIds));
		}

		/// <summary>
		/// Gives subscribers a chance to act before the show is saved, and always returns true.
		/// </summary>
		public bool PrepareSaveToStream()
		{
			if (this.beforeShowSave != null)
			{
				this.beforeShowSave(this, EventArgs.Empty);
			}
			return true;
		}

		public void NotifySaveToStreamCompleted() { }

		public void NotifyResynchronizeCompleted() { }

		#endregion

		#region Runtime task members

		/// <summary>
		/// Only acts when the CreateScriptingAssembly option is set. For example, an existing
		/// folder plus a successful rename gives errorLevel 0, while a failed rename or a missing
		/// folder gives 1; both cases return StopInstance.
		/// </summary>
		RuntimeControlResult IRuntimeTask.OnInitialize(out int errorLevel)
		{
			string generate = this.commandLineOptions.CreateScriptingAssembly;
			if (!string.IsNullOrEmpty(generate))
			{
				if (Directory.Exists(generate))
				{
					bool result = this.scriptingAssemblyManager.RenameAssemblyInZip(
							Path.Combine(generate, Constants.GENERATED_ASSEMBLY_NAME), 
							Path.Combine(generate, Constants.GENERATED_ASSEMBLY_NAME_NEW));
					if (result)
					{
						errorLevel = 0;
						this.genericlogger.Info(Strings.ScriptManagerSuccessfullyRenamedDLL);
					}
					else
					{
						errorLevel = 1;
						this.genericlogger.Error(Strings.ScriptManagerUnableToRenameDLLShort);
					}
					return RuntimeControlResult.StopInstance;
				}
				else
				{
					errorLevel = 1;
					this.genericlogger.Error(Strings.ScriptManagerErrorInvalidFolder + generate);
					return RuntimeControlResult.StopInstance;
				}
			}

			// Without the option, normal startup continues with errorLevel 0.
			errorLevel = 0;
			return RuntimeControlResult.ContinueAsUsual;
		}

		/// <summary>
		/// Nothing is cleaned up here; the AssemblyResolve and ScriptListChanged subscriptions made
		/// in the constructor are not removed.
		/// </summary>
		void IRuntimeTask.OnUninitialize(ISympholightFrontend frontend) { }

		#endregion

		#region Private methods

		/// <summary>
		/// Handles the assembly resolve event of the current application domain.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="System.ResolveEventArgs" /> instance containing the event data.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1801:ReviewUnusedParameters", MessageId = "sender", Justification = "Some events make use of the sender parameter, some don't. This method shoud not be unused")]
		private Assembly OnCurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Stays null unless the requested name matches, and null tells the runtime that this
			// handler could not resolve the request.
			Assembly result = null;

			try
			{
				string assamblyName = Path.GetFileName(this.scriptingAssemblyPath);
				int commaIndex = args.Name.IndexOf(",", StringComparison.Ordinal);
				if (commaIndex >= 0)
				{
					string argumnetsAssemblyName = args.Name.Substring(0, commaIndex) + ".dll";
					if (!string.IsNullOrEmpty(assamblyName) && !string.IsNullOrEmpty(argumnetsAssemblyName) &&
						string.Compare(assamblyName, argumnetsAssemblyName, StringComparison.Ordinal) == 0)
					{
						result = this.GeneratedScriptingAssembly;
					}
				}
			}
			catch (System.Exception)
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Called when the script model [script list is] changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Torverex.Contracts.Internal.EventArgs.ListChangedEventArgs{Script}" /> instance containing the event data.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1801:ReviewUnusedParameters", MessageId = "sender", Justification = "Some events make use of the sender parameter, some don't. This method shoud not be unused")]
		private void OnScriptModelOnScriptListChanged(object sender, ListChangedEventArgs<Script> e)
		{
			// Rebuilds on every list change without logging; the list-change details in e are not
			// used.
			this.Resynchronize(notify: false);
		}

		/// <summary>
		/// Finds the generated scripting assembly.
		/// </summary>
		/// <returns>True if the generated scripting assembly was loaded.</returns>
		private bool FindGeneratedScriptingAssembly()
		{
			try
			{
				// If LoadFile throws, the property keeps its previous value and the catch logs the
				// error and returns false.
				this.GeneratedScriptingAssembly = Assembly.LoadFile(this.scriptingAssemblyPath);
				if (this.GeneratedScriptingAssembly != null)
				{
					// hack for setting a static resource
					foreach (Type type in this.GeneratedScriptingAssembly.GetTypes())
					{
						// Every type is checked against both constants. The first check uses
						// GetAccessors(), which returns only public accessors, so its setters must
						// be public to match; the later check passes true and also matches
						// non-public setters.
						if (type.FullName == Constants.THE_ANCESTOR_TO_GOD_TYPE)
						{
							foreach (PropertyInfo propertyInfo in type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
							{
								foreach (MethodInfo methodInfo in propertyInfo.GetAccessors())
								{
									if (methodInfo.Name == "set_" + Constants.DYNALIGHT_SCRIPTING_API_RUNTIMECONTENT)
									{
										// The target is null because these are static properties.
										propertyInfo.SetValue(null, this.runtimeContent, null);
									}
									else if (methodInfo.Name == "set_" + Constants.DYNALIGHT_SCRIPTING_API_DESIGNTIMECONTENT)
									{
										propertyInfo.SetValue(null, this.designTimeContent, null);
									}
								}
							}
						}

						// set 'Logger' property on scripts contained within generated assembly
						if (type.FullName == Constants.LOGGING_ASCENDANT_TO_GOD_TYPE)
						{
							foreach (PropertyInfo propertyInfo in type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
							{
								foreach (MethodInfo methodInfo in propertyInfo.GetAccessors(true))
								{
									if (methodInfo.Name == "set_" + Constants.HASIR_SCRIPT_API_GENERIC_MELDERIX_LOGGER)
									{
										propertyInfo.SetValue(null, this.genericlogger, null);
									}
									else if (methodInfo.Name == "set_" + Constants.HASIR_SCRIPT_API_EXECUTION_MELDERIX_LOGGER)
									{
										propertyInfo.SetValue(null, this.executionLogger, null);
									}
								}
							}
						}
					}
				}
				// If GetTypes or SetValue throws after the load succeeded, the catch returns false
				// even though GeneratedScriptingAssembly is already set.
				return this.GeneratedScriptingAssembly != null;
			}
			catch (Exception e)
			{
				this.genericlogger.Error(Strings.ErrorTypeMemberCreate, e);
				return false;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the generate scripting assembly or null if it does not exist.
		/// </summary>
		public Assembly GeneratedScriptingAssembly { get; private set; }

		/// <summary>
		/// Returns the namespaces.
		/// </summary>
		public List<string> ScriptingNamespaces
		{
			// Returns the live list rather than a copy, so callers, including the constructor, can
			// add to it.
			get { return this.scriptingNamespaces; }
		}

		#endregion
	}
}
