namespace Torverex.Content.Model
{
    /// <summary>
    /// Initializes the new objects of a content class and of the classes derived from it.
    /// </summary>
    public class ClassBasedDesignTimeContentObjectInitializer : DesignTimeContentObjectInitializer
    {
        private readonly ContentClass _contentClass;

        public ClassBasedDesignTimeContentObjectInitializer(ContentClass contentClass)
        {
            _contentClass = contentClass;
        }

        public override bool AppliesTo(DesignTimeContentObject contentObject)
        {
            return contentObject.Type.ContentClass.IsKindOf(_contentClass);
        }
    }
}
