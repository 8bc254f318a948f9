/*
 * Creates ImageControl objects for the image content type and exposes one shared factory through
 * Instance. Each CreateInstance call builds a new control bound to the given owner, id and
 * design-time object.
 */
using Torverex.Content.ActionPad;
using SympholightCore.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using System;

namespace Torverex.Content.ActionPad.Controls
{
    internal class ImageControlFactory: ContentObjectFactory
    {
        public ImageControlFactory() : base(ApImage.Type)
        {

        }

        public static ImageControlFactory Instance = new ImageControlFactory();

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new ImageControl(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }
    }
}
