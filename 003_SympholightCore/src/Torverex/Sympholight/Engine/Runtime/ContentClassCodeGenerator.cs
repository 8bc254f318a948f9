/*
 * Builds C# source text from the content classes of a RuntimeContent and compiles it into an
 * assembly file through a CodeDom provider. Generate first runs GenerateCode. GenerateCode
 * collects every content class reachable from the registered object types into contentClasses. It
 * renders one declaration per class and one implementation per registered type, and joins them
 * after an index, a script host base and a logger class. Compile then wraps that text in fixed
 * fragments, adds assembly references and writes the result to the output file. Type names are
 * qualified against contentClasses and contentClassStrings, so both must be filled before any
 * member text is produced.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using log4net;
using A;
using Torverex.VideoInput.Contracts.SourcesManagement;
using Torverex.Contracts.Internal.Content;
using Torverex.Content.Model;
using System.IO;

namespace Torverex.Sympholight.Engine.Runtime
{
#pragma warning disable

    /**
     * Content class code generator.
     *
     * Generates source code for C# script hosts based on the content classes within a runtime.
     */
    internal sealed class ContentClassCodeGenerator
    {
        #region Constructors/Destructors

        /// <summary>
        /// Only stores the content; no code is produced until Generate. A null content is accepted:
        /// GenerateCode then returns at once and ContentClassCode stays empty.
        /// </summary>
        public ContentClassCodeGenerator(RuntimeContent content)
        {
            this.runtimeContent = content;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the generated content class code, or an empty string if the
        /// code has not yet been generated.
        /// </summary>
        public string ContentClassCode
        {
            get { return this.contentClassCode; }
            // Assigned only by GenerateCode, and at most once per instance because of the
            // generated flag.
            private set
            {
                this.contentClassCode = value;
            }
        }

        /// <summary>
        /// The last compilation results produced by a call to
        /// <see cref="Generate"/>.
        /// </summary>
        public CompilerResults ContentClassCompilerResults
        {
            get { return this.compilerResults; }
            // Set by Generate from Compile's result, which is null when the output file could not
            // be deleted. If GenerateCode or Compile throws, this assignment is skipped and the
            // previous value stays.
            private set
            {
                this.compilerResults = value;
            }
        }

        /// <summary>
        /// Read by GenerateLoggerClass, which splices this name into the generated logger class
        /// header; the value is fixed when the instance is created.
        /// </summary>
        public string LoggerClassName { get { return this.loggerClassName; } }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when code generation and compilation both complete and the compiler
        /// reports no errors. Any exception from either step is caught and turned into false, so
        /// callers get no exception details. Compiler diagnostics, when produced, are available
        /// through ContentClassCompilerResults.
        /// </summary>
        public bool Generate(string outputFile, string mergedContentFile)
        {
            try
            {
                // GenerateCode does its work only on the first call for this instance, so calling
                // Generate again recompiles the same text, possibly to different paths.
                this.GenerateCode();

                this.ContentClassCompilerResults = this.Compile(outputFile, mergedContentFile);
                // Compile returns null only when deleting the existing output file failed.
                if (this.ContentClassCompilerResults == null)
                    return false;

                return !this.ContentClassCompilerResults.Errors.HasErrors;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Removes any previous output and merged-content file, then compiles the generated text in
        /// one pass into outputFile. mergedContentFile is spliced into the compiler options between
        /// two fixed fragments. Returns the provider's CompilerResults, or null when the old output
        /// cannot be deleted.
        /// </summary>
        private CompilerResults Compile(string outputFile, string mergedContentFile)
        {
            try
            {
                // File.Delete does not throw when the file is absent, so this returns null only
                // for failures such as a locked file, missing rights or an invalid path.
                System.IO.File.Delete(outputFile);
            }
            catch (Exception)
            {
                return null;
            }

            // An exception here is not caught locally; it reaches the catch in Generate, which
            // returns false without setting ContentClassCompilerResults.
            if (System.IO.File.Exists(mergedContentFile))
                File.Delete(mergedContentFile);

            // Provider options passed to CodeDomProvider.CreateProvider; the dictionary holds a
            // single entry.
            Dictionary<string, string> contentClassProviderOptions = new Dictionary<string, string>
            {
                { OPS.K(170858), OPS.K(170889) }
            };

            // CreateProvider takes a language name and the options above; a language with no
            // configured provider makes it throw, and Generate turns that into false.
            CodeDomProvider codeProvider = CodeDomProvider.CreateProvider(OPS.K(170516), contentClassProviderOptions);

            // GenerateInMemory is false, so the assembly is written to outputFile. Debug
            // information follows the static debugMode flag, which also switches extra lines in
            // the generated script host base and constructors.
            CompilerParameters contentClassCompilerParameters = new CompilerParameters
            {
                GenerateInMemory = false,
                CompilerOptions = OPS.K(170898) + mergedContentFile + OPS.K(170911),
                IncludeDebugInformation = debugMode,
                OutputAssembly = outputFile
            };


            contentClassCompilerParameters.ReferencedAssemblies.Add( OPS.K(170529) );
            // These references come from the on-disk locations of the assemblies that define these
            // types, as loaded by this process. This lets the generated code use XmlSerializer,
            // HashSet, log4net's ILog, RuntimeContent and HdrIntensity.
            contentClassCompilerParameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(XmlSerializer)).Location);
            contentClassCompilerParameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(HashSet<string>)).Location);
            contentClassCompilerParameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(ILog)).Location);    // log4net
            contentClassCompilerParameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(RuntimeContent)).Location);

            contentClassCompilerParameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.Scripting.Compatibility.HdrIntensity)).Location);

            // Intermediate files go to the system temp folder, and keepFiles is false, so the
            // collection does not mark them to be kept.
            contentClassCompilerParameters.TempFiles = new TempFileCollection( System.IO.Path.GetTempPath(), false );

            // The generated text is enclosed between two fixed fragments and compiled as a single
            // source string.
            string contentClassCode = OPS.K(170914) + this.ContentClassCode + OPS.K(171192);

            // CompileAssemblyFromSource reports compile errors in the returned Errors collection
            // rather than throwing, which is why Generate checks HasErrors.
            CompilerResults contentClassCompilerResults = codeProvider.CompileAssemblyFromSource( contentClassCompilerParameters, new string[] { contentClassCode } );

            return contentClassCompilerResults;
        }

        /// <summary>
        /// Generates code for the content classes in the runtime.
        /// This must be called before <see cref="Compile"/> or the
        /// <see cref="ContentClassCode"/> property.
        /// </summary>
        private void GenerateCode()
        {
            // A null content leaves ContentClassCode as its initial empty string, and the
            // generated flag is not set.
            if (this.runtimeContent == null)
                return;

            // The flag is set before any work. If an exception occurs below, later calls do not
            // retry, and ContentClassCode keeps its previous value.
            if (this.generated)
                return;

            this.generated = true;

            // Top-level parts are written at indent level 1, four spaces via Indent; the
            // generators add 1, 2 or more for nested lines.
            int indentLevel = 1;

            // RegisteredTypes is enumerated here and again inside CollectContentClasses, so both
            // passes see the same sequence only if the collection does not change in between.
            IEnumerable<ContentObjectType> localContentObjectTypes = this.runtimeContent.RegisteredTypes;

            this.contentClassStrings.Clear();
            this.contentClasses.Clear();

            // Must run before any class text is produced, because GenerateContentClass resolves
            // type names through QualifyTypeName, which looks names up in contentClasses.
            this.CollectContentClasses( this.contentClasses );

            // contentClassStrings is filled in this loop, so QualifyTypeName sees only part of it
            // while classes are rendered. Classes already in contentClasses are resolved through
            // that dictionary regardless.
            foreach (KeyValuePair<string, ContentClass> localKeyValuePair in this.contentClasses)
            {
                this.contentClassStrings.Add(localKeyValuePair.Key, this.GenerateContentClass(localKeyValuePair.Value, indentLevel));
            }

            Dictionary<string, string> localContentObjectTypeStrings = new Dictionary<string, string>();

            foreach ( ContentObjectType localContentObjectType in localContentObjectTypes )
            {
                // Add throws ArgumentException when two registered types share an Identifier;
                // Generate catches it and returns false.
                localContentObjectTypeStrings.Add( localContentObjectType.Identifier, this.GenerateContentObjectType( localContentObjectType, indentLevel ) );
            }

            // The output order is index, script host base, logger class, the content class
            // declarations, a fixed fragment, then the object type implementations. Each class and
            // type text is followed by the same separator fragment.
            StringBuilder localOutputStringBuilder = new StringBuilder(this.GenerateContentClassIndex(indentLevel));
            localOutputStringBuilder.Append(GenerateScriptHostBase(indentLevel));
            localOutputStringBuilder.Append(this.GenerateLoggerClass(indentLevel));

            foreach ( KeyValuePair<string, string> localDictionaryEntry in this.contentClassStrings)
            {
                localOutputStringBuilder.Append(localDictionaryEntry.Value);
                localOutputStringBuilder.Append(OPS.K(6290));
            }

            // This fixed fragment sits between the class declarations and the object type
            // implementations.
            localOutputStringBuilder.Append( OPS.K(46529) );

            foreach (KeyValuePair<string, string> localDictionaryEntry in localContentObjectTypeStrings)
            {
                localOutputStringBuilder.Append(localDictionaryEntry.Value);
                localOutputStringBuilder.Append(OPS.K(6290));
            }

            this.ContentClassCode = localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Emits the fixed script host base text line by line, each line prefixed with an indent
        /// relative to indentLevel. Being static, it reads no instance data; only the line guarded
        /// by debugMode depends on any state.
        /// </summary>
        private static string GenerateScriptHostBase(int indentLevel)
        {

            StringBuilder localStringBuilder;

            localStringBuilder = new StringBuilder();
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171197 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171226 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171466 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171497 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171582 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171587 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171735 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 6290 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171895 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171582 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172035 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171192 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 6290 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 172108 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171582 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172235 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171192 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 6290 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171197 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 172302 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171466 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 172403 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 172524 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 172609 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171582 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172710 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172769 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 6290 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172804 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172769 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 6290 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172869 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172769 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 6290 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172946 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173188 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172769 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173257 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173501 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 172769 ) );

            // debugMode is static readonly, so this line appears either in every generated base or
            // in none for the life of the process.
            if ( debugMode )
            {
                localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173564 ) );
            }

            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173641 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173688 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173858 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171582 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 173913 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174117 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171192 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174184 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174231 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 6290 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174292 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174367 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174468 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174507 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171582 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174516 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171192 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174617 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171582 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174688 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171192 ) );
            localStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 174769 ) );
            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171192 ) );
            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171192 ) );
            return localStringBuilder.ToString();
        }

        /// <summary>
        /// Emits the logger class. It starts with a fixed header containing LoggerClassName and
        /// fixed constructor and member lines, then adds five level methods built by
        /// GenerateLogMethod from pairs of a level name and summary text.
        /// </summary>
        private string GenerateLoggerClass(int indentLevel)
        {
            StringBuilder localOutputStringBuilder = new StringBuilder();

            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171197));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(174794));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171466));
            // The logger class name is spliced into the header between two fixed fragments.
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(174903) + this.LoggerClassName + OPS.K(6290));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(174944));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(6290));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(175017));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(175092));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171192));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(6290));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(175145));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(6290));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(175220));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(175297));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171192));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(6290));
            // Each call passes a level name, used in the method signature and in its two body
            // lines, and summary text placed in the method's doc comment.
            localOutputStringBuilder.Append( GenerateLogMethod( OPS.K(175352), OPS.K(106340), indentLevel ) );
            localOutputStringBuilder.Append( GenerateLogMethod( OPS.K(175363), OPS.K(175372), indentLevel ) );
            localOutputStringBuilder.Append( GenerateLogMethod( OPS.K(175395), OPS.K(106366), indentLevel ) );
            localOutputStringBuilder.Append( GenerateLogMethod( OPS.K(87580), OPS.K(106381), indentLevel ) );
            localOutputStringBuilder.Append( GenerateLogMethod( OPS.K(175404), OPS.K(175415), indentLevel ) );
            localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171192 ) );
            return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Builds one logging method: a doc comment whose text is summary, a signature containing
        /// levelName, and a body with two branches that each embed levelName again. Indentation is
        /// relative: the signature is at indentLevel + 1 and the deepest lines at indentLevel + 4.
        /// </summary>
        private static string GenerateLogMethod(string levelName, string summary, int indentLevel)
        {
            StringBuilder localOutputStringBuilder = new StringBuilder();

            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 6290 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171197 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 175438 ) + summary + OPS.K( 175459 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171466 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 175526 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 175623 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 175853 ) + levelName + OPS.K( 175892 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171582 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 175963 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171582 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 3 ) + OPS.K( 175988 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 4 ) + OPS.K( 176035 ) + levelName + OPS.K( 176056 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171192 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 176073 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171582 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 3 ) + OPS.K( 176084 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 4 ) + OPS.K( 176129 ) + levelName + OPS.K( 176056 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 2 ) + OPS.K( 171192 ) );
            localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 171192 ) );
            return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Emits a class listing the generated names: fixed header lines, then one line per key of
        /// contentClasses followed by one line per key of contentClassStrings. GenerateCode calls
        /// this after both dictionaries hold the same keys, so each class identifier appears once
        /// in each loop.
        /// </summary>
        private string GenerateContentClassIndex(int indentLevel)
        {
            StringBuilder localStringBuilder = new StringBuilder();
            localStringBuilder.Append(Indent(indentLevel) + OPS.K(176148));
            localStringBuilder.Append(Indent(indentLevel) + OPS.K(171582));
            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(176225));
            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(176383));
            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(176547));
            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(176699));
            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(6290));
            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(176863));
            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171582));

            foreach (KeyValuePair<string, ContentClass> localKeyValuePair in this.contentClasses)
            {
                localStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(176918) + localKeyValuePair.Key + OPS.K(176955));
            }

            foreach (KeyValuePair<string, string> localKeyValuePair in this.contentClassStrings)
            {
                localStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(176964) + localKeyValuePair.Key + OPS.K(176955));
            }

            localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171192));
            localStringBuilder.Append(Indent(indentLevel) + OPS.K(171192));
            return localStringBuilder.ToString();
        }

        /// <summary>
        /// Rebuilds the map from scratch. It first gathers the ContentClass of each registered
        /// object type, then adds each one together with every class it references via
        /// AddContentClass. A null map is ignored.
        /// </summary>
        private void CollectContentClasses(Dictionary<string, ContentClass> contentClassMap)
        {
            if (contentClassMap == null)
                return;

            contentClassMap.Clear();

            List<ContentClass> localContentClasses = new List<ContentClass>();
            // Duplicates are kept in this list; AddContentClass drops them by Identifier.
            foreach (ContentObjectType localContentObjectType in this.runtimeContent.RegisteredTypes)
            {
                localContentClasses.Add(localContentObjectType.ContentClass);
            }

            foreach (ContentClass localContentClass in localContentClasses)
            {
                AddContentClass(contentClassMap, localContentClass);
            }
        }

        /// <summary>
        /// Adds contentClass and, recursively, every content class it reaches through inherited
        /// property types, inherited method argument and return types, and parents. The class is
        /// added before recursing, so a cycle such as A referring to B and B to A stops at the
        /// ContainsKey check. Example: Lamp with a property referring to Fixture, whose parent is
        /// Device, yields Lamp, Fixture, Device in that insertion order.
        /// </summary>
        private static void AddContentClass(Dictionary<string, ContentClass> contentClassMap, ContentClass contentClass)
        {
            if (contentClassMap == null || contentClass == null)
                return;

            // Duplicates are matched by Identifier, so two distinct objects with the same
            // identifier count as one, and the first one seen is kept.
            if (contentClassMap.ContainsKey(contentClass.Identifier))
                return;

            contentClassMap.Add(contentClass.Identifier, contentClass);

            // InheritedProperties and InheritedMethods are used without a null check; only Parents
            // is checked below.
            for (int localIndex = 0; localIndex < contentClass.InheritedProperties.Count; localIndex++)
            {
                ContentObjectPropertyDescriptor localPropertyDescriptor = contentClass.InheritedProperties[localIndex];
                ContentClass localReferencedClass = GetReferencedContentClass(localPropertyDescriptor.Type);

                if (localReferencedClass != null)
                {
                    AddContentClass(contentClassMap, localReferencedClass);
                }
            }

            for (int localIndex = 0; localIndex < contentClass.InheritedMethods.Count; localIndex++)
            {
                ContentObjectMethodDescriptor localMethod = contentClass.InheritedMethods[localIndex];
                ContentClass localReferencedClass;

                for (int localArgumentIndex = 0; localArgumentIndex < localMethod.Arguments.Count; localArgumentIndex++)
                {
                    ContentObjectMethodArgument localArgument = localMethod.Arguments[localArgumentIndex];
                    localReferencedClass = GetReferencedContentClass(localArgument.Type);

                    if (localReferencedClass != null)
                    {
                        AddContentClass(contentClassMap, localReferencedClass);
                    }
                }

                // A method without a return type has a null ReturnType, and that null is not
                // passed to GetReferencedContentClass.
                if (localMethod.ReturnType != null)
                {
                    localReferencedClass = GetReferencedContentClass(localMethod.ReturnType);

                    if (localReferencedClass != null)
                    {
                        AddContentClass(contentClassMap, localReferencedClass);
                    }
                }
            }

            if (contentClass.Parents == null)
                return;

            for (int localIndex = 0; localIndex < contentClass.Parents.Count; localIndex++)
            {
                ContentClass localParent = contentClass.Parents[localIndex];
                AddContentClass(contentClassMap, localParent);
            }
        }

        /// <summary>
        /// Returns the content class that an object reference or object reference collection points
        /// to. Any other property type gives null, and so does a null one, because both as casts
        /// then yield null.
        /// </summary>
        private static ContentClass GetReferencedContentClass(ContentObjectPropertyType propertyType)
        {
            ContentClass localReferencedClass = null;

            ObjectRefPropertyType localObjectRefType = propertyType as ObjectRefPropertyType;
            if (localObjectRefType != null)
            {
                localReferencedClass = localObjectRefType.ContentClass;
            }

            ObjectRefCollectionPropertyType localCollectionType = propertyType as ObjectRefCollectionPropertyType;
            if (localCollectionType != null)
            {
                localReferencedClass = localCollectionType.ContentClass;
            }

            return localReferencedClass;
        }

        /// <summary>
        /// Returns the source text of a property type. A null type gives a fixed fragment. A
        /// collection of object references is named from its ContentClass, qualified with the
        /// prefix and followed by a suffix fragment. All other types are named from their
        /// RuntimeValueType through the Type overload.
        /// </summary>
        private string GetTypeName(ContentObjectPropertyType propertyType)
        {
            if (propertyType == null)
                return OPS.K(170373);

            string localTypeName;
            ObjectRefCollectionPropertyType localCollectionType = propertyType as ObjectRefCollectionPropertyType;

            if (localCollectionType != null)
            {
                // The namespace is taken from the runtime type of the ContentClass object itself
                // and joined to the identifier with a fixed fragment before QualifyTypeName looks
                // at it.
                localTypeName = ((object)localCollectionType.ContentClass).GetType().Namespace + OPS.K(7788) + localCollectionType.ContentClass.Identifier;
                localTypeName = this.QualifyTypeName(localTypeName, true);
                localTypeName += OPS.K(177007);
            }
            else
            {
                // Non-collection types, single object references included, are named from
                // RuntimeValueType; a null RuntimeValueType makes the Type overload throw
                // NullReferenceException.
                localTypeName = this.GetTypeName(propertyType.RuntimeValueType);
            }

            return localTypeName;
        }

        /// <summary>
        /// Splits typeName at its last '.' into a namespace part, keeping the dot, and a simple
        /// name. A name in contentClasses gets a fixed namespace fragment and, when prefixName is
        /// true, a fixed prefix. A name only in contentClassStrings gets just the namespace
        /// fragment, and any other name is returned unchanged. Example: "Foo.Bar.Lamp" splits into
        /// "Foo.Bar." and "Lamp"; if Lamp is unknown, "Foo.Bar.Lamp" comes back. Null gives an
        /// empty string.
        /// </summary>
        private string QualifyTypeName(string typeName, bool prefixName)
        {
            if (typeName == null)
                return string.Empty;

            string localName;
            int localIndex = typeName.LastIndexOf('.');

            if (localIndex >= 0)
            {
                localName = typeName.Remove(0, localIndex + 1);
                typeName = typeName.Substring(0, localIndex + 1);
            }
            else
            {
                // With no dot, the whole string is the simple name and the namespace part is
                // empty.
                localName = typeName;
                typeName = string.Empty;
            }

            if (this.contentClasses.ContainsKey(localName))
            {
                typeName = OPS.K(177012);
                localName = (prefixName ? OPS.K(177033) : "") + localName;
            }
            else if (this.contentClassStrings.ContainsKey(localName))
            {
                typeName = OPS.K(177012);
            }

            return typeName + localName;
        }

        /// <summary>
        /// Renders the declaration for one content class. It writes a summary from its Description,
        /// a header with the identifier and parent list, and declarations of the class's own
        /// runtime properties and methods. One specific identifier gets an extra line, then a
        /// closing fragment follows. Null gives an empty string.
        /// </summary>
        private string GenerateContentClass(ContentClass localContentClass, int indentLevel)
        {
            if ( localContentClass == null )
                return string.Empty;

            string localParentList = string.Empty;

            // Parents are listed in order, each with the same prefix fragment and separated by a
            // fixed separator; a leading fragment is inserted once the list is built. Example:
            // parents P1 and P2 give lead, prefix P1, separator, prefix P2. With no parents the
            // list stays empty.
            if ( localContentClass.HasParents() )
            {
                foreach ( ContentClass localParent in localContentClass.Parents )
                {
                    if ( localParentList.Length > 0 )
                    {
                        localParentList += OPS.K(53059);
                    }
                    localParentList = localParentList + OPS.K(177033) + localParent.Identifier;
                }

                localParentList = localParentList.Insert(0, OPS.K(177036));
            }

            StringBuilder localOutputStringBuilder = new StringBuilder();
            localOutputStringBuilder.Append( GetSummary( localContentClass.Description, indentLevel ) );
            localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 177043 ) + localContentClass.Identifier + localParentList + OPS.K( 6290 ) );
            localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171582 ) );
            localOutputStringBuilder.Append( this.GeneratePropertyDeclarations( localContentClass, indentLevel + 1 ) );
            localOutputStringBuilder.Append( this.GenerateMethodDeclarations( localContentClass, indentLevel + 1 ) );

            // Ordinal string equality with one fixed identifier; only that class gets the extra
            // member line.
            if ( localContentClass.Identifier == OPS.K(177080) )
            {
                localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 177121 ) );
            }

            localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171192 ) );

            return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Cuts typeName before the first occurrence of one fixed fragment, or of a second fragment
        /// when the first is absent. No match or a match at index 0 returns the name unchanged,
        /// because only an index above 0 cuts. A null typeName throws NullReferenceException.
        /// </summary>
        private static string TrimTypeName(string typeName)
        {
            int localIndex = typeName.IndexOf(OPS.K(177257), StringComparison.Ordinal);
            if (localIndex < 0)
            {
                localIndex = typeName.IndexOf(OPS.K(13710), StringComparison.Ordinal);
            }

            string localTrimmedName = localIndex > 0 ? typeName.Substring(0, localIndex) : typeName;
            return localTrimmedName;
        }

        /// <summary>
        /// Returns the source name of a runtime type. A generic type is written as its trimmed,
        /// qualified full name, then its type arguments between a pair of fixed fragments. Each
        /// argument is resolved recursively by this method and joined with a separator. A
        /// non-generic type returns its trimmed FullName without qualification.
        /// </summary>
        private string GetTypeName(Type type)
        {
            if (type.IsGenericType)
            {
                string localTypeName = TrimTypeName(type.FullName);
                StringBuilder localStringBuilder = new StringBuilder(this.QualifyTypeName(localTypeName, true));
                localStringBuilder.Append(OPS.K(177260));

                // localNeedsSeparator puts the separator only between arguments: two arguments
                // give first, separator, second.
                bool localNeedsSeparator = false;
                foreach (Type localArgumentType in type.GetGenericArguments())
                {
                    if (localNeedsSeparator)
                    {
                        localStringBuilder.Append(OPS.K(4904));
                    }
                    localStringBuilder.Append(this.GetTypeName(localArgumentType));
                    localNeedsSeparator = true;
                }

                localStringBuilder.Append(OPS.K(142115));
                return localStringBuilder.ToString();
            }

            return TrimTypeName(type.FullName);
        }

        /// <summary>
        /// Renders declarations for the class's own Properties, not inherited ones, skipping any
        /// that are not runtime properties. The summary uses Description and falls back to
        /// DisplayName. Types whose name equals the full name of IMediaLibraryImageItemInternal,
        /// IMediaLibraryVideoItemInternal or IVideoSourceDescriptor get no declaration line. The
        /// name goes through ToPascalCase, and a trailing separator is added only if anything was
        /// written.
        /// </summary>
        private string GeneratePropertyDeclarations(ContentClass localContentClass, int indentLevel)
        {
            string localOutput = string.Empty;

            foreach (ContentObjectPropertyDescriptor localPropertyDescriptor in localContentClass.Properties)
            {
                if (localPropertyDescriptor.IsRuntimeProperty)
                {
                    localOutput += GetSummary(localPropertyDescriptor.Description ?? localPropertyDescriptor.DisplayName, indentLevel);

                    if (!this.GetTypeName(localPropertyDescriptor.Type).Equals(typeof(IMediaLibraryImageItemInternal).FullName)
                        && !this.GetTypeName(localPropertyDescriptor.Type).Equals(typeof(IMediaLibraryVideoItemInternal).FullName)
                        && !this.GetTypeName(localPropertyDescriptor.Type).Equals(typeof(IVideoSourceDescriptor).FullName))
                    {
                        // All three bits of WriteAccessMask (2, 4 and 8, together 14) must be set
                        // in Access to get the second form. Example: Access 6 gives 6 & 14 = 6,
                        // not 14, so the first form is used; Access 15 gives 14 and the second
                        // form.
                        if (((int)localPropertyDescriptor.Access & WriteAccessMask) != WriteAccessMask)
                        {
                            localOutput = localOutput + Indent(indentLevel) + this.GetTypeName(localPropertyDescriptor.Type) + OPS.K(45532) + ToPascalCase(localPropertyDescriptor.Identifier) + OPS.K(177263);
                        }
                        else
                        {
                            localOutput = localOutput + Indent(indentLevel) + this.GetTypeName(localPropertyDescriptor.Type) + OPS.K(45532) + ToPascalCase(localPropertyDescriptor.Identifier) + OPS.K(177278);
                        }
                    }
                }
            }

            if (localOutput.Length > 0)
            {
                localOutput += OPS.K(6290);
            }

            return localOutput;
        }

        /// <summary>
        /// Renders each of the class's own methods through GenerateMethod with isCommand true,
        /// which yields a signature without a body. A trailing separator is added only when at
        /// least one method exists.
        /// </summary>
        private string GenerateMethodDeclarations(ContentClass localContentClass, int indentLevel)
        {
            string localOutput = string.Empty;

            foreach (ContentObjectMethodDescriptor localMethod in localContentClass.Methods)
            {
                localOutput += this.GenerateMethod(localMethod, true, indentLevel);
            }

            if (localOutput.Length > 0)
            {
                localOutput += OPS.K(6290);
            }

            return localOutput;
        }

        /// <summary>
        /// Formats text as a doc comment block. The opening line carries tagName and, when
        /// attributeValue is non-empty, the attribute between fixed fragments. Each piece of text
        /// split on '\n' gets its own line, then a closing line carries tagName. Null tag or text,
        /// or an empty tag, gives an empty string. Example: "a" and "b" joined by '\n' give
        /// opening, a, b, closing. A '\r' before a '\n' stays at the end of its line, and empty
        /// text yields one empty content line.
        /// </summary>
        private static string FormatDocComment(string tagName, string text, int indentLevel, string attributeValue = "")
        {
            if (tagName == null || text == null)
                return "";

            if (tagName.Length == 0)
                return "";

            string[] localStringArray = text.Split('\n');

            string localOutput = string.Empty;

            if (!localStringArray.Any())
                return localOutput;

            // attributeValue.Any() tests for at least one character, so the default empty string
            // leaves the attribute out.
            localOutput += Indent(indentLevel) + OPS.K(177303) + tagName + (attributeValue.Any() ? OPS.K(177314) + attributeValue + OPS.K(170911) : "") + OPS.K(177329);

            foreach (string localLine in localStringArray)
            {
                localOutput += Indent(indentLevel) + OPS.K(177334) + localLine + OPS.K(6290);
            }

            localOutput += Indent(indentLevel) + OPS.K(177343) + tagName + OPS.K(177329);

            return localOutput;
        }

        /// <summary>
        /// The summary, param and returns wrappers differ only in the fixed tag fragment; only
        /// GetParamComment passes an attribute, the argument name.
        /// </summary>
        private static string GetSummary(string description, int indentLevel)
        {
            return FormatDocComment(OPS.K(177356), description, indentLevel, "");
        }

        private static string GetParamComment(string argumentName, string description, int indentLevel)
        {
            return FormatDocComment(OPS.K(177371), description, indentLevel, argumentName);
        }

        private static string GetReturnsComment(string description, int indentLevel)
        {
            return FormatDocComment(OPS.K(177382), description, indentLevel, "");
        }

        /// <summary>
        /// Builds a param block per argument, named in camelCase to match the names GenerateMethod
        /// writes, and a returns block whose text is the return type's Name. An argument with a
        /// null Description produces no block, because FormatDocComment returns an empty string for
        /// null text.
        /// </summary>
        private static string GetMethodDocComments(ContentObjectMethodDescriptor contentObjectMethodDescriptor, int indentLevel)
        {
            string localDescription = string.Empty;

            foreach ( ContentObjectMethodArgument localArgument in contentObjectMethodDescriptor.Arguments )
            {
                string localArgumentName = ToCamelCase( localArgument.Name );
                localDescription += GetParamComment( localArgumentName, localArgument.Description, indentLevel );
            }

            if ( contentObjectMethodDescriptor.ReturnType != null )
            {
                localDescription += GetReturnsComment( contentObjectMethodDescriptor.ReturnType.Name, indentLevel );
            }

            return localDescription;
        }

        /// <summary>
        /// Renders the implementation for one registered object type: a summary from its class
        /// description and a header with the type identifier and base list. Member names, the
        /// constructor, and property and method implementations follow, built from the class's
        /// inherited members. Null gives an empty string, and a null ContentClass throws
        /// NullReferenceException, which Generate turns into false.
        /// </summary>
        private string GenerateContentObjectType(ContentObjectType localContentObjectType, int indentLevel)
        {
            if ( localContentObjectType == null )
                return string.Empty;

            string localContentClassIdentification = string.Empty;

            // When the class was collected, the base list is the class identifier with the same
            // prefix fragment QualifyTypeName uses; otherwise each parent is listed with a
            // different prefix and the shared separator.
            if (this.contentClasses.ContainsKey(localContentObjectType.ContentClass.Identifier))
            {
                localContentClassIdentification += OPS.K(177033) + localContentObjectType.ContentClass.Identifier;
            }
            else if ( localContentObjectType.ContentClass.HasParents() )
            {
                foreach ( ContentClass lParent in localContentObjectType.ContentClass.Parents )
                {
                    if ( localContentClassIdentification.Length > 0 )
                    {
                        localContentClassIdentification += OPS.K(53059);
                    }
                    localContentClassIdentification += OPS.K(177397) + lParent.Identifier;
                }
            }

            if (localContentClassIdentification.Length > 0)
            {
                localContentClassIdentification = localContentClassIdentification.Insert(0, OPS.K(177036));
            }

            StringBuilder localOutputStringBuilder = new StringBuilder();
            localOutputStringBuilder.Append( GetSummary( localContentObjectType.ContentClass.Description, indentLevel ) );
            localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 177420 ) + localContentObjectType.Identifier + localContentClassIdentification + OPS.K( 6290 ));
            localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171582 ) );
            localOutputStringBuilder.Append( GenerateMemberNames( localContentObjectType.ContentClass, indentLevel + 1 ) );
            localOutputStringBuilder.Append( GenerateConstructor( localContentObjectType, indentLevel + 1 ) );
            localOutputStringBuilder.Append( this.GeneratePropertyImplementations( localContentObjectType.ContentClass, indentLevel + 1 ) );
            localOutputStringBuilder.Append( this.GenerateMethodImplementations( localContentObjectType.ContentClass, indentLevel + 1 ) );
            localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171192 ) );
            return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Emits one fixed line, then one line per inherited runtime property identifier and one
        /// per inherited method name. GenerateConstructor and GeneratePropertyImplementations use
        /// the same lists and filter, so their per-member lines stay in matching order; keeping
        /// them aligned means changing the filters together.
        /// </summary>
        private static string GenerateMemberNames(ContentClass localContentClass, int indentLevel)
        {
            StringBuilder localStringBuilder = new StringBuilder();
            localStringBuilder.Append(Indent(indentLevel) + OPS.K(177447));

            foreach (ContentObjectPropertyDescriptor localPropertyDescriptor in localContentClass.InheritedProperties)
            {
                if (localPropertyDescriptor.IsRuntimeProperty)
                {
                    localStringBuilder.Append(Indent(indentLevel) + OPS.K(177609) + localPropertyDescriptor.Identifier + OPS.K(177732));
                }
            }

            foreach (ContentObjectMethodDescriptor localMethod in localContentClass.InheritedMethods)
            {
                localStringBuilder.Append(Indent(indentLevel) + OPS.K(177737) + localMethod.Name + OPS.K(177732));
            }

            return localStringBuilder.ToString();
        }

        /// <summary>
        /// Emits the constructor named from the object type's Identifier. It has a fixed first line
        /// and an optional debug line. Each inherited runtime property adds a line naming its
        /// identifier twice, and each inherited method adds a line naming the method twice.
        /// </summary>
        private static string GenerateConstructor(ContentObjectType contentObjectType, int indentLevel)
        {
            StringBuilder localStringBuilder = new StringBuilder();

            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 177879 ) + contentObjectType.Identifier + OPS.K( 177894 ) );

            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171582 ) );

            localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 178021 ) );

            if (debugMode)
            {
                localStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 178114 ) );
            }

            foreach (ContentObjectPropertyDescriptor localPropertyDescriptor in contentObjectType.ContentClass.InheritedProperties)
            {
                if (localPropertyDescriptor.IsRuntimeProperty)
                {
                    localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(178189) + localPropertyDescriptor.Identifier + OPS.K(178208) + localPropertyDescriptor.Identifier + OPS.K(176955));
                }
            }

            foreach (ContentObjectMethodDescriptor localMethod in contentObjectType.ContentClass.InheritedMethods)
            {
                localStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(178311) + localMethod.Name + OPS.K(178326) + localMethod.Name + OPS.K(176955));
            }

            localStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171192 ) );

            return localStringBuilder.ToString();
        }

        /// <summary>
        /// Starts with a fixed header line, then adds one implementation per inherited runtime
        /// property from GenerateProperty, followed by a separator.
        /// </summary>
        private string GeneratePropertyImplementations(ContentClass localContentClass, int indentLevel)
        {
            StringBuilder localStringBuilder = new StringBuilder(Indent(indentLevel) + OPS.K(178425) );

            foreach (ContentObjectPropertyDescriptor localPropertyDescriptor in localContentClass.InheritedProperties)
            {
                if ( localPropertyDescriptor.IsRuntimeProperty )
                {
                    localStringBuilder.Append(this.GenerateProperty(localPropertyDescriptor, indentLevel));
                }
            }

            if (localStringBuilder.Length > 0)
            {
                localStringBuilder.Append(OPS.K(6290));
            }

            return localStringBuilder.ToString();
        }

        /// <summary>
        /// Renders one property implementation, computing its type name once through GetTypeName.
        /// Collections of object references get a block with a getter and, if writable, a setter.
        /// The three media and video source interface types return an empty string, dropping even
        /// the summary. Other types get a one-line form chosen by the write mask. string.Format
        /// fills it with the type name as argument 0 and the raw identifier as argument 1. Null
        /// gives an empty string.
        /// </summary>
        private string GenerateProperty(ContentObjectPropertyDescriptor localPropertyDescriptor, int indentLevel)
        {
            if ( localPropertyDescriptor == null )
                return string.Empty;

            string contentObjectPropertyType = this.GetTypeName( localPropertyDescriptor.Type );

            StringBuilder localOutputStringBuilder = new StringBuilder( GetSummary( localPropertyDescriptor.Description ?? localPropertyDescriptor.DisplayName, indentLevel ) );

            if (localPropertyDescriptor.Type is ObjectRefCollectionPropertyType)
            {
                localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(177879) + contentObjectPropertyType + OPS.K(45532) + localPropertyDescriptor.Identifier + OPS.K(6290));
                localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171582));

                localOutputStringBuilder.Append(GenerateCollectionGetter(localPropertyDescriptor, contentObjectPropertyType, indentLevel + 1));
                localOutputStringBuilder.Append(GenerateCollectionSetter(localPropertyDescriptor, contentObjectPropertyType, indentLevel + 1));

                localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171192));
            }
            else
            {
                if (this.GetTypeName(localPropertyDescriptor.Type).Equals(typeof(IMediaLibraryImageItemInternal).FullName))
                {
                    return string.Empty;
                }
                else if (this.GetTypeName(localPropertyDescriptor.Type).Equals(typeof(IMediaLibraryVideoItemInternal).FullName))
                {
                    return string.Empty;
                }
                else if (this.GetTypeName(localPropertyDescriptor.Type).Equals(typeof(IVideoSourceDescriptor).FullName))
                {
                    return string.Empty;
                }
                else
                {
                    // Uses the same WriteAccessMask test as GeneratePropertyDeclarations, so
                    // declaration and implementation agree on writability.
                    if (((int)localPropertyDescriptor.Access & WriteAccessMask) != WriteAccessMask)
                    {
                        localOutputStringBuilder.Append(Indent(indentLevel) + string.Format(OPS.K(178643), contentObjectPropertyType, localPropertyDescriptor.Identifier));
                    }
                    else
                    {
                        localOutputStringBuilder.Append(Indent(indentLevel) + string.Format(OPS.K(178766), contentObjectPropertyType, localPropertyDescriptor.Identifier));
                    }
                }

            }

            return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Builds the getter block of a collection property. Cropped is the type name with every
        /// occurrence of two fixed fragments removed, and output is a fixed prefix plus the
        /// identifier; each is spliced into two of the fixed lines. Any other property type gives
        /// an empty string.
        /// </summary>
        private static string GenerateCollectionGetter(ContentObjectPropertyDescriptor localPropertyDescriptor, string contentObjectPropertyType, int indentLevel)
        {
            if (!(localPropertyDescriptor.Type is ObjectRefCollectionPropertyType))
                return string.Empty;


            string Cropped = contentObjectPropertyType.Replace(OPS.K(13710),"");
            Cropped = Cropped.Replace(OPS.K(54696),"");

            string output = OPS.K(178189) + localPropertyDescriptor.Identifier;

            StringBuilder localOutputStringBuilder = new StringBuilder();
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(178968));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(178977) + output + OPS.K(178986));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(172769));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(6290));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(179019) + output + OPS.K(179175));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(179192));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(172769));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(6290));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + contentObjectPropertyType + OPS.K(179255) + Cropped + OPS.K(179284));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(179339));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(179446));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(179567));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 3) + OPS.K(179765));
            localOutputStringBuilder.Append(Indent(indentLevel + 3) + OPS.K(179917));
            localOutputStringBuilder.Append(Indent(indentLevel + 3) + OPS.K(180028));
            localOutputStringBuilder.Append(Indent(indentLevel + 3) + OPS.K(180085) + Cropped + OPS.K(177732));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(171192));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171192));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(180247));
	        localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K( 171192 ));

	        return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Builds the setter block. It returns an empty string when the type name is null, when
        /// Access lacks any bit of WriteAccessMask, or when the type is not an object reference
        /// collection, so read-only collections get only the getter. output, a fixed prefix plus
        /// the identifier, is spliced into two of the lines.
        /// </summary>
        private static string GenerateCollectionSetter(ContentObjectPropertyDescriptor localPropertyDescriptor, string contentObjectPropertyType, int indentLevel)
        {
            if (contentObjectPropertyType == null || ((int)localPropertyDescriptor.Access & WriteAccessMask) != WriteAccessMask)
            {
                return string.Empty;
            }

            if ( !(localPropertyDescriptor.Type is ObjectRefCollectionPropertyType ))
                return string.Empty;

            string output = OPS.K(178189) + localPropertyDescriptor.Identifier;

            StringBuilder localOutputStringBuilder = new StringBuilder();
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(180278));
            localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(180287));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + output + OPS.K(180326));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171192));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(176073));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(180357));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(180579));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(171582));
            localOutputStringBuilder.Append(Indent(indentLevel + 3) + OPS.K(180660));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(171192));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + output + OPS.K(180884));
            localOutputStringBuilder.Append(Indent(indentLevel + 2) + OPS.K(6290));
            localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(171192));
	        localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K( 171192 ));

	        return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Emits four fixed header lines, then every inherited method through GenerateMethod with
        /// isCommand false, so each method comes with a body.
        /// </summary>
        private string GenerateMethodImplementations(ContentClass localContentClass, int indentLevel)
        {
            StringBuilder localOutputStringBuilder = new StringBuilder();
	        localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(180919));
	        localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171582));
	        localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(181067));
	        localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(181134));

            foreach (ContentObjectMethodDescriptor localMethod in localContentClass.InheritedMethods)
            {
                localOutputStringBuilder.Append( this.GenerateMethod( localMethod, false, indentLevel ) );
            }

            return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Renders one method, starting with the summary, param and returns comments and a
        /// signature. The return part is a fixed fragment when ReturnType is null, otherwise the
        /// type name and a separator. With isCommand true the output ends after the signature. With
        /// isCommand false, a prefix goes before the signature and a body is built from the
        /// per-argument strings below.
        /// </summary>
        private string GenerateMethod(ContentObjectMethodDescriptor localMethod, bool isCommand, int indentLevel)
        {
            StringBuilder localOutputStringBuilder = new StringBuilder( GetSummary( localMethod.Description, indentLevel ) );

            localOutputStringBuilder.Append( GetMethodDocComments( localMethod, indentLevel ) );
            localOutputStringBuilder.Append( Indent( indentLevel ) + ( isCommand ? "" : OPS.K(177879) ) + ( localMethod.ReturnType == null ? OPS.K(181141) : this.GetTypeName( localMethod.ReturnType ) + OPS.K(45532) ) + localMethod.Name );

            string localTagString = string.Empty;
            string localIdentifier = string.Empty;
            string localPropertyDefinition = string.Empty;
            string localDirectionString = string.Empty;

            // Each argument adds to four accumulators. localTagString builds the parameter list of
            // direction, qualified type and name, and localIdentifier the argument names with a
            // suffix for object references. localPropertyDefinition gets a line per Out argument,
            // and localDirectionString a line per Out or InOut argument. localNumber is the
            // argument's zero-based position among all arguments, whatever its direction.
            int localNumber = 0;
            foreach ( ContentObjectMethodArgument localArgument in localMethod.Arguments )
            {
                string localArgumentDirectionString = string.Empty;
                string localArgumentName = ToCamelCase( localArgument.Name );
                bool localArgumentIsPrimitive = false;
                // A null RuntimeValueType here leaves the argument marked non-primitive; the Out
                // and InOut lines below read its Name directly and need it non-null.
                Type localType = localArgument.Type.RuntimeValueType;
                if ( localType != null )
                {
                    localArgumentIsPrimitive = localType.IsPrimitive;
                }

                // write declaration code
                if ( localTagString.Length > 0 )
                {
                    localTagString += OPS.K( 53059 );
                }

                // Separators go before every argument after the first, in both the parameter list
                // and the name list.
                if (localIdentifier.Length > 0)
                {
                    localIdentifier += OPS.K(53059);
                }

                // Only Out and InOut change the output; any other direction leaves the direction
                // prefix empty and adds no lines. Out also picks between two fixed fragments by
                // whether the runtime type is primitive. Example: argument a, then Out argument b
                // of runtime type System.String, gives b localNumber 1, so its line contains "1"
                // and "String".
                switch ( localArgument.Direction )
                {
                    case ContentObjectMethodArgumentDirection.Out:
                        localArgumentDirectionString = OPS.K( 181152 );
                        localPropertyDefinition += Indent( indentLevel + 1 ) + localArgumentName + OPS.K( 181161 ) + ( localArgumentIsPrimitive ? OPS.K( 169076 ) : OPS.K( 169963 ) ) + OPS.K( 177732 );
                        localDirectionString += Indent( indentLevel + 1 ) + localArgumentName + OPS.K( 181168 ) + localArgument.Type.RuntimeValueType.Name + OPS.K( 181177 ) + Convert.ToString( localNumber ) + OPS.K( 181190 );
                        break;
                    case ContentObjectMethodArgumentDirection.InOut:
                        localArgumentDirectionString = OPS.K(181197);
                        localDirectionString += Indent( indentLevel + 1 ) + localArgumentName + OPS.K( 181168 ) + localArgument.Type.RuntimeValueType.Name + OPS.K( 181177 ) + Convert.ToString( localNumber ) + OPS.K( 181190 );
                        break;
                }


                // The suffix fragment marks object reference arguments in the name list that the
                // body line receives.
                localIdentifier += localArgumentName + ( localArgument.Type is ObjectRefPropertyType ? OPS.K(181206) : "" );

                // GetArgumentTypeName gives a class identifier for object references, which
                // QualifyTypeName then resolves with the prefix. Other types keep their runtime
                // full name unless its last segment is a collected class name.
                localTagString += localArgumentDirectionString + this.QualifyTypeName( GetArgumentTypeName( localArgument.Type ), true ) + OPS.K( 45532 ) + localArgumentName;
                localNumber++;
            }

            // The trimmed parameter list is format argument 0; argument 1 is a fixed fragment for
            // commands and empty otherwise.
            localOutputStringBuilder.AppendFormat( OPS.K( 181259 ), localTagString.Trim(), isCommand ? OPS.K( 11878 ) : "" );

            if ( !isCommand )
            {
                string returnString = string.Empty;
                // returnString holds the return type name twice around a fixed fragment. It stays
                // empty for methods without a return type, which also suppresses the final body
                // line below.
                if ( localMethod.ReturnType != null )
                {
                    returnString = this.GetTypeName(localMethod.ReturnType) + OPS.K(181278) + this.GetTypeName(localMethod.ReturnType) + OPS.K(19077);
                }

                localOutputStringBuilder.Append(Indent(indentLevel) + OPS.K(171582));
                localOutputStringBuilder.Append(localPropertyDefinition);
                // The body order is Out definitions, then the line with the argument names, then
                // the line with the return part and method name, then the Out and InOut lines in
                // argument order.
                localOutputStringBuilder.Append(Indent(indentLevel + 1) + OPS.K(181301) + localIdentifier + OPS.K(181360));
                localOutputStringBuilder.Append(Indent(indentLevel + 1) + returnString + OPS.K(181367) + localMethod.Name + OPS.K(181384));
                localOutputStringBuilder.Append(localDirectionString);

                if ( returnString.Length > 0 )
                {
                    localOutputStringBuilder.Append( Indent( indentLevel + 1 ) + OPS.K( 181415 ) );
                }

                localOutputStringBuilder.Append( Indent( indentLevel ) + OPS.K( 171192 ) );
            }

            return localOutputStringBuilder.ToString();
        }

        /// <summary>
        /// Returns the name QualifyTypeName works from for an argument: the content class
        /// Identifier for an object reference, otherwise RuntimeValueType.FullName. A null type
        /// gives an empty string.
        /// </summary>
        private static string GetArgumentTypeName(ContentObjectPropertyType propertyType)
        {
            if ( propertyType == null )
                return string.Empty;

            ObjectRefPropertyType localObjectRefType = propertyType as ObjectRefPropertyType;
            if ( localObjectRefType == null )
                return propertyType.RuntimeValueType.FullName;

            return localObjectRefType.ContentClass.Identifier;
        }

        /// <summary>
        /// Four spaces per level: Indent(0) is empty and Indent(3) is twelve spaces. A negative
        /// level makes the string constructor throw ArgumentOutOfRangeException.
        /// </summary>
        private static string Indent(int num)
        {
            return new string( ' ', num * 4 );
        }

        /// <summary>
        /// Lowers only the first character using the current culture: "Speed" becomes "speed" and
        /// "X" becomes "x". An empty string makes Substring throw ArgumentOutOfRangeException, and
        /// null throws NullReferenceException.
        /// </summary>
        private static string ToCamelCase(string a)
        {
            if (a.Length == 1)
                return a.ToLower();

            return a.Substring(0, 1).ToLower() + a.Substring(1, a.Length - 1);
        }

        /// <summary>
        /// Mirror of ToCamelCase that upper-cases the first character: "speed" becomes "Speed". The
        /// rest is left as is, and empty or null input throws the same way.
        /// </summary>
        private static string ToPascalCase(string a)
        {
            if (a.Length == 1)
                return a.ToUpper();

            return a.Substring(0, 1).ToUpper() + a.Substring(1, a.Length - 1);
        }
        #endregion

        #region Fields

        public static string SharedValue;

        /// <summary>
        /// Bit mask tested as (Access &amp; 14) == 14 by the declaration, implementation and
        /// collection setter generators.
        /// </summary>
        private const int WriteAccessMask = 14;

        /// <summary>
        /// Static readonly and shared by all instances. Compile reads it for
        /// IncludeDebugInformation, and GenerateScriptHostBase and GenerateConstructor read it for
        /// their extra lines.
        /// </summary>
        private static readonly bool debugMode;

        /// <summary>
        /// Maps identifier to class for every class reachable from the registered types, filled by
        /// CollectContentClasses; QualifyTypeName and GenerateContentObjectType look names up here.
        /// </summary>
        private readonly Dictionary<string, ContentClass> contentClasses = new Dictionary<string, ContentClass>();
        /// <summary>
        /// Maps identifier to generated declaration text, with the same keys as contentClasses once
        /// GenerateCode's first loop finishes; QualifyTypeName also consults it.
        /// </summary>
        private readonly Dictionary<string, string> contentClassStrings = new Dictionary<string, string>();

        private readonly RuntimeContent runtimeContent;

        /// <summary>
        /// Set on the first GenerateCode call that has content and never cleared, which makes
        /// generation one-shot per instance.
        /// </summary>
        private bool generated;
        /// <summary>
        /// Starts empty, so ContentClassCode returns an empty string until generation finishes.
        /// </summary>
        private string contentClassCode = string.Empty;
        private CompilerResults compilerResults;

        // 'Tag' identifying the logger class
        private readonly string loggerClassName = OPS.K(181446);

        #endregion
    }

#pragma warning restore
}
