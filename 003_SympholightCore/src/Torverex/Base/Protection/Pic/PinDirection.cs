namespace Torverex.Base.Protection.Pic
{
    public enum PinDirection
    {
        Input,
        Output
    }
}
