/*
 * Migrates a persistent content model from version 4 to 5 in place, walking every content object
 * once and choosing a fix by its type string. Sliders missing a thumb image get one, plus default
 * track settings. Buttons get their old shape key renamed, the old show information type string is
 * moved to the current type, and running text sizes become their reciprocal. Only the slider fix
 * reaches outside the model, through the media manager given to the constructor, which
 * GetReplacementImage uses to find or import a default thumb image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Content.ActionPad.Resources.html;
using Torverex.Content.MediaLibrary;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.OldRenderEngine.Effects;
using Torverex.Content.Model.IntensityEffects.Effects;
using ShowInformation = Torverex.Content.Model.ShowInformation;

namespace SympholightCore.InternalDependencies.PersistentModelUpdate
{
    internal sealed class ContentModelUpdaterV4 : IPersistentModelUpdater
    {
        #region Ctors

        /// <summary>
        /// The media manager is only used when a slider needs a replacement thumb image.
        /// </summary>
        public ContentModelUpdaterV4(MediaManager mediaManager)
        {
            m_MediaManager = mediaManager;
        }

        #endregion

        #region IPersistentModelUpdater members

        public Type GetPersistentModelType()
        {
            return typeof (PersistentContentModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Only version 4 models are accepted, and the result is labelled version 5.
            var versions = new List<int> {4};
            return versions.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var persistentContentModel = previousModel as PersistentContentModel;
            if (persistentContentModel == null || previousModel.Version != 4)
            {
                return previousModel;
            }

            persistentContentModel.Version = 5;

            // Upgrade ActionPad ApSlider
            for (var i = 0; i < persistentContentModel.ContentObjects.Count; ++i)
            {
                var contentObject = persistentContentModel.ContentObjects[i];
                if (contentObject.Type == ApSlider.Type.Identifier)
                {
                    for (var j = 0; j < contentObject.Properties.Count; ++j)
                    {
                        var property = contentObject.Properties[j];
                        if (property.Name == ApSlider.PropertyThumbImage.Identifier)
                        {
                            // Repair missing references to ApSlider images.
                            if (string.IsNullOrEmpty(property.Value))
                            {
                                var image = GetReplacementImage();
                                if (image != null)
                                {
                                    // The image is referenced by its id in string form.
                                    property.Value = image.Id.ToString();

                                    // Add default properties
                                    var newProperty = new PersistentContentObjectProperty();
                                    newProperty.Name = ApSlider.PropertyTrackWidth.Identifier;
                                    newProperty.Value = "6.0";
                                    contentObject.Properties.Add(newProperty);

                                    newProperty = new PersistentContentObjectProperty();
                                    newProperty.Name = ApSlider.PropertyShape.Identifier;
                                    newProperty.Value = ApSliderShapeMode.Pill.ToString();
                                    contentObject.Properties.Add(newProperty);
                                }
                            }
                        }
                    }
                }
                else if (contentObject.Type == ApButton.Type.Identifier || contentObject.Type == ApToggleButton.Type.Identifier)
                {
                    // Rename ApButton property "Shape" to "Orientation"
                    for (var j = 0; j < contentObject.Properties.Count; ++j)
                    {
                        var property = contentObject.Properties[j];
                        // The old key is matched as a literal string, and only the key changes
                        // while the stored value is kept.
                        if (property.Name == "Shape")
                        {
                            property.Name = ApButtonSettings.PropertyShape.Identifier;
                        }
                    }
                }
                else if (contentObject.Type == "Torverex.Sympholight.StageRenderEngine.Effects.ShowInformation")
                {
                    // Update effect type to new type
                    contentObject.Type = ShowInformation.Type.Identifier;

                    // Set the reference as well
                    foreach (PersistentContentObjectProperty prop in contentObject.Properties)
                    {
                        if (prop.Name == "Reference" && prop.Value == "Torverex.Sympholight.StageRenderEngine.Effects.ShowInformation")
                        {
                            prop.Value = ShowInformation.Type.Identifier;
                        }
                        else if (prop.Name == "Name" && prop.Value == "Player reference state variables")
                        {
                            prop.Value = ShowInformation.Type.Name;
                        }
                    }
                }
                else if (contentObject.Type == RunningTextEffect.Type.Identifier)
                {
                    // The size property was changed to play on a scale of 0 to 1, so invert the stored value.
                    for (var j = 0; j < contentObject.Properties.Count; ++j)
                    {
                        var property = contentObject.Properties[j];
                        if (property.Name == RunningTextEffect.PropertySize.Identifier)
                        {
                            // The value is parsed and written with invariant culture, so a decimal
                            // point means the same on every machine. For example, a stored 4
                            // becomes 0.25 and a stored 0.5 becomes 2.
                            var sizeInverted = double.Parse(property.Value, NumberStyles.Any, CultureInfo.InvariantCulture);
                            var sizeNonInvertedScale = 1.0 / sizeInverted;
                            property.Value = sizeNonInvertedScale.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                }
            }

            // This is the same instance as previousModel, now edited.
            return persistentContentModel;
        }

        #endregion

        #region Utils

        /// <summary>
        /// Returns the first media item named Default Slider Thumb. When there is none, the thumb
        /// image embedded beside the ReadMe type is written to a temp file and imported under that
        /// same display name, which is the name the search looks for.
        /// </summary>
        private IMediaLibraryItemInternal GetReplacementImage()
        {
            IMediaLibraryImageItemInternal replacementImage = null;
            foreach (IMediaLibraryImageItemInternal image in m_MediaManager.GetMediaItems())
            {
                if (image.DisplayName == "Default Slider Thumb")
                {
                    replacementImage = image;
                    break;
                }
            }

            if (replacementImage == null)
            {
                // Write embedded resource to file
                var tempFile = Path.GetTempFileName();
                // The resource is looked up by the ReadMe type's namespace followed by
                // sliderthumb.png, in the assembly that defines ReadMe.
                var resourceName = $"{typeof(ReadMe).Namespace}.sliderthumb.png";
                using (var input = Assembly.GetAssembly(typeof(ReadMe)).GetManifestResourceStream(resourceName))
                {
                    using (var output = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                        input.CopyTo(output);
                }

                // Find a suitable parent for import
                IMediaLibraryItemInternal newParent = null;
                // The image goes under the first library node whose category is image, because the
                // Add call needs that parent's id.
                foreach (var item in m_MediaManager.Library.Elements)
                {
                    if (item.ItemType == MediaTopologyType.Node && item.Category == MediaFileType.Image)
                    {
                        newParent = item;
                        break;
                    }
                }

                // The image is imported as a leaf image item under the chosen node, and the result
                // is cast so it is returned like a found item.
                replacementImage = (IMediaLibraryImageItemInternal)m_MediaManager.Add(this, "Default Slider Thumb",
                    tempFile, newParent.Id, MediaTopologyType.Leaf, MediaFileType.Image);
            }

            return replacementImage;
        }

        #endregion

        #region Data

        /// <summary>
        /// Set once by the constructor and read only when a replacement image is needed.
        /// </summary>
        private MediaManager m_MediaManager;

        #endregion
    }
}
