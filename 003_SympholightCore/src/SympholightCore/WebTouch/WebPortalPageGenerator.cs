namespace SympholightCore.WebTouch
{
    /// <summary>
    /// The script object of the WebTouch portal: the page shown when no ActionPad is there to
    /// show. It has the form of the ActionPad's script object (see ActionPadScriptBuilder), with
    /// no resources and no UI.
    /// </summary>
    internal sealed class WebPortalPageGenerator
    {
        public string GenerateJsonApi()
        {
            return @"({""js"":{},""ui"":""""})";
        }
    }
}
