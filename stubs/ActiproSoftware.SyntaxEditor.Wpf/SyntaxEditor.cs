// Compile-only stand-in for Actipro's syntax editor (ActiproSoftware.Windows.Controls.SyntaxEditor
// and below): the editor control, its document, views and selection, commands, highlighting
// styles, IntelliPrompt providers and the search panel. The document keeps its text; drawing,
// lexing and IntelliPrompt are not rebuilt.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Searching;
using ActiproSoftware.Text.Tagging.Implementation;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives")]

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>A code editor.</summary>
    public class SyntaxEditor : Control
    {
        private readonly EditorView _view;

        public SyntaxEditor()
        {
            Document = new EditorDocument(this);
            _view = new EditorView(this);
        }

        public IEditorDocument Document { get; }

        public IEditorView ActiveView => _view;

        /// <summary>Raised when the document's text changed.</summary>
        public event EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChanged;

        public IEditorView GetView(EditorViewPlacement placement) => _view;

        internal void OnTextChanged()
        {
            DocumentTextChanged?.Invoke(this, new EditorSnapshotChangedEventArgs());
        }
    }

    /// <summary>Where a view of a split editor is.</summary>
    public enum EditorViewPlacement
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>Which panel the search view shows.</summary>
    public enum EditorSearchMode
    {
        Standard,
        Replace
    }

    /// <summary>Tells of a change of the editor's text.</summary>
    public class EditorSnapshotChangedEventArgs : EventArgs
    {
    }

    /// <summary>The editor's document.</summary>
    public interface IEditorDocument : ICodeDocument
    {
        IndicatorManager IndicatorManager { get; }
    }

    /// <summary>A line of a view.</summary>
    public interface IEditorViewLine
    {
        int StartOffset { get; }
    }

    /// <summary>The selection of a view.</summary>
    public interface ITextViewSelection
    {
        int Length { get; }

        int FirstOffset { get; }

        int LastOffset { get; }

        TextPosition StartPosition { get; set; }

        TextSnapshotRange SnapshotRange { get; }

        void SelectToLineEnd();
    }

    /// <summary>A view of the editor's document.</summary>
    public interface IEditorView
    {
        ITextViewSelection Selection { get; }

        string SelectedText { get; }

        ITextSnapshotReader GetReader();

        void CutToClipboard();

        void CopyToClipboard();

        void PasteFromClipboard();

        void Focus();
    }

    /// <summary>The indicator taggers of a document.</summary>
    public class IndicatorManager
    {
        private readonly Dictionary<Type, List<object>> _tags = new Dictionary<Type, List<object>>();

        public void Add<TTagger, TTag>(TextSnapshotRange snapshotRange, TTag tag) where TTag : IndicatorClassificationTagBase
        {
            if (!_tags.TryGetValue(typeof(TTagger), out List<object> tags))
            {
                _tags[typeof(TTagger)] = tags = new List<object>();
            }
            tags.Add(tag);
        }

        public void Clear<TTagger, TTag>() where TTag : IndicatorClassificationTagBase
        {
            _tags.Remove(typeof(TTagger));
        }
    }

    /// <summary>The editor's commands.</summary>
    public static class EditorCommands
    {
        public static readonly RoutedCommand RequestIntelliPromptAutoComplete = new RoutedCommand(nameof(RequestIntelliPromptAutoComplete), typeof(EditorCommands));
    }

    internal sealed class EditorDocument : IEditorDocument
    {
        private readonly SyntaxEditor _editor;

        public EditorDocument(SyntaxEditor editor)
        {
            _editor = editor;
        }

        public ITextSnapshot CurrentSnapshot { get; private set; } = new TextSnapshotImpl(string.Empty);

        public ISyntaxLanguage Language { get; set; }

        public IndicatorManager IndicatorManager { get; } = new IndicatorManager();

        public bool SetText(string text)
        {
            CurrentSnapshot = new TextSnapshotImpl(text);
            _editor.OnTextChanged();
            return true;
        }

        private sealed class TextSnapshotImpl : ITextSnapshot
        {
            public TextSnapshotImpl(string text)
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

    internal sealed class EditorView : IEditorView, ITextViewSelection, ITextSnapshotReader
    {
        private readonly SyntaxEditor _editor;

        public EditorView(SyntaxEditor editor)
        {
            _editor = editor;
        }

        public ITextViewSelection Selection => this;

        public string SelectedText => string.Empty;

        public int Length => 0;

        public int FirstOffset => Offset;

        public int LastOffset => Offset;

        public TextPosition StartPosition { get; set; }

        public TextSnapshotRange SnapshotRange => new TextSnapshotRange(_editor.Document.CurrentSnapshot, Offset, Offset);

        public int Offset { get; set; }

        public IToken Token => null;

        public string TokenText => null;

        public bool GoToPreviousToken() => false;

        public ITextSnapshotReader GetReader() => this;

        public void SelectToLineEnd()
        {
        }

        public void CutToClipboard()
        {
        }

        public void CopyToClipboard()
        {
        }

        public void PasteFromClipboard()
        {
        }

        public void Focus()
        {
            _editor.Focus();
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    /// <summary>How a classification type is drawn.</summary>
    public interface IHighlightingStyle
    {
        Brush Foreground { get; }

        Brush Background { get; }
    }

    /// <summary>The highlighting styles of the classification types, shared by all editors.</summary>
    public class AmbientHighlightingStyleRegistry
    {
        private readonly Dictionary<string, IHighlightingStyle> _styles = new Dictionary<string, IHighlightingStyle>();
        private readonly Dictionary<string, IClassificationType> _types = new Dictionary<string, IClassificationType>();

        public static AmbientHighlightingStyleRegistry Instance { get; } = new AmbientHighlightingStyleRegistry();

        /// <summary>The classification types that have a style.</summary>
        public IEnumerable<IClassificationType> ClassificationTypes => new List<IClassificationType>(_types.Values);

        /// <summary>The style of a classification type; null when it has none.</summary>
        public IHighlightingStyle this[IClassificationType classificationType]
        {
            get
            {
                IHighlightingStyle style;
                return _styles.TryGetValue(classificationType.Key, out style) ? style : null;
            }
        }

        public void Register(IClassificationType classificationType, IHighlightingStyle style)
        {
            _styles[classificationType.Key] = style;
            _types[classificationType.Key] = classificationType;
        }

        public void Unregister(IClassificationType classificationType)
        {
            _styles.Remove(classificationType.Key);
            _types.Remove(classificationType.Key);
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
    /// <summary>A highlighting style.</summary>
    public class HighlightingStyle : IHighlightingStyle
    {
        public HighlightingStyle()
        {
        }

        public HighlightingStyle(Brush foreground)
        {
            Foreground = foreground;
        }

        public Brush Foreground { get; set; }

        public Brush Background { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>Shows the quick info of indicators.</summary>
    public class IndicatorQuickInfoProvider
    {
    }

    /// <summary>Plain text shown as quick info.</summary>
    public class PlainTextContentProvider
    {
        public PlainTextContentProvider(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives
{
    /// <summary>The find and replace panel of an editor.</summary>
    public class EditorSearchView : Control
    {
        public SyntaxEditor SyntaxEditor { get; set; }

        public EditorSearchMode Mode { get; set; }

        public ISearchOptions SearchOptions { get; } = new EditorSearchOptions();

        public void FocusFindWhatTextBox()
        {
            Focus();
        }
    }
}
