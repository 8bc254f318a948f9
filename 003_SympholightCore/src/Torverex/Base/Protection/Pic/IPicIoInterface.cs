namespace Torverex.Base.Protection.Pic
{
    /// <summary>
    /// The pins of the serial link to the protection chip (chip select, data, clock).
    /// </summary>
    public interface IPicIoInterface
    {
        void SetChipSelectHigh();

        void SetChipSelectLow();

        void SetDataHigh();

        void SetDataLow();

        void SetClockHigh();

        void SetClockLow();

        void SetDataDirection(PinDirection direction);
    }
}
