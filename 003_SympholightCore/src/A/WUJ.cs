namespace A
{
    using SympholightCore.AppConfiguration;

    internal interface WUJ
    {
        /// <summary>
        /// Returns a control result and also provides an integer code through the out parameter.
        /// </summary>
        RuntimeControlResult F(out int code);
        void O(ISympholightFrontend frontend);
    }

    internal enum QUJ
    {
        E,
        M,
        K
    }
}
