/*
 * Lists the gamepad inputs, mixing buttons with analog axes and triggers. The members have no
 * explicit numbers, so each value is its position in the list, with A as 0.
 */
namespace Sympholight.Wave3D.Controls
{
    /// <summary>
    /// Gamepad keys.
    /// </summary>
    public enum GamePadKeys
    {
        A,

        B,

        Back,

        DPadUp,

        DPadDown,

        DPadLeft,

        DPadRight,

        LeftButton,

        LeftStick,

        LeftStickAxisX,

        LeftStickAxisY,

        LeftTrigger,

        RightButton,

        RightStick,

        RightStickAxisX,

        RightStickAxisY,

        RightTrigger,

        Start,

        X,

        Y,
    }
}
