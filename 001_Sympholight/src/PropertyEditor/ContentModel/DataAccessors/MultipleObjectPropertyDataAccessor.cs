/*
 * Edits one property across several selected objects at once through the merged base accessor.
 * Each write is wrapped in a single undo/redo transaction.
 */
namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  using System;
  using System.Collections.Generic;
  using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
  using Sympholight.Commands;
  using log4net;

  public class MultipleObjectPropertyDataAccessor : MergedPropertyDataAccessor
  {
    private readonly ICommandManager undoRedoManager;


    public MultipleObjectPropertyDataAccessor(IList<IPropertyDataAccessor> propertyDataAccessors, ICommandManager undoRedoManager) :
      base(propertyDataAccessors)
    {
      this.undoRedoManager = undoRedoManager;
    }

    public MultipleObjectPropertyDataAccessor(IPropertyDataAccessor parent, IList<IPropertyDataAccessor> propertyDataAccessors, ICommandManager undoRedoManager) :
      base(parent, propertyDataAccessors)
    {
      this.undoRedoManager = undoRedoManager;
    }

    protected override object ValueInternal
    {
      get
      {
        return base.ValueInternal;
      }
      set
      {
        try
        {
          // Changes made to every object while the transaction is open are grouped under the "Set
          // Property" transaction.
          using (this.undoRedoManager.CreateTransaction("Set Property", "Property Update"))
          {
            base.ValueInternal = value;
          }
        }
        catch (Exception e)
        {
          // Exceptions from opening the transaction, or from the write itself, are logged and
          // swallowed. The grid sees no error, and the change may be partly applied or not applied
          // at all.
          LogManager.GetLogger("/Sympholight/Error").Error("Undo/Redo transaction was not correctly created while trying to changing several properties at once", e);
        }
      }
    }
  }
}
