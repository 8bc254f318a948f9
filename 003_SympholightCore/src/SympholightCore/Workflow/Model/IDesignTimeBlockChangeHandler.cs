namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Lets a block's properties and inputs tell the block that they are changing or changed.
    /// </summary>
    public interface IDesignTimeBlockChangeHandler
    {
        bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue);
        void OnPropertyChanged(IDesignTimeBlockProperty property);
        void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, InterchangeableInputType newValue);
        void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent);
    }
}
