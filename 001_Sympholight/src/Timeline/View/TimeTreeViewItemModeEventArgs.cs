/*
 * Routed event arguments for a track mode change, holding which mode changed, its new value and
 * the layer it applies to. All three are set once in the constructor and are read-only afterwards.
 */
using System.Windows;

using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// トラックのモード変更イベントの引数クラスです。
    /// </summary>
    public class TimeTreeViewItemModeEventArgs : RoutedEventArgs
    {
        private TrackModeChange modeChange;
        private bool value;
        private TimelineLayer layer;

        /// <summary>
        ///     TimeTreeViewItemModeEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="routedEvent">ルーティングイベントです。</param>
        /// <param name="mode">モードの変更種別です。</param>
        /// <param name="layer">対象のレイヤーです。</param>
        /// <param name="value">変更後の値です。</param>
        public TimeTreeViewItemModeEventArgs(RoutedEvent routedEvent, TrackModeChange mode, TimelineLayer layer, bool value)
        : base(routedEvent)
        {
            // TimeTreeViewItemBase raises these with TrackModeChange.Mute, its layer and the new
            // mute flag.
            this.ModeChange = mode;
            this.Layer = layer;
            this.Value = value;
        }

        /// <summary>
        ///     モードの変更種別を示します。
        /// </summary>
        public TrackModeChange ModeChange
        {
            get { return this.modeChange; }
            private set
            {
                this.modeChange = value;
            }
        }

        /// <summary>
        ///     モードの変更後の値を示します。
        /// </summary>
        public bool Value
        {
            get { return this.value; }
            private set
            {
                this.value = value;
            }
        }

        /// <summary>
        ///     対象のレイヤーを示します。
        /// </summary>
        public TimelineLayer Layer
        {
            get { return this.layer; }
            private set
            {
                this.layer = value;
            }
        }
    }
}
