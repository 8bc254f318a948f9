/*
 * Lets a data accessor be asked to merge, through one parameterless request.
 */
namespace Sympholight.PropertyEditor
{
    public interface IPotentiallyMergeableDataAccessor
    {
        void RequestMerge();
    }
}
