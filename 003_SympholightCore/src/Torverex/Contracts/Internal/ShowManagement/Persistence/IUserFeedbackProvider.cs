namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    /// <summary>
    /// Asks the user what to do when an imported item conflicts with an existing one.
    /// </summary>
    /// <typeparam name="TAction">The choices the user has.</typeparam>
    public interface IUserFeedbackProvider<TAction>
    {
        TAction RequestFeedback(object existingItem, object conflictingItem);
    }
}
