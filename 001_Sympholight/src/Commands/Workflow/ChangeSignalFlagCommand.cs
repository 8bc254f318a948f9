using System;
using Torverex.Scripting.Compatibility;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command can change the name and color of a signal flag in the design time model of the workflow.
    /// </summary>
    public class ChangeSignalFlagCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        /// <summary>
        /// The old name and colour are kept as a persistent snapshot, and the flag is found again
        /// by its id on each run.
        /// </summary>
        private readonly PersistentWorkflowSignalFlag _oldSignalFlag;
        private readonly ProPhotoColor _newColor;
        private readonly string _newName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeSignalFlagCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="signalFlag">The signal flag.</param>
        /// <param name="newName">The new name.</param>
        /// <param name="newColor">The new color.</param>
        /// <param name="focus">The focus.</param>
        public ChangeSignalFlagCommand(IDesignTimeWorkflowModel model, ISignalFlag signalFlag, string newName, ProPhotoColor newColor, CommandManager.FocusDelegate focus) : base(focus)
        {
            // Check the parameter
            if (model == null) throw new ArgumentNullException("model");
            if (signalFlag == null) throw new ArgumentNullException("signalFlag");
            // An empty name is refused as well as null, but both throw an ArgumentNullException.
            if (string.IsNullOrEmpty(newName)) throw new ArgumentNullException("newName");

            // Lets this edit merge with the previous command.
            AllowToMergeWithPrevious = true;
            this._model = model;
            this._newColor = newColor;
            this._newName = newName;
            this._oldSignalFlag = PersistentModelWriter.SavePersistentSignalFlag(signalFlag);

            // this is needed to handle the breaking change, that this property was not required in ShowVersion 5.1.3078
            if (string.IsNullOrEmpty(this._oldSignalFlag.Color))
            {
                // Without a stored colour, undo could not rebuild one, so the live colour is
                // written in as an HTML string.
                this._oldSignalFlag.Color = signalFlag.Color.ToHtmlString();
            }

            // Throw exception when new name is already in use
            for (int i = 0; i < this._model.SignalFlags.Count; i++)
            {
                ISignalFlag sfTmp = this._model.SignalFlags[i];
                // The flag is compared by reference, so it has to be the same instance the model
                // holds.
                if ((sfTmp != signalFlag) && (sfTmp.Name == _newName))
                {
                    throw new ArgumentException("新名称已在已存在的信号标志中使用。");
                }
            }
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Undo" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Undo" operation of execution.</returns>
        public override string GetUndoDescription()
        {
            return "撤销信号标志修改";
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Excute" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Excute" operation of execution.</returns>
        public override string GetRedoDescription()
        {
            return "重做信号标志修改";
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            ISignalFlag signalFlag = this._model.GetSignalFlag(this._oldSignalFlag.Id);
            if (signalFlag != null)
            {
                // The colour is set before the name; if setting the name throws, the colour has
                // already changed.
                signalFlag.Color = this._newColor;
                signalFlag.Name = this._newName;
            }
            else
            {
                throw new InvalidOperationException("Signalflag not found in this model!");
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            ISignalFlag signalFlag = this._model.GetSignalFlag(this._oldSignalFlag.Id);
            if (signalFlag != null)
            {
                // Undo rebuilds the colour from the HTML string captured when the command was
                // created.
                signalFlag.Color = new ProPhotoColor(this._oldSignalFlag.Color); ;
                signalFlag.Name = this._oldSignalFlag.Name;
            }
            else
            {
                throw new InvalidOperationException("Signalflag not found in this model!");
            }
        }
    }
}
