/*
 * Hooks for design-time changes. U sees a property value by ref and returns a bool, and the other
 * members react to interchangeable-input type and content changes.
 */
namespace A
{
    using SympholightCore.Workflow.Model;

    internal interface WLX
    {
        bool U(IDesignTimeBlockProperty property, ref object value);

        void P(IDesignTimeBlockProperty property);

        void D(IDesignTimeInterchangeableInput input, InterchangeableInputType inputType);

        void F(IDesignTimeInterchangeableInput input, IInterchangeableInputContent content);
    }
}
