/*
 * Bundles a task's identifier, execute text and description with optional result messages for a
 * task text template; the constructor stores each value once, and read-only properties return them
 * unchanged.
 */
using System.CodeDom.Compiler;
using Microsoft.CSharp;
  
// the text template's generated base: the tree's T4 runtime base
using TaskTransformationBase = A.TemplateBase;

namespace TaskTransformation
{
    partial class TaskTransformation : TaskTransformationBase
    {
        private readonly string _taskId;
        private readonly string _taskExecuteText;
        private readonly string _taskDescription;
        private readonly string _failureMessage;
        private readonly string _successMessage;
        
        /// <summary>
        /// The three task values are required positionally but not checked; failureMessage and
        /// successMessage default to null when omitted, so callers can pass only the task values.
        /// </summary>
        public TaskTransformation(
            string taskId, 
            string taskExecuteText, 
            string taskDescription, 
            string failureMessage = null,
            string successMessage = null)
        {
            _taskId = taskId;
            _taskExecuteText = taskExecuteText;
            _taskDescription = taskDescription;
            _failureMessage = failureMessage;
            _successMessage = successMessage;
        }

        /// <summary>
        /// Returned exactly as passed in, with no trimming or escaping here.
        /// </summary>
        public string TaskId
        {
            get { return _taskId; }
        }

        public string TaskExecuteText
        {
            get { return _taskExecuteText; }
        }

        public string TaskDescription
        {
            get { return _taskDescription; }
        }

        public string FailureMessage
        {
            get { return _failureMessage; }
        }

        public string SuccessMessage
        {
            get { return _successMessage; }
        }
    }
}
