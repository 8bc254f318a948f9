/*
 * Builds property grid entries for a layout image reached through a FixtureSelectionObjectImage.
 * GetProperties takes the image out of that wrapper and returns three accessors: the image source
 * through a PatchImageProxyObject, and Text and Comment directly on the image. Each accessor gets
 * a getter expression, a hook onto the matching change event, and the undo manager and focus
 * delegate held by the factory.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Sympholight.PropertyEditor.LayoutModel
{
    public class ImageDataFactory : SpecificTypeDataFactory
    {
        #region Fields (2) 

        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate focus;

        #endregion Fields 

        #region Constructors (1) 

        public ImageDataFactory(ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            _undoRedoManager = undoRedoManager;
            this.focus = focus;
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (2) 

        public override IEnumerable<Type> GetViableTypes()
        {
            // The registered type is the selection wrapper, not LayoutImage itself.
            return new[] { typeof(FixtureSelectionObjectImage) };
        }

        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            // A value that is not the wrapper and a wrapper with a null Image both end up
            // returning null.
            LayoutImage image = (value as FixtureSelectionObjectImage)?.Image;
            if (image != null)
            {
                // A fresh proxy is made on each call; the ImageSource accessor reads it and
                // listens to its event instead of the image's.
                PatchImageProxyObject patchImage = new PatchImageProxyObject(image);

                List<IPropertyDataAccessor> properties = new List<IPropertyDataAccessor>();
                // Here the fifth argument is a plain unlocalized name, and the sixth is a
                // localized PNG file filter where Text and Comment pass a localized display name.
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor
                    <PatchImageProxyObject, FilePath>(patchImage,
                    s => s.ImageSource,
                    h => patchImage.ImageSourceChanged += h, "ImageSource", "Files (*.png)|*.png".Localize(), _undoRedoManager, focus));

                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor
                    <LayoutImage, string>(image,
                    s => s.Text,
                    h => image.TextChanged += h, "Text".Localize(), "Text".Localize(), _undoRedoManager, focus));
                // Comment follows the same pattern as Text, with its own getter and CommentChanged
                // subscription.
                properties.Add(new ValueChangeCapablePropertyDescriptorDataAccessor
                    <LayoutImage, string>(image,
                    s => s.Comment,
                    h => image.CommentChanged += h, "Comment".Localize(),
                    "Comment".Localize(), _undoRedoManager, focus));
                return properties;
            }
            return null;
        }

        #endregion Methods 
    }
}
