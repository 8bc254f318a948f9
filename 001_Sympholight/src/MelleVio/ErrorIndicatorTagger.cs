using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging.Implementation;

namespace MelleVio
{
    /// <summary>
    /// Keeps the <see cref="ErrorIndicatorTag"/>s of a script editor's document.
    /// </summary>
    public class ErrorIndicatorTagger : IndicatorClassificationTaggerBase<ErrorIndicatorTag>
    {
        public ErrorIndicatorTagger(ICodeDocument document) : base(nameof(ErrorIndicatorTagger), null, document, true)
        {
        }
    }
}
