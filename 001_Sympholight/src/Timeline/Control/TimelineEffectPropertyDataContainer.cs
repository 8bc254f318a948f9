/*
 * Carries the design-time effect object that belongs to a timeline item, along with a group-match
 * state, on top of the base data container. Moving the container to a different layer resets that
 * state to None.
 */
using Torverex.Content.Model;
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.Control
{
    public class TimelineEffectPropertyDataContainer : TimelineDataContainer
    {
        #region Public properties

        #region Effect

        private DesignTimeContentObject effect;

        /// <summary>
        /// Set only by the constructor; callers can read it but not replace it.
        /// </summary>
        public DesignTimeContentObject Effect
        {
            get => effect;
            private set => effect = value;
        }

        #endregion Effect



        #region IsMatchingGroup

        public GroupMatch IsMatchingGroup { get; set; }

        public enum GroupMatch
        {
            None,
            Valid,
            Adaptable,
            Invalid
        }
        #endregion IsMatchingGroup

        #endregion Public properties


        #region Constructors
        public TimelineEffectPropertyDataContainer(DesignTimeContentObject effect, TimelineEffectItem item, TimelineLayer layer = null) : base(item, layer)
        {
            Effect = effect;
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Setting the layer the container already has changes nothing, so the match state is kept.
        /// </summary>
        public override void SetLayer(TimelineLayer layer)
        {
            if (layer != Layer)
            {
                base.SetLayer(layer);
                IsMatchingGroup = GroupMatch.None;
            }
        }
        #endregion
    }
}
