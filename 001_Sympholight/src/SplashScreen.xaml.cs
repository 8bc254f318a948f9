using System.Windows;
using System.Windows.Markup;

namespace Sympholight {
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window {
        /// <summary>
        /// InitializeComponent loads the XAML, which creates the splashImage element.
        /// </summary>
        public SplashScreen() {
            this.InitializeComponent();
            
        }
    }
}
