namespace Sympholight
{
    /// <summary>
    /// A text table of the 3D view (the resources with its texts are not in this tree): each text
    /// is its resource key.
    /// </summary>
    internal static class Language
    {
        public static string ray_intersection_like_this_must_not_exist => nameof(ray_intersection_like_this_must_not_exist);
    }
}
