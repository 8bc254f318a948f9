using Torverex.Scripting.Compatibility;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a colour gradient.
    /// </summary>
    public class ProPhotoGradientPropertyDescriptor : ContentObjectPropertyDescriptor<ProPhotoGradient, ProPhotoGradient>
    {
        public ProPhotoGradientPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, ProPhotoGradient initialValue, string description, string category = null)
            : base(identifier, displayName, access, ProPhotoGradientProperty.Type, initialValue, description, category)
        {
        }
    }
}
