using System;
using SympholightCore.Workflow.Model;

/// <summary>
/// Design-time representation of the luminaire presence block.
/// </summary>
internal sealed class DesignTimeLuminairePresenceBlock : TargetBasedDesignTimeBlock
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DesignTimeLuminairePresenceBlock"/> class.
    /// </summary>
    /// <param name="workflowModel">The workflow model to which the block belongs.</param>
    /// <param name="trackName">The track name.</param>
    /// <param name="observableTrackName">The observable track name.</param>
    /// <param name="x">The 1-based X position of the blocks center point in its track.</param>
    /// <param name="y">The 1-based Y position of the blocks center point in its track.</param>
    /// <param name="trackId">The unique identifier of the track.</param>
    /// <param name="blockId">The unique identifier of the block.</param>
    /// <param name="scheduleMode">The call mode for block execution.</param>
    /// <param name="targetId">The unique identifier of the target.</param>
    public DesignTimeLuminairePresenceBlock(IDesignTimeWorkflowModel workflowModel, string trackName, string observableTrackName, double x, double y, Guid trackId, Guid blockId, WorkflowScheduleModes scheduleMode, Guid targetId)
        : base(workflowModel, LuminairePresenceBlockType.TypeInstance, trackName, observableTrackName, x, y, trackId, blockId, scheduleMode, targetId)
    {
    }
}
