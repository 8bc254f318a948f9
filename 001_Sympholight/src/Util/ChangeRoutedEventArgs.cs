/*
 * Carries a horizontal and a vertical change amount along with a routed event, so handlers get
 * both values from the event arguments. Both are set once at construction and can only be read
 * afterwards.
 */
using System.Windows;

namespace Sympholight.Util {
  internal sealed class ChangeRoutedEventArgs : RoutedEventArgs {
    private readonly double horizontalChange;
    private readonly double verticalChange;

    public ChangeRoutedEventArgs(RoutedEvent routedEvent, object source, double horizontalChange, double verticalChange)
      : base(routedEvent, source) {
      // Both values are stored as given, with no range check, so negative amounts pass through
      // unchanged.
      this.horizontalChange = horizontalChange;
      this.verticalChange = verticalChange;
    }

    /// <summary>
    ///   The horizontal change.
    /// </summary>
    public double HorizontalChange {
      get {
        return this.horizontalChange;
      }
    }

    /// <summary>
    ///   The vertical change.
    /// </summary>
    public double VerticalChange {
      get {
        return this.verticalChange;
      }
    }
  }
}
