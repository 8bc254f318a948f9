namespace SympholightWebApi.Entities
{
    using System.ComponentModel;

    /// <summary>
    /// Counts of controllers for status views; the values are set by the caller and not checked
    /// against each other here.
    /// </summary>
    public class ControllerSummary
    {
        /// <summary>
        /// The Online count member.
        /// </summary>
        private int online;

        /// <summary>
        /// The OnlineInProject count member.
        /// </summary>
        private int onlineInProject;

        /// <summary>
        /// The OfflineInProject count member.
        /// </summary>
        private int offlineInProject;

        /// <summary>
        /// The Total count member.
        /// </summary>
        private int total;
        /// <summary>
        /// The total count but only for the devices that are part of the current project.
        /// </summary>
        private int totalInProject;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerSummary"/> class.
        /// </summary>
        public ControllerSummary()
        {
        }

        /// <summary>
        /// Gets or sets the online count.
        /// </summary>
        [ReadOnly(true)]
        public int Online { get => this.online; set => this.online = value; }

        /// <summary>
        /// Gets or sets the online count but only for the devices that are part of the current project.
        /// </summary>
        [ReadOnly(true)]
        public int OnlineInProject { get => this.onlineInProject; set => this.onlineInProject = value; }

        /// <summary>
        /// Gets or sets the offline count but only for the devices that are part of the current project.
        /// </summary>
        [ReadOnly(true)]
        public int OfflineInProject { get => this.offlineInProject; set => this.offlineInProject = value; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        [ReadOnly(true)]
        public int Total { get => this.total; set => this.total = value; }

        /// <summary>
        /// Gets or sets the total count but only for the devices that are part of the current project.
        /// </summary>
        [ReadOnly(true)]
        public int TotalInProject { get => this.totalInProject; set => this.totalInProject = value; }
    }
}
