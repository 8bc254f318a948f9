using System;
using System.Diagnostics;
using Sympholight.Undo;
using SympholightCore.ActionPad.Controls.Data;
using SympholightCore.ActionPad.Controls.ContentModel;
using SympholightCore.ContentModel;

namespace Sympholight.ActionPad.Controls.Undo
{
    /// <summary>
    /// Undoable change of a single control property from _oldValue to _newValue.
    /// </summary>
    public class ModifyControlCommand : AbstractCommand
    {
        private DesignTimeProperty _property;

        
        private readonly object _newValue;

        private readonly object _oldValue;

        private readonly CommandManager.FocusDelegate _focus;

        private bool _isFirstCommandDo;

        /// <summary>
        /// Manager of the edited controls
        /// </summary>
        private readonly ControlManager _controlManager;

        public ModifyControlCommand(ControlManager controlManager, DesignTimeProperty property, object oldValue, object newValue, CommandManager.FocusDelegate focus)
            : base(null)
        {
            _controlManager = controlManager;
            _property = property;
            _newValue = newValue;
            _focus    = focus;
            _oldValue = oldValue;
            _isFirstCommandDo = true;
        }

        protected override void ExecuteCore()
        {
            // The property is looked up again only on the first run; the new value is written
            // on every run, so a redo sets it again.
            if (_isFirstCommandDo)
            {
                // If the owner of this property is no longer in the design time content,
                // look the property up again in the new design time content.
                if (!IsInDesignTimeContent())
                {
                    RebindProperty();
                }
            }
            _property.Value = _newValue;

            _controlManager.ValueChanged();
            _isFirstCommandDo = false;
            SetFocus = _focus;
        }

        protected override void UnExecuteCore()
        {
            // An undo that fails is written to the trace and not thrown, so the rest of the undo
            // stack can go on.
            try
            {
                _property.Value = _oldValue;
                //force a preview update
                _controlManager.ValueChanged();
            }
            catch (Exception e)
            {
                Trace.WriteLine("ModifyControlCommand can't unexecute." + e.Message);
            }
        }

        private bool IsInDesignTimeContent()
        {
            var design = _controlManager.ControlDesignTimeContent.Find(_property.OwnerObject.ID);
            return design != null;
        }

        /// <summary>
        /// Can't find this control in DesignTimeContent, so iterate through all content objects of its class
        /// to find it back, and update the _property object in command.
        /// </summary>
        private void RebindProperty()
        {
            // The match is found by comparing the ID stored in each instance's json with the ID of
            // the old instance. If the old instance cannot be found, _property stays unchanged.
            var obj=_controlManager.ControlRuntimeContent.GetInstance(_property.OwnerObject.ID) as ApImpl;
            if (obj != null)
            {
                ApBaseData apBaseData = JsonHelper.Deserialize<ApBaseData>(obj.Json);
                foreach (var element in _controlManager.ControlDesignTimeContent.GetElementsByClass(_property.OwnerObject.Type.ContentClass))
                {
                    ApImpl instance = _controlManager.ControlRuntimeContent.GetInstance(element.ID) as ApImpl;
                    if (instance != null)
                    {
                        ApBaseData baseData = JsonHelper.Deserialize<ApBaseData>(instance.Json);
                        if (apBaseData.ID == baseData.ID)
                        {
                            _property = element.GetProperty(_property.Description);
                            break;
                        }
                    }
                }
                // The runtime instance is released once the lookup is done.
                obj.Release();
                
            }
        }
    }
}
