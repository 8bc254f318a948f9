namespace Sympholight.EffectTemplateLibrary.ViewModel
{
    /// <summary>
    /// Base of the effect views listed in the effect template library; views are ordered by their
    /// name (see EffectViewNameComparer).
    /// </summary>
    internal abstract class EffectViewBase
    {
        protected EffectViewBase(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
