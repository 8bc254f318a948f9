/*
 * Drives GPIO lines through the native wiringPi library, providing the IPicIoInterface pin
 * operations and a two-pin indicator output. Instance creates one object lazily, and only when the
 * sysfs GPIO export file exists. Chip select, data and clock are fixed to pins 0, 2 and 3, and the
 * data pin can be switched between input and output. The indicator uses pins 26 and 27, always
 * driven to opposite levels.
 */
namespace SympholightCore
{
    using System;
    using System.Runtime.InteropServices;
    using Torverex.Base.Protection.Pic;
    using Torverex.Devices.ENet.Management;

    internal sealed class RaspberryGpio : IPicIoInterface, IInstanceSelectedEventSource
    {
        private static RaspberryGpio instance;

        private readonly InterruptCallback interruptCallback;

        private event EventHandler instanceSelected;

        /// <summary>
        /// Explicit interface implementation: subscribers reach the event only through
        /// IInstanceSelectedEventSource, and the accessors forward to the private instanceSelected
        /// field.
        /// </summary>
        event EventHandler IInstanceSelectedEventSource.InstanceSelected
        {
            add { instanceSelected += value; }
            remove { instanceSelected -= value; }
        }

        [DllImport("libwiringPi.so", EntryPoint = "wiringPiSetup")]
        private static extern int WiringPiSetup();

        [DllImport("libwiringPi.so", EntryPoint = "pinMode")]
        private static extern void PinMode(int pin, int mode);

        [DllImport("libwiringPi.so", EntryPoint = "digitalRead")]
        private static extern int DigitalRead(int pin);

        [DllImport("libwiringPi.so", EntryPoint = "digitalWrite")]
        private static extern void DigitalWrite(int pin, int value);

        [DllImport("libwiringPi.so", EntryPoint = "wiringPiISR")]
        private static extern void WiringPiIsr(int pin, int edgeType, [MarshalAs(UnmanagedType.FunctionPtr)] InterruptCallback callback);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void InterruptCallback();

        public static RaspberryGpio Instance
        {
            get
            {
                // When IsAvailable is false the getter returns null without caching, so each later
                // call checks the file again; once created, the same object is returned every
                // time.
                RaspberryGpio e = instance;
                if (e == null)
                {
                    if (!IsAvailable())
                    {
                        return null;
                    }
                    e = new RaspberryGpio();
                    instance = e;
                }
                return e;
            }
        }

        public static bool IsAvailable()
        {
            return System.IO.File.Exists("/sys/class/gpio/export");
        }

        /// <summary>
        /// Active sets pin 26 high and pin 27 low, and inactive sets the reverse, so exactly one of
        /// the two is high.
        /// </summary>
        public void SetIndicator(bool active)
        {
            if (active)
            {
                DigitalWrite(26, 1);
                DigitalWrite(27, 0);
            }
            else
            {
                DigitalWrite(26, 0);
                DigitalWrite(27, 1);
            }
        }

        void IPicIoInterface.SetChipSelectHigh() { DigitalWrite(0, 1); }

        void IPicIoInterface.SetChipSelectLow() { DigitalWrite(0, 0); }

        void IPicIoInterface.SetDataHigh() { DigitalWrite(2, 1); }

        void IPicIoInterface.SetDataLow() { DigitalWrite(2, 0); }

        void IPicIoInterface.SetClockHigh() { DigitalWrite(3, 1); }

        void IPicIoInterface.SetClockLow() { DigitalWrite(3, 0); }

        /// <summary>
        /// Input maps to mode 0 and output to mode 1, the values pinMode uses for input and output.
        /// </summary>
        void IPicIoInterface.SetDataDirection(PinDirection direction) { PinMode(2, (direction == PinDirection.Input) ? 0 : 1); }

        private void OnInstanceSelected()
        {
            // Copying the handler into a local before the null check means an unsubscribe between
            // the check and the call cannot leave the invoked delegate null.
            EventHandler e = instanceSelected;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }
    }
}
