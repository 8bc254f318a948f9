using System;
using System.ComponentModel;
using log4net.Core;

namespace Sympholight.Logging
{
    /// <summary>
    /// Stores the number of logs of each log type (error, warning, information) for one day and
    /// how to display it; the counts start again at zero when a log of a later day is counted.
    /// </summary>
    public sealed class DayLog : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Day { get; private set; } = DateTime.Today;

        public int Errors { get; private set; }

        public int Warnings { get; private set; }

        public int Informations { get; private set; }

        public string DisplayText
        {
            get { return string.Format("{0:d}: {1} error(s), {2} warning(s), {3} information(s)", Day, Errors, Warnings, Informations); }
        }

        public void Count(Level level, DateTime timeStamp)
        {
            if (timeStamp.Date != Day)
            {
                Day = timeStamp.Date;
                Errors = Warnings = Informations = 0;
            }

            if (level >= Level.Error)
            {
                Errors++;
            }
            else if (level >= Level.Warn)
            {
                Warnings++;
            }
            else
            {
                Informations++;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
