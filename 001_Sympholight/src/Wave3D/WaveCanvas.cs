// Plain stand-in for the 3D view host (the WaveEngine canvas the main window places in its Setup,
// Content and Output tabs): it renders nothing; it only keeps whether it runs. The tool is
// compiled, never run here.
using System.Windows.Controls;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// The 3D view of a main window tab (plain stand-in, see the file top).
    /// </summary>
    public class WaveCanvas : UserControl
    {
        public bool IsRunning { get; private set; }

        public void Stop()
        {
            IsRunning = false;
        }

        public void Destroy()
        {
            IsRunning = false;
            Content = null;
        }
    }
}
