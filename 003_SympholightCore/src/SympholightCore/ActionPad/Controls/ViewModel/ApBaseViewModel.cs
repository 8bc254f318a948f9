/*
 * Holds a view model's state in one typed data object and exposes it as JSON. The Json getter
 * serializes Data on each read, and the setter replaces Data with a freshly deserialized object.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    #region Using Directives

    

    #endregion

    /// <summary>
    /// Represents a view model whose state is held in a data object serialized as JSON.
    /// </summary>
    public class ApBaseViewModel<T> : ApViewModel
    {
        #region Private Fields

        private T _data;
        #endregion

        #region Constructors

        public ApBaseViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
            // T needs a public parameterless constructor or must be a value type, or Activator
            // throws here. Data therefore starts as a default instance, so Json can be read before
            // any set.
            Data = (T)System.Activator.CreateInstance(typeof(T));
        }

        /// <summary>
        /// Each read serializes afresh, so edits made to Data through derived classes show up in
        /// the next read.
        /// </summary>
        public override string Json { 
            get
            {
                return JsonHelper.Serialize(Data);
            }
            set 
            {
                // The assignment replaces Data outright; fields missing from the JSON are not kept
                // from the previous object.
                Data = JsonHelper.Deserialize<T>(value);
            }
        }

        protected T Data { 
            get { return _data; } 
            set { _data = value; } 
        }
        #endregion
    }
}
