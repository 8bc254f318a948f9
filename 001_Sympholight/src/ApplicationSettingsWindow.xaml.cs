using System.Windows;
using log4net;
using Torverex.Contracts.Internal;

namespace Sympholight
{
    /// <summary>
    /// The application settings: the tool's own settings (<see cref="Properties.Settings"/>) and the
    /// core's configuration. Nothing is written until OK, which saves both.
    /// </summary>
    public partial class ApplicationSettingsWindow : Window
    {
        private readonly ILog logger = LogManager.GetLogger("Sympholight", "ProjectModels");
        private readonly IPathHelper pathHelper;

        public ApplicationSettingsWindow(ISympholightConfigurationInternal configuration, IPathHelper pathHelper)
        {
            Configuration = configuration;
            this.pathHelper = pathHelper;
            DataContext = this;
            InitializeComponent();
        }

        public object Settings => Properties.Settings.Default;

        public ISympholightConfigurationInternal Configuration { get; }

        /// <summary>
        /// Writes every field to its setting (a value that does not convert keeps the window open),
        /// then saves the settings and the configuration, as the backup window does.
        /// </summary>
        private void HandleOkButtonClick(object sender, RoutedEventArgs e)
        {
            if (!Fields.BindingGroup.CommitEdit())
                return;
            Properties.Settings.Default.Save();
            string configurationComponentName = Configuration.SaveToFile(pathHelper);
            if (configurationComponentName != null)
                logger.Warn(configurationComponentName);
            DialogResult = true;
        }
    }
}
