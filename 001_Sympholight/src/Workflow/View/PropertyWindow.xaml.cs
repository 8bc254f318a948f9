using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Displays a window where the user can cusomize a blocks content
    /// </summary>
    public partial class PropertyWindow
    {        
        /// <summary>
        /// The window is empty: the XAML declares no child controls, so it currently shows nothing
        /// to edit.
        /// </summary>
        public PropertyWindow()
        {
            InitializeComponent();        
        }
    }
}
