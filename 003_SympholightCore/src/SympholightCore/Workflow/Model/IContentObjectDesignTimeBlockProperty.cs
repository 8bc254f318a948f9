using Torverex.Content.Model;


namespace SympholightCore.Workflow.Model
{

    /// <summary>
    /// Represents a block property that is referenced to a <see cref="DesignTimeContentObject"/>
    /// </summary>
    public interface IContentObjectDesignTimeBlockProperty : IDesignTimeBlockProperty<DesignTimeContentObject>, IDesignTimeBlockProperty, IInterchangeableInputContent, IDesignTimeDataTypeChangable
    {
        /// <summary>
        /// The content that owns the referenced content object.
        /// </summary>
        DesignTimeContent DesignTimeContent { get; }
    }
}
