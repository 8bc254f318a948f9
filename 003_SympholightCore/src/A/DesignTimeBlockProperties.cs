/*
 * Defines the design-time property types for blocks, one class per value type: BitArray, bool,
 * byte, char, DateTime and content objects. Most of them only pass the descriptor, the block and
 * the starting value on to the generic base. The content-object property also turns persisted text
 * into a content object, checks that object against the descriptor's content class, and keeps a
 * reference on whichever object it currently holds.
 */
namespace A
{
    using System;
    using System.Collections;
    using Torverex.Content.Model;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Persistence;

    internal sealed class BitArrayDesignTimeBlockProperty : SympholightCore.Workflow.Model.DesignTimeBlockProperty<BitArray>
    {
        public BitArrayDesignTimeBlockProperty(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<BitArray, BitArray> descriptor,
            SympholightCore.Workflow.Model.IDesignTimeBlock block,
            BitArray value)
            : base(descriptor, block, value)
        {
        }
    }

    internal sealed class BooleanDesignTimeBlockProperty : SympholightCore.Workflow.Model.DesignTimeBlockProperty<bool>
    {
        public BooleanDesignTimeBlockProperty(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<bool, bool> descriptor,
            SympholightCore.Workflow.Model.IDesignTimeBlock block,
            bool value)
            : base(descriptor, block, value)
        {
        }
    }

    internal sealed class ByteDesignTimeBlockProperty : SympholightCore.Workflow.Model.DesignTimeBlockProperty<Byte>
    {
        public ByteDesignTimeBlockProperty(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<Byte, Byte> descriptor,
            SympholightCore.Workflow.Model.IDesignTimeBlock block,
            Byte value)
            : base(descriptor, block, value)
        {
        }
    }

    internal sealed class CharDesignTimeBlockProperty : SympholightCore.Workflow.Model.DesignTimeBlockProperty<char>
    {
        public CharDesignTimeBlockProperty(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<char, char> descriptor,
            SympholightCore.Workflow.Model.IDesignTimeBlock block,
            char value)
            : base(descriptor, block, value)
        {
        }
    }

    /// <summary>
    /// Unlike the other classes here, it accepts a value only if it passes both parsing and a
    /// content-class check.
    /// </summary>
    internal sealed class ContentObjectDesignTimeBlockProperty : DesignTimeBlockProperty<DesignTimeContentObject>,
        IContentObjectDesignTimeBlockProperty
        
    {
        /// <summary>
        /// Kept as the typed descriptor so that OnAssignPersistentValue can read Type.ContentClass.
        /// </summary>
        private readonly SympholightCore.Workflow.Model.Descriptors.ContentObjectBlockPropertyDescriptor contentDescriptor;

        /// <summary>
        /// Stored as given and returned unchanged by DesignTimeContent.
        /// </summary>
        private readonly DesignTimeContent designTimeContent;
        
        public ContentObjectDesignTimeBlockProperty(DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.Descriptors.ContentObjectBlockPropertyDescriptor contentDescriptor, SympholightCore.Workflow.Model.IDesignTimeBlock block) :
            base(contentDescriptor, block, (DesignTimeContentObject)null)
            
        {
            this.designTimeContent = designTimeContent;
            this.contentDescriptor = contentDescriptor;
        }

        public DesignTimeContent DesignTimeContent
        {
            get { return this.designTimeContent; }
            
        }

        /// <summary>
        /// Called when [assign persistent value].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        protected override bool OnAssignPersistentValue(SympholightCore.Workflow.Persistence.IPersistentWorkflowProperty source)
        {
            DesignTimeContentObject value;
            // Both steps must pass, and the class check runs only if parsing succeeds. If the
            // descriptor's ContentClass is null, any parsed object is accepted. Otherwise the
            // parsed object's class must be that class or a kind of it. For example, a required
            // class of null accepts anything that parses. The double cast throws at runtime if
            // CurrentDataType does not implement the design-time interface for content objects.
            bool success = ((IDesignTimeBlockDataType<DesignTimeContentObject>)(object)this.CurrentDataType).ParseTextValueForDesignTime(source.Value, null, out value) && (this.contentDescriptor.Type.ContentClass == null || value.Type.ContentClass.IsKindOf(this.contentDescriptor.Type.ContentClass));
            // On failure, Value keeps its previous content and the method returns false.
            if (success)
            {
                this.Value = value;
            }

            return success;
        }

        /// <summary>
        /// Called when [value changing].
        /// </summary>
        protected override void OnValueChanging()
        {
            // Releases the reference on the outgoing object before it is replaced. This pairs with
            // AddReference in OnValueChanged, so each object holds one reference for as long as
            // this property holds it.
            DesignTimeContentObject content = this.Value;
            // A null value, such as the initial one, has no reference to release.
            if (content != null)
            {
                content.Release();
            }
        }

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        protected override void OnValueChanged()
        {
            // Takes a reference on the newly assigned object, and skips the step when the new
            // value is null.
            DesignTimeContentObject content = this.Value;
            if (content != null)
            {
                content.AddReference();
            }
        }
    }

    internal sealed class DateTimeDesignTimeBlockProperty : SympholightCore.Workflow.Model.DesignTimeBlockProperty<DateTime>
    {
        public DateTimeDesignTimeBlockProperty(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<DateTime, DateTime> descriptor,
            SympholightCore.Workflow.Model.IDesignTimeBlock block,
            DateTime value)
            : base(descriptor, block, value)
        {
        }
    }

    /// <summary>
    /// Takes the same descriptor, block and value types as DateTimeDesignTimeBlockProperty and adds
    /// nothing to the base, so the two differ only in their type.
    /// </summary>
    internal sealed class AlternateDateTimeDesignTimeBlockProperty : SympholightCore.Workflow.Model.DesignTimeBlockProperty<DateTime>
    {
        public AlternateDateTimeDesignTimeBlockProperty(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<DateTime, DateTime> descriptor,
            SympholightCore.Workflow.Model.IDesignTimeBlock block,
            DateTime value)
            : base(descriptor, block, value)
        {
        }
    }
}
