using Sympholight.EffectTemplateLibrary.DataModel;

namespace Sympholight.EffectTemplateLibrary.ViewModel
{
    /// <summary>
    /// An effect template as the effect template library lists it and drags it onto the timeline;
    /// templates the user made are editable, the built-in ones are not.
    /// </summary>
    internal sealed class EffectTemplateView : EffectViewBase
    {
        public EffectTemplateView(EffectTemplate template, bool isEditable)
            : base(template.TemplateData.Name)
        {
            Template = template;
            IsEditable = isEditable;
        }

        public EffectTemplate Template { get; }

        public bool IsEditable { get; }
    }
}
