/*
 * Defines the design-time block type for keypad LED and button control, plus helpers that build
 * and parse the strings used to name button ports and messages. The static constructor runs once
 * before first use: it attaches a value range to the baud-rate property, then builds the block
 * type from the shared event ports and the two properties. Each Build method joins a fixed prefix
 * and a button number. Its matching Extract method strips that prefix by length and parses what
 * follows, so a pair only round-trips when both sides use the same prefix constant.
 */
using Torverex.Base;
using Torverex.Devices.Interfaces.Audio.Topology;
using Torverex.Devices.Interfaces.Http.Topology;
using Torverex.Devices.Interfaces.OpenClose.Topology;
using Torverex.Devices.Interfaces.RawIRTx.Topology;
using Torverex.Devices.Interfaces.Relay.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.ValueBlock.Topology;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Configuration
{
    internal static class KeypadLightingBlock
    {
        /// <summary>
        /// Assigned only in the static constructor, so it is set before any member of the class is
        /// first read.
        /// </summary>
        public static readonly IBlockType BlockTypeInstance;

        #region Block && Ports, Property && Results

        /// <summary>
        /// Defaults to 40000; the static constructor limits accepted values to the range 1 to
        /// 10,000,000.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor
            Property_BaudRate = new Int64BlockPropertyDescriptor(
                "BaudRate",
                "Baud Rate",
                40000,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Serial communication baud rate",
                "Configuration Parameters");

        public static readonly BoolBlockPropertyDescriptor
            Property_EnableTraceMsg = new BoolBlockPropertyDescriptor(
                "EnableTraceMsg",
                "Enable Trace Messages",
                false,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "If true, then trace messages should be enabled / displayed",
                "Configuration Parameters");

        public static readonly EventInPortDescriptor PortField_RS232TxD = new EventInPortDescriptor(
            "TxD",
            "Serial Transmit Data (TxD)",
            "Configuration Parameters");

        public const string ButtonPortPrefix = "Btn";

        public const string ButtonPortOffSuffix = "EnO";

        public const string ButtonLedSuffix = "Led";

        public const string ButtonMacroString = "SetMacro";

        /// <summary>
        /// Used whole as a prefix: BuildButtonOnMessage(3) yields "Btn1 On3", and
        /// ExtractButtonNumberFromOnMessage skips its 7 characters to read 3.
        /// </summary>
        public const string ButtonOnMsg = "Btn1 On";

        public const int First_Btn_Led_Idx = 1;

        public const int First_Btn_Num = 1;

        public const string ButtonOffMsg = "Btn1 Off";

        public const string LedOnMsg = "Btn1 LedOn";

        public const string LedOffMsg = "Btn1 LedOff";

        public const string MacroOnFormat = "SetMacro{0} On";

        public const string ButtonLedName = "{0}{1}Led";
        public const string ButtonOffName = "{0}{1}EnO";

        public const string ButtonLedOnFormat = "LedOn{0} ({1})";
        public const string ButtonOnFormat = "ButtonOn{0} ({1})";
        public const string ButtonOffFormat = "ButtonOff{0} ({1})";

        #endregion

        /// <summary>
        /// The range attribute is added to the baud-rate descriptor before that descriptor goes
        /// into the property array, so the block type is created with the range already attached.
        /// </summary>
        static KeypadLightingBlock()
        {
            var ports = new IPortDescriptor[]
            {
                CommonPorts.EventIn,
                CommonPorts.EventOut
            };

            Property_BaudRate.AddAttributes(
                new BlockPropertyValueRangeAttribute(1L, 10000000L));

            var properties = new BlockPropertyDescriptor[]
            {
                Property_EnableTraceMsg,
                Property_BaudRate
            };

            BlockTypeInstance = new GenericBlockType(
                "Keypad",
                "Keypad LED and Button Control",
                false,
                ports,
                properties,
                null);
        }

        #region Getting button properties

        public static string BuildButtonPortName(int buttonNumber)
        {
            return ButtonPortPrefix + buttonNumber;
        }

        /// <summary>
        /// Skips the prefix length without checking the text: "Btn12" gives 12, while a non-digit
        /// after the prefix makes int.Parse throw FormatException.
        /// </summary>
        public static int ExtractButtonNumberFromPortName(string portName)
        {
            return int.Parse(portName.Substring(ButtonPortPrefix.Length));
        }

        /// <summary>
        /// Off-port names put the suffix constant first: 5 gives "EnO5", which
        /// ExtractButtonNumberFromOffPortName reverses by skipping those 3 characters.
        /// </summary>
        public static string BuildButtonOffPortName(int buttonNumber)
        {
            return ButtonPortOffSuffix + buttonNumber;
        }

        public static int ExtractButtonNumberFromOffPortName(string portName)
        {
            return int.Parse(portName.Substring(ButtonPortOffSuffix.Length));
        }

        public static string BuildButtonLedPortName(int buttonNumber)
        {
            return ButtonLedSuffix + buttonNumber;
        }

        public static string BuildMacroOnMessage(int buttonNumber)
        {
            return ButtonMacroString + buttonNumber;
        }

        public static int ExtractButtonNumberFromMacroString(string msg)
        {
            return int.Parse(msg.Substring(ButtonMacroString.Length));
        }

        public static string BuildButtonOnMessage(int buttonNumber)
        {
            return ButtonOnMsg + buttonNumber;
        }

        public static int ExtractButtonNumberFromOnMessage(string message)
        {
            return int.Parse(message.Substring(ButtonOnMsg.Length));
        }

        public static string BuildButtonOffMessage(int buttonNumber)
        {
            return ButtonOffMsg + buttonNumber;
        }

        public static int ExtractButtonNumberFromOffMessage(string message)
        {
            return int.Parse(message.Substring(ButtonOffMsg.Length));
        }

        public static int ExtractButtonNumberFromLedName(string portName)
        {
            return int.Parse(portName.Substring(ButtonLedSuffix.Length));
        }

        /// <summary>
        /// The suffix goes after the number, so the parser has to stop at the first non-digit; 4
        /// with " (Kitchen)" yields "Btn1 LedOn4 (Kitchen)".
        /// </summary>
        public static string BuildLedOnMessage(int buttonNumber, string suffix)
        {
            return LedOnMsg + buttonNumber + suffix;
        }

        public static string BuildButtonOnDisplayName(int buttonNumber, string name)
        {
            return string.Format(ButtonOnFormat, buttonNumber, name);
        }

        /// <summary>
        /// Skips the 10 characters of LedOnMsg and reads only the leading digits, so "Btn1 LedOn4
        /// (Kitchen)" gives 4 whatever suffix was appended.
        /// </summary>
        public static int ExtractButtonNumberFromMessage(string message)
        {
            return ExtractLeadingNumber(message.Substring(LedOnMsg.Length));
        }

        public static string BuildLedOffMessage(int buttonNumber, string suffix)
        {
            return LedOffMsg + buttonNumber + suffix;
        }

        public static string BuildButtonOffDisplayName(int buttonNumber, string name)
        {
            return string.Format(ButtonOffFormat, buttonNumber, name);
        }

        /// <summary>
        /// Same scheme for off messages, skipping the 11 characters of LedOffMsg before reading the
        /// leading digits.
        /// </summary>
        public static int ExtractButtonNumberFromLedMessage(string message)
        {
            return ExtractLeadingNumber(message.Substring(LedOffMsg.Length));
        }

        /// <summary>
        /// Returns the text from the first "Btn" onward, so "Key.Btn3" gives "Btn3". If "Btn" is
        /// absent, IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ExtractButtonIdentifierFromEventPort(string portName)
        {
            return portName.Substring(portName.IndexOf(ButtonPortPrefix, System.StringComparison.Ordinal));
        }

        /// <summary>
        /// Counts digits from the start and parses only those: "12abc" gives 12. Text that starts
        /// with a non-digit leaves an empty string, which int.Parse rejects with FormatException.
        /// </summary>
        public static int ExtractLeadingNumber(string portName)
        {
            var lastNumBer = 0;
            while (lastNumBer < portName.Length && char.IsNumber(portName[lastNumBer]))
            {
                lastNumBer++;
            }

            portName = portName.Substring(0, lastNumBer);
            return int.Parse(portName);
        }

        #endregion
    }
}
