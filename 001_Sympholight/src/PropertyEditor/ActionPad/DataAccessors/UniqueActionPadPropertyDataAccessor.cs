namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using Sympholight.Commands;
    using Torverex.Content.Model;


    /// <summary>
    /// The identifier of an ActionPad control: a new identifier that another object or a reserved
    /// name already has gets the first free number appended, so identifiers stay unique.
    /// </summary>
    public class UniqueActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        public UniqueActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
        }


        public override object Value
        {
            get { return base.Value; }
            set
            {
                var identifier = value as string;
                if (string.IsNullOrEmpty(identifier) || identifier == (string)this.Property.Value)
                {
                    return;
                }

                DesignTimeContentObject owner = this.Property.OwnerObject;
                base.Value = owner.Owner.GetUniqueIdentifier(owner.Type, identifier);
            }
        }
    }
}
