// ReSharper disable once CheckNamespace

namespace Sympholight.Dali.ViewModel
{
    /// <summary>
    /// A command on a physical DALI device that the view runs when it can be executed.
    /// </summary>
    public interface IRealDaliCommand
    {
        void Execute();

        bool CanExecute();
    }
}
