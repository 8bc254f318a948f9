/*
 * Shows a bit-array block property in the property editor as editable text. The getter turns the
 * stored BitArray into text through the shared serializer. The setter parses edited text back into
 * an array, starting from the current one, and stores the result through the base accessor.
 */
using System;
using System.Collections;
using System.ComponentModel;

using SympholightCore.Workflow.Model;
using Sympholight.Commands;

using Torverex.Base.Data.Serialization;

namespace Sympholight.PropertyEditor.WorkflowModel.DataAccessors {
    public class BitArrayBlockPropertyDataAccessor : BlockPropertyDataAccessor {

        public BitArrayBlockPropertyDataAccessor(IDesignTimeBlockProperty targetProperty, ICommandManager undoRedoManager,
                                                 CommandManager.FocusDelegate focus, BlockPropertyDisplayNameMode valueDisplayName,
                                                 string category = null,
                                                 TypeConverter converter = null, string individualDisplayName = null) 
            : base(targetProperty, undoRedoManager, focus, valueDisplayName, category, converter, individualDisplayName) {
        }

        /// <summary>
        /// Reports string because the editor works on the text form, not on the BitArray itself.
        /// </summary>
        public override Type ValueType {
            get {
                return typeof(string);
            }
        }

        protected override object ValueInternal {
            get {
                var ba = base.ValueInternal as BitArray;

                // A missing or non-BitArray stored value is shown as null rather than as text.
                if (ba != null) {
                    return BitArraySerializer.Instance.GetTextValue(ba);
                }

                return null;
            }
            set {
                var ba = base.ValueInternal as BitArray;

                // The current array goes in and the parsed result comes back through the same
                // variable; a non-string value reaches the parser as null.
                BitArraySerializer.Instance.ParseTextValue(value as string, global::A.OF.IQ(60539) != 0, ba, out ba);

                base.ValueInternal = ba;
            }
        }
    }
}
