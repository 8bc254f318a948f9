namespace Sympholight.TestingTools
{
    /// <summary>
    /// Plain stand-in for the testing tool (lighting single devices from the layout view): its
    /// window is not part of this tree and the authoring tool is compiled only.
    /// </summary>
    public class TestingTool
    {
    }
}
