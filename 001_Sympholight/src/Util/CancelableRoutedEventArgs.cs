using System.Windows;

namespace Sympholight.Util {
  /// <summary>
  /// Handlers set Cancel to ask the raiser to stop; the flag starts false and is read back after
  /// the event is raised.
  /// </summary>
  internal sealed class CancelableRoutedEventArgs : RoutedEventArgs {
    private bool cancel;

    internal CancelableRoutedEventArgs(RoutedEvent routedEvent, object source)
      : base(routedEvent, source) {
    }

    /// <summary>
    ///   Whether or not the event should be canceled.
    /// </summary>
    public bool Cancel {
      get {
        return this.cancel;
      }

      set {
        this.cancel = value;
      }
    }
  }
}
