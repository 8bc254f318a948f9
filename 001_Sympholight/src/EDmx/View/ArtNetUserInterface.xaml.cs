namespace Sympholight.EDmx.View
{
    /// <summary>
    /// Interaction logic for ArtNetUserInterface.xaml
    /// </summary>
    public partial class ArtNetUserInterface
    {
        public ArtNetUserInterface()
        {
            // The child views create their own view models in their constructors.
            InitializeComponent();
        }
    }
}
