/*
 * Copies one timeline item as an effect template and pastes fresh copies of it back into the
 * timeline. CopyCurrentSelection builds the template in a private content named "CopyPaste". It
 * also keeps shallow clones of the item's content and of its nested blended effect. Paste creates
 * a new spec from the template in the timeline clone content and hands it, with those clones, to
 * TimeLineEditor.Paste. CanPaste is true only while a template is held, and Paste expects it to be
 * true.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Sympholight.EffectTemplateLibrary.DataModel;
using System.Collections.Generic;
using SympholightCore.Arrangement;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;

namespace Sympholight.Timeline.Control
{
    public class CopyPasteManager
    {
        private readonly EffectTemplateFactory _factory;
        private readonly RuntimeContent _runtime;
        private readonly TimeLineEditor _timeLine;
        private readonly SceneModel _sceneModel;
        private readonly DesignTimeContent _content;
        private readonly DesignTimeContent _timelineCloneContent;
        private EffectTemplate _currentCopyTemplate;
        private DesignTimeContentObject _currentCopyTemplateContent;
        private DesignTimeContentObject _currentCopyTemplateNestedContent;
        /// <summary>
        /// Number appended to the next pasted name; it is reset to 1 on each copy and increased
        /// only after a paste that the editor accepted.
        /// </summary>
        private int _copyCounter;

        public CopyPasteManager(DesignTimeContent timelineCloneContent, RuntimeContent runtime, TimeLineEditor editor, SceneModel sceneModel)
        {
            _content = new DesignTimeContent("CopyPaste");
            _timelineCloneContent = timelineCloneContent;
            _runtime = runtime;
            _timeLine = editor;
            _sceneModel = sceneModel;
            _factory = new EffectTemplateFactory();
        }

        public void CopyCurrentSelection(object item)
        {
            var selectedItem = item as ItemVM;
            if (selectedItem == null)
            {
                _currentCopyTemplate = null;
                return;
            }

            var model = selectedItem.ItemModel;
            // Called before any cloning, so the copies are taken after the model's update.
            model.UpdatePropertyValuesFromContent();
            _currentCopyTemplateContent = model.Content.ShallowClone();
            // Null when the content has no nested blended effect, through the null-conditional
            // operator.
            _currentCopyTemplateNestedContent = model.Content.GetNestedEffect(BlendedEffect.Class)?.ShallowClone();
            var modelcontent = selectedItem.Content;
            CollectionPropertyValue<DesignTimeContentObject> animations;
            // Only property animators can be copied; for any other item the template is cleared,
            // so CanPaste turns false.
            if (modelcontent.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
            {
                animations = modelcontent
                   .GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>,
                    IList<RuntimeContentObject>>(PropertyAnimator.PropertyAnimations);
            }
            else
            {
                _currentCopyTemplate = null;
                return;
            }

            var nestedRenderEffect = modelcontent.GetNestedRenderEffect();
            // The out value is discarded, and the template then takes the item's display name.
            _currentCopyTemplate = EffectTemplateFactory.CreateEffectTemplate(_content, nestedRenderEffect,
                animations, model, null, out _, _sceneModel);
            _currentCopyTemplate.TemplateData.Name = modelcontent.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName);
            _content.Cleanup();
            _copyCounter = 1;
        }

        public void Paste(bool useMousePosition)
        {
            var supportedTypes = new List<ContentObjectType>();
            // Every registered runtime type is offered as supported, so the factory is not limited
            // to a subset.
            foreach (var type in _runtime.RegisteredTypes)
            {
                supportedTypes.Add(type);
            }

            var createdSpec = _factory.CreateContentObjectSpecFromTemplate(_currentCopyTemplate,
                    _timelineCloneContent, supportedTypes, _timeLine, out var layoutItem, _sceneModel);

            var name = _currentCopyTemplate.TemplateData.Name;
            if (!string.IsNullOrEmpty(name))
            {
                // Example: a template named Flash pastes as Flash 1, then Flash 2; an empty or
                // null name gets no number.
                name = name + " " + _copyCounter.ToString();
            }
            createdSpec.SetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName, name);

            // The editor's Paste is skipped when the factory returns no layout item, and the
            // counter advances only when the editor reports success.
            if (layoutItem != null && _timeLine.Paste(layoutItem, useMousePosition, _currentCopyTemplateContent, _currentCopyTemplateNestedContent))
            {
                _copyCounter++;
            }
        }

        public bool CanPaste()
        {
            return _currentCopyTemplate != null;
        }

        public void Reset()
        {
            _currentCopyTemplate = null;
        }
    }
}
