namespace MelleVio
{
    /// <summary>
    /// The ids of the C# tokens that the script editor's help lookup walks back over.
    /// </summary>
    public static class LangIdKey
    {
        public const int Identifier = 1;
        public const int Keyword = 2;
        public const int TypeModifier = 3;
        public const int MemberAccess = 4;
        public const int ParenthesisOpen = 5;
    }
}
