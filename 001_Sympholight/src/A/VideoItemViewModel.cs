/*
 * Holds one video row of the media library for binding. Load copies a video item's fields into the
 * row, marks it found only if the transcoded file exists, resets State and recomputes
 * HasStandardResolution. The State, FrameRate and Duration setters also announce Detail, which
 * joins size, duration and frame rate into one text.
 */
using System;
using System.ComponentModel;
using System.IO;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.Content;
using Sympholight.MediaLibrary.InternalDataModel;
using Sympholight.MediaLibrary.ViewModel;

namespace A
{
    internal sealed class VideoItemViewModel : MediaLibraryRowViewModel
    {
        private readonly MediaLibraryLBViewModel mediaLibraryViewModel;
        private double frameRate;
        private double duration;
        private VideoState state;
        /// <summary>
        /// Starts true until Load recomputes it from the loaded width and height.
        /// </summary>
        private bool hasStandardResolution = true;
        private object host;

        public VideoItemViewModel(MediaLibraryLBViewModel libraryViewModel)
        {
            mediaLibraryViewModel = libraryViewModel;
        }

        public object Host
        {
            get => host;
            set => host = value;
        }

        public VideoState State
        {
            get => state;
            set
            {
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged("State");
                    OnPropertyChanged("Detail");
                }
            }
        }

        public double FrameRate
        {
            get => frameRate;
            set
            {
                // Changes under 0.001 count as equal and raise nothing, so going from 29.97 to
                // 29.9705 keeps the old value; Duration uses the same tolerance.
                if (Math.Abs(frameRate - value) > 0.001)
                {
                    frameRate = value;
                    OnPropertyChanged("FrameRate");
                    OnPropertyChanged("Detail");
                }
            }
        }

        public double Duration
        {
            get => duration;
            set
            {
                if (Math.Abs(duration - value) > 0.001)
                {
                    duration = value;
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("Detail");
                }
            }
        }

        public bool HasStandardResolution
        {
            get => hasStandardResolution;
            set
            {
                // Unlike the other setters, this one stores and notifies even when the value is
                // unchanged.
                hasStandardResolution = value; 
                OnPropertyChanged("HasStandardResolution");
            }
        }

        public override string Detail
        {
            get
            {
                var text = "{0}x{1}, {2}@{3:0.##}fps";
                // Duration times 1000 is rounded to a whole number by Convert.ToInt64, and
                // FrameRate is rounded to at most two decimals here, since the {3:0.##} slot then
                // receives a string. For example, 1920, 1080, Duration 12.5 and FrameRate 29.97
                // give 1920x1080, the stamp for 12500, then @29.97fps.
                object[] obj = new object[] {Width, Height, Util.GetTimeStampString(Convert.ToInt64(Duration * 1000), "hh:mm:ss.fff"), string.Format("{0:0.##}", FrameRate)};
                return string.Format(text, obj);
            }
        }

        public event CancelEventHandler Requested;

        public void Request()
        {
            OnRequested();
        }

        public MediaLibraryLBViewModel GetMediaLibraryViewModel()
        {
            return mediaLibraryViewModel;
        }

        public void Load(IMediaLibraryVideoItemInternal video)
        {
            Name = video.DisplayName;
            ID = video.Id.ToString();
            SourceFilePath = video.OriginalFilePath;
            ImageThumbnailFilePath = video.ThumbnailPath;
            Width = video.Width;
            Height = video.Height;
            FrameRate = video.Framerate;
            Duration = video.Duration;
            // Whether the row counts as found depends on the transcoded file, not on
            // SourceFilePath.
            IsFound = File.Exists(video.TranscodedFilePath);
            State = VideoState.Normal;
            // Runs after Width and Height are assigned, so it checks the loaded size.
            HasStandardResolution = IsStandardResolution(Width, Height);
        }

        /// <summary>
        /// Only the exact sizes 1024x576, 2560x1440 and 3840x2160 count; 1920x1080 or a swapped
        /// 576x1024 returns false.
        /// </summary>
        public bool IsStandardResolution(int width, int height)
        {
            if (width == 1024 && height == 576)
            {
                return true;
            }
            if (width == 2560 && height == 1440)
            {
                return true;
            }
            if (width == 3840 && height == 2160)
            {
                return true;
            }
            return false;
        }

        private void OnRequested()
        {
            // Each raise gets fresh args with Cancel set to false, and any Cancel value a handler
            // sets is not read here.
            Requested?.Invoke(this, new CancelEventArgs(false));
        }
    }
}
