using System.CodeDom.Compiler;
using A;

namespace SympholightCore.Web.MainPage
{
    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class MainPageContent : TextTemplateBase
    {
        public string Title;
        public string Content;

        public virtual string TransformText()
        {
            Write(EHC.H(269732));
            Write(this.ToStringHelper.ToStringWithCulture(Title));
            Write(EHC.H(269833));
            Write(this.ToStringHelper.ToStringWithCulture(Content));
            Write(EHC.H(269904));
            return this.GenerationEnvironment.ToString();
        }
    }
}
