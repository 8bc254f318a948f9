namespace A
{
    /// <summary>
    /// Names shared by the ActionPad block factories.
    /// </summary>
    internal static class Consts
    {
        /// <summary>The toolbox category of the ActionPad control blocks.</summary>
        public const string Actionpad = "ActionPad";
    }
}
