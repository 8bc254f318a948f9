// Compile-only stand-in for Actipro's text model (ActiproSoftware.Text and below): documents,
// snapshots and readers, classification types, tags, languages and project assemblies, with the
// members the script editor uses. Documents keep their text; lexing and IntelliPrompt are not rebuilt.
using System;
using System.Collections.Generic;
using System.Reflection;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Tagging;

namespace ActiproSoftware.Text
{
    /// <summary>How lines are ended when text is read.</summary>
    public enum LineTerminator
    {
        Newline,
        CarriageReturnNewline
    }

    /// <summary>A line and character position.</summary>
    public struct TextPosition
    {
        public TextPosition(int line, int character)
        {
            Line = line;
            Character = character;
        }

        public int Line { get; }

        public int Character { get; }
    }

    /// <summary>A range of a snapshot.</summary>
    public struct TextSnapshotRange
    {
        public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset)
        {
            Snapshot = snapshot;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public ITextSnapshot Snapshot { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }
    }

    /// <summary>A version of a document's text.</summary>
    public interface ITextSnapshot
    {
        string Text { get; }

        string GetText(LineTerminator lineTerminator);
    }

    /// <summary>Reads a snapshot token by token.</summary>
    public interface ITextSnapshotReader
    {
        int Offset { get; set; }

        IToken Token { get; }

        string TokenText { get; }

        bool GoToPreviousToken();
    }

    /// <summary>A kind of text that is highlighted in one style.</summary>
    public interface IClassificationType
    {
        string Key { get; }
    }

    /// <summary>A language of a document.</summary>
    public interface ISyntaxLanguage
    {
        string Key { get; }
    }

    /// <summary>A document's text and language.</summary>
    public interface ITextDocument
    {
        ITextSnapshot CurrentSnapshot { get; }

        bool SetText(string text);
    }

    /// <summary>A code document with a language.</summary>
    public interface ICodeDocument : ITextDocument
    {
        ISyntaxLanguage Language { get; set; }
    }

    /// <summary>A snapshot holding a text.</summary>
    internal sealed class TextSnapshot : ITextSnapshot
    {
        public TextSnapshot(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; }

        public string GetText(LineTerminator lineTerminator)
        {
            string normalized = Text.Replace("\r\n", "\n");
            return lineTerminator == LineTerminator.Newline ? normalized : normalized.Replace("\n", "\r\n");
        }
    }
}

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>A named classification type.</summary>
    public class ClassificationType : IClassificationType
    {
        public ClassificationType(string key)
        {
            Key = key;
        }

        public ClassificationType(string key, string description)
            : this(key)
        {
        }

        public string Key { get; }
    }

    /// <summary>The base of languages.</summary>
    public class SyntaxLanguage : ISyntaxLanguage, Utility.IServiceLocator
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public SyntaxLanguage(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public void RegisterService<T>(T service) where T : class
        {
            _services[typeof(T)] = service;
        }

        public T GetService<T>() where T : class => _services.TryGetValue(typeof(T), out object service) ? (T)service : null;
    }
}

namespace ActiproSoftware.Text.Utility
{
    /// <summary>Holds services by type.</summary>
    public interface IServiceLocator
    {
        void RegisterService<T>(T service) where T : class;

        T GetService<T>() where T : class;
    }
}

namespace ActiproSoftware.Text.Lexing
{
    /// <summary>A token of a language.</summary>
    public interface IToken
    {
        int Id { get; }

        string Key { get; }

        int StartOffset { get; }

        int Length { get; }
    }
}

namespace ActiproSoftware.Text.Tagging
{
    /// <summary>A tag attached to a range of text.</summary>
    public interface ITag
    {
    }

    /// <summary>A tag that classifies text.</summary>
    public interface IClassificationTag : ITag
    {
        IClassificationType ClassificationType { get; }
    }

    /// <summary>A tag shown as an indicator in the editor's margin.</summary>
    public interface IIndicatorTag : ITag
    {
    }

    /// <summary>A tag with its range.</summary>
    public class TagSnapshotRange<T> where T : ITag
    {
        public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag)
        {
            SnapshotRange = snapshotRange;
            Tag = tag;
        }

        public TextSnapshotRange SnapshotRange { get; }

