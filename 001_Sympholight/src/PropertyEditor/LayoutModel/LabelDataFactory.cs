/*
 * Supplies property-grid entries for a selected fixture label, so its text, font, styling,
 * colours, alignment and comment can be edited. GetProperties unwraps the label and pairs each
 * editable value with a change-capable accessor. Text, font size, alignments and comment are bound
 * to the label itself, while font family, style flags and colours go through a
 * PatchLabelProxyObject built around the same label. Every accessor gets the same command manager
 * and focus delegate that the factory received at construction.
 */
namespace Sympholight.PropertyEditor.LayoutModel
{
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
    using Torverex.Base.Data.Arrangement;
    using Torverex.Contracts.Internal.EventArgs;
    using Torverex.Devices.Arrangement;
    using Sympholight.Commands;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    /// <summary>
    /// Grid data factory limited to one selection type; the grid gets null for anything it cannot
    /// describe.
    /// </summary>
    public class LabelDataFactory : SpecificTypeDataFactory
    {
        /// <summary>
        /// Handed unchanged to every accessor created by GetProperties.
        /// </summary>
        readonly ICommandManager undoRedoManager;
        /// <summary>
        /// Focus callback, also passed to every accessor alongside the command manager.
        /// </summary>
        private readonly CommandManager.FocusDelegate focus;

        public LabelDataFactory(ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            this.undoRedoManager = undoRedoManager;
            this.focus = focus;
        }

        /// <summary>
        /// Only FixtureSelectionObjectLabel is reported, matching the type test at the start of
        /// GetProperties.
        /// </summary>
        public override IEnumerable<Type> GetViableTypes()
        {
            return new [] { typeof(FixtureSelectionObjectLabel) };
        }

        /// <summary>
        /// Returns null both for a value of another type and for a label wrapper whose Label is
        /// null, so callers must handle null rather than an empty list.
        /// </summary>
        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            if (value is not FixtureSelectionObjectLabel labelAccessor)
            {
                return null;
            }

            // The wrapper only carries the label; all accessors below target the label or a proxy
            // of it, never the wrapper.
            var label = labelAccessor.Label;

            if (label != null)
            {
                // One proxy per call, shared by the seven accessors for font family, bold, italic,
                // underline, strikeout and the two colours.
                var dynamicProxy = new PatchLabelProxyObject(label);

                var properties = new List<IPropertyDataAccessor>();

                // Each accessor takes the target object, an expression naming the property, a
                // callback that attaches the accessor's handler to the matching change event, the
                // category, the shown name, the command manager, the focus delegate and a
                // description.
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<LayoutLabel, string>(label,
                    (Expression<Func<LayoutLabel, string>>)(l => l.Text),
                    eh => label.TextChanged += eh,
                    "General",
                    "Text", this.undoRedoManager, this.focus, "The text of the label."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<LayoutLabel, double>(label,
                    (Expression<Func<LayoutLabel, double>>)(l => l.FontSize),
                    eh => label.FontSizeChanged += eh,
                    "General",
                    "Font Size", this.undoRedoManager, this.focus, "The size of the font."));
                // From here the target is the proxy, so both reads and change events come from the
                // proxy and not from the label.
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<PatchLabelProxyObject, System.Windows.Media.FontFamily>(dynamicProxy,
                    (Expression<Func<PatchLabelProxyObject, System.Windows.Media.FontFamily>>)(i => i.Font),
                    eh => dynamicProxy.FontChanged += eh,
                    "General",
                    "Font", this.undoRedoManager, this.focus, "The name of the font to use of the label."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<PatchLabelProxyObject, bool>(dynamicProxy,
                    (Expression<Func<PatchLabelProxyObject, bool>>)(i => i.Bold),
                    eh => dynamicProxy.BoldChanged += eh,
                    "General",
                    "Bold", this.undoRedoManager, this.focus, "Whether the label is to be shown with bold pen stroke."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<PatchLabelProxyObject, bool>(dynamicProxy,
                    (Expression<Func<PatchLabelProxyObject, bool>>)(i => i.Italic),
                    eh => dynamicProxy.ItalicChanged += eh,
                    "General",
                    "Italic", this.undoRedoManager, this.focus, "Whether the label is to be shown italicized."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<PatchLabelProxyObject, bool>(dynamicProxy,
                    (Expression<Func<PatchLabelProxyObject, bool>>)(i => i.Underline),
                    eh => dynamicProxy.UnderlineChanged += eh,
                    "General",
                    "Underline", this.undoRedoManager, this.focus, "Whether the label is to be shown underlined."));
                // The grid shows this as "Strikethrough" although the proxy member and event are
                // named Strikeout.
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<PatchLabelProxyObject, bool>(dynamicProxy,
                    (Expression<Func<PatchLabelProxyObject, bool>>)(i => i.Strikeout),
                    eh => dynamicProxy.StrikeoutChanged += eh,
                    "General",
                    "Strikethrough", this.undoRedoManager, this.focus, "Whether the label is to be shown with strike-through line."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<PatchLabelProxyObject, System.Windows.Media.Color>(dynamicProxy,
                    (Expression<Func<PatchLabelProxyObject, System.Windows.Media.Color>>)(i => i.BackgroundColor),
                    eh => dynamicProxy.BackgroundColorChanged += eh,
                    "General",
                    "Background color", this.undoRedoManager, this.focus, "The background color of the label."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<PatchLabelProxyObject, System.Windows.Media.Color>(dynamicProxy,
                    (Expression<Func<PatchLabelProxyObject, System.Windows.Media.Color>>)(i => i.ForegroundColor),
                    eh => dynamicProxy.ForegroundColorChanged += eh,
                    "General",
                    "Foreground color", this.undoRedoManager, this.focus, "The foreground color of the label."));
                // The target switches back to the label for both alignments and the comment.
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<LayoutLabel, HorizontalAlignment>(label,
                    (Expression<Func<LayoutLabel, HorizontalAlignment>>)(l => l.HorizontalAlignment),
                    eh => label.HorizontalAlignmentChanged += eh,
                    "General",
                    "H Alignment", this.undoRedoManager, this.focus, "Horizontal alignment of the label."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<LayoutLabel, VerticalAlignment>(label,
                    (Expression<Func<LayoutLabel, VerticalAlignment>>)(l => l.VerticalAlignment),
                    eh => label.VerticalAlignmentChanged += eh,
                    "General",
                    "V Alignment", this.undoRedoManager, this.focus,"Vertical alignment of the label."));
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor<LayoutLabel, string>(label,
                    (Expression<Func<LayoutLabel, string>>)(l => l.Comment),
                    eh => label.CommentChanged += eh,
                    "General",
                    "Comment", this.undoRedoManager, this.focus, "Additional comment explaining the context of this label."));

                // List order is the order of the Add calls above, eleven entries in all.
                return properties;
            }
            

            return null;
        }
    }
}
