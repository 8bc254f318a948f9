using Torverex.Base.Utils;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// Averages frame times over a ring of 60 samples; Fps stays 0 until the first 60 frames have
    /// been counted.
    /// </summary>
    public class FpsCounter
    {
        private static int MaxSamples = 60;
        private readonly long[] _samples;
        private bool _arrayFull;
        private int _frameCountSamples;
        private long _lastFrameMicroseconds;
        private float _fps;

        public FpsCounter()
        {
            _samples = new long[MaxSamples];
            Fps = 0.0f;
            for (int i = 0; i < _samples.Length; i++)
                _samples[i] = 0;
            // Starting from construction time, the first sample covers the time since the counter
            // was created, not a full frame.
            _lastFrameMicroseconds = HighResolutionCounter.Microseconds;

            _arrayFull = false;
        }

        public float Fps
        {
            get => _fps;
            private set => _fps = value;
        }

        public void CountFrame()
        {
            //gets timestamp everytime a frame is drawn
            long numberNow = HighResolutionCounter.Microseconds;
            //calcs how much time passed between this frame and the preceding
            _samples[_frameCountSamples++] = numberNow - _lastFrameMicroseconds;
            _lastFrameMicroseconds = numberNow;

            //when sample array is full
            if (_frameCountSamples == _samples.Length)
            {
                _arrayFull = true;
                // Wraps the write index, so the oldest sample is overwritten from then on.
                _frameCountSamples = 0;
            }

            //only calc FPS when sample array is full
            if (_arrayFull)
            {
                //gets all times samples and does some math to get total time passed
                long allFramesMicroseconds = 0;
                for (int i = 0; i < _samples.Length; i++)
                    allFramesMicroseconds += _samples[i];
                // Samples are microseconds: 60 frames over 1,000,000 µs gives 60 fps. A zero total
                // yields infinity rather than an exception.
                Fps = (_samples.Length * 1000000) / (float)allFramesMicroseconds;
            }
        }
    }
}