        public T Tag { get; }
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>An indicator tag that also classifies its text.</summary>
    public abstract class IndicatorClassificationTagBase : IIndicatorTag, IClassificationTag
    {
        public abstract IClassificationType ClassificationType { get; }

        /// <summary>Supplies the quick info of the indicator.</summary>
        public object ContentProvider { get; set; }

        public abstract System.Windows.FrameworkElement CreateGlyph(Windows.Controls.SyntaxEditor.IEditorViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, System.Windows.Rect bounds);
    }

    /// <summary>Keeps the indicator tags of type T of a document.</summary>
    public abstract class IndicatorClassificationTaggerBase<T> where T : IndicatorClassificationTagBase
    {
        private readonly List<TagSnapshotRange<T>> _tags = new List<TagSnapshotRange<T>>();

        protected IndicatorClassificationTaggerBase(string key, IEnumerable<Ordering> orderings, ICodeDocument document, bool isForLanguage)
        {
            Key = key;
            Document = document;
        }

        public string Key { get; }

        public ICodeDocument Document { get; }

        public IList<TagSnapshotRange<T>> Tags => _tags;

        public void Add(TextSnapshotRange snapshotRange, T tag)
        {
            _tags.Add(new TagSnapshotRange<T>(snapshotRange, tag));
        }

        public void Clear()
        {
            _tags.Clear();
        }
    }

    /// <summary>Orders a tagger before or after another.</summary>
    public class Ordering
    {
        public Ordering(string key, OrderPlacement placement)
        {
            Key = key;
            Placement = placement;
        }

        public string Key { get; }

        public OrderPlacement Placement { get; }
    }

    /// <summary>Before or after.</summary>
    public enum OrderPlacement
    {
        Before,
        After
    }
}

namespace ActiproSoftware.Text.Searching
{
    /// <summary>Options of a search.</summary>
    public interface ISearchOptions
    {
        string FindText { get; set; }

        string ReplaceText { get; set; }
    }

    /// <summary>Options of a search.</summary>
    public class EditorSearchOptions : ISearchOptions
    {
        public string FindText { get; set; }

        public string ReplaceText { get; set; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    /// <summary>An assembly referenced by a project.</summary>
    public interface IProjectAssemblyReference
    {
        AssemblyName AssemblyName { get; }
    }

    /// <summary>The assemblies referenced by a project.</summary>
    public interface IProjectAssemblyReferenceCollection : IEnumerable<IProjectAssemblyReference>
    {
        IProjectAssemblyReference Add(Assembly assembly);

        IProjectAssemblyReference Add(string assemblyName);

        bool Remove(IProjectAssemblyReference reference);
    }

    /// <summary>The project whose code the editor completes.</summary>
    public interface IProjectAssembly
    {
        string Name { get; }

        IProjectAssemblyReferenceCollection AssemblyReferences { get; }
    }
}

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    using System.Linq;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Languages.DotNet.Reflection;

    /// <summary>The C# language.</summary>
    public class CSharpSyntaxLanguage : SyntaxLanguage
    {
        private readonly List<IProjectAssembly> _projectAssemblies = new List<IProjectAssembly>();

        public CSharpSyntaxLanguage()
            : base("C#")
        {
        }

        public void RegisterProjectAssembly(IProjectAssembly projectAssembly)
        {
            _projectAssemblies.Add(projectAssembly);
        }
    }

    /// <summary>A C# project and its referenced assemblies.</summary>
    public class CSharpProjectAssembly : IProjectAssembly
    {
        public CSharpProjectAssembly(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IProjectAssemblyReferenceCollection AssemblyReferences { get; } = new ReferenceCollection();

        private sealed class Reference : IProjectAssemblyReference
        {
            public Reference(AssemblyName name)
            {
                AssemblyName = name;
            }

            public AssemblyName AssemblyName { get; }
        }

        private sealed class ReferenceCollection : List<IProjectAssemblyReference>, IProjectAssemblyReferenceCollection
        {
            public IProjectAssemblyReference Add(Assembly assembly)
            {
                var reference = new Reference(assembly.GetName());
                base.Add(reference);
                return reference;
            }

            public IProjectAssemblyReference Add(string assemblyName)
            {
                var reference = new Reference(new AssemblyName(assemblyName));
                base.Add(reference);
                return reference;
            }

            public new bool Remove(IProjectAssemblyReference reference) => base.Remove(reference);
        }
    }
}
