/*
 * Wraps a design-time content object so it can be listed as a choice. ToString gives "None" when
 * no object is held, and otherwise a display name that falls back from the identifier property, to
 * the type name, to a resource string.
 */
namespace Torverex.Content.ActionPad.Controls.Data
{
    using Torverex.Content.Model;
    using Symphonica.Core;

    public class ApActionObject
    {
        readonly DesignTimeContentObject _object;

        /// <summary>
        /// Each fallback step applies only when the previous result is null or empty.
        /// </summary>
        private string Name
        {
            get
            {
                if (Spec == null)
                {
                    return "";
                }
                var name = Spec.GetPropertyValue<string, string>(BaseContentClass.PropertyIdentifier);
                if (string.IsNullOrEmpty(name))
                {
                    name = Spec.Type.Name;
                }
                if (string.IsNullOrEmpty(name))
                {
                    name = Res.ActionName;
                }
                return name;
            }
        }

        public DesignTimeContentObject Spec
        {
            get { return _object; }
        }

        public ApActionObject(DesignTimeContentObject spec)
        {
            _object = spec;
        }

        public override string ToString()
        {
            if(Spec == null)
                return @"None";
            return Name;
        }
    }
}
